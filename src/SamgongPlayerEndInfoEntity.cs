/*
 * Turns one player's end-of-round result, received as a SmartFox SFSObject, into plain public
 * fields: hand total and type, card values, money, bank money, win flag, multiplier count and
 * dealer flag. The constructor is the only place the fields are set. isError is cleared only after
 * every read has succeeded, so callers should check isError before using the other fields.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;
using samgong;

public class SamgongPlayerEndInfoEntity
{
    public int playerId;
    public int pointCard;
    public int typeCard;
    public List<int> listCardIndex;
    public long money;
    public int isPlayerWin;
    public int countNhanWin;
    public bool isDealer;
    public long bankMoney;
    public bool isError;
    public SamgongPlayerEndInfoEntity(SFSObject dataInfo)
    {
        // Starts as true, so any exception below, such as a missing key or a failed cast, leaves
        // the object marked as failed with only some fields filled.
        isError = true;
        try
        {
            playerId = dataInfo.GetInt("playerId");
            pointCard = dataInfo.GetInt("total");
            typeCard = dataInfo.GetInt("handType");
            SFSArray listCard = (SFSArray)dataInfo.GetSFSArray("playerCards");
            // When the array is absent, listCardIndex stays null rather than becoming an empty
            // list.
            if (listCard != null)
            {
                listCardIndex = new List<int>();
                for (int i = 0; i < listCard.Size(); i++)
                {
                    SFSObject cardObject = (SFSObject)listCard.GetElementAt(i);
                    int indexCard = cardObject.GetInt("value");
                    listCardIndex.Add(indexCard);
                }
            }
            money = dataInfo.GetLong("money");
            bankMoney = dataInfo.GetLong("bankMoney");
            isPlayerWin = dataInfo.GetInt("isPlayerWin");
            countNhanWin = dataInfo.GetInt("multipleWinTimes");
            isDealer = dataInfo.GetBool("isDealer");
            isError = false;
        }
        catch (System.Exception)
        {
            isError = true;
        }
    }
}
