/*
 * Reads tableRank into type, ccu into totalUser and tabletBet into moneyReq from one table-bet
 * SFSObject. ItemMustyController uses moneyReq to pick a sprite and as the quick-play bet.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class QuickPlayInfoEntity : MonoBehaviour
{
    public int type;
    public int totalUser;
    public long moneyReq;
    public QuickPlayInfoEntity(SFSObject sfsTableBetInfo)
    {
        this.type = sfsTableBetInfo.GetInt("tableRank");
        this.totalUser = sfsTableBetInfo.GetInt("ccu");
        this.moneyReq = sfsTableBetInfo.GetLong("tabletBet");
    } 
}
