/*
 * Builds one Shan player's end-of-round record from an SFSObject of "endGameArrInfo". The fields
 * cover the seat's player id, total points, card values in order, money, bank money, win flag, win
 * multiplier and dealer flag. isError is false only if every read completes. Any exception leaves
 * it true, with only the fields read before the failure filled in.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using System;


public class PlayerEndInfoEntity
{
    public int playerId;
    public int pointCard;
    public List<int> listCardIndex;
    public long money;
    public bool isPlayerWin;
    public int countNhanWin;
    public bool isDealer;
    public long bankMoney;
    public bool isError;
    public PlayerEndInfoEntity(SFSObject dataInfo)
    {
        // Set first, so a failure at any read below leaves the record marked as an error.
        isError = true;
        try
        {
            playerId = dataInfo.GetInt("playerId");
            pointCard = dataInfo.GetInt("total");
            SFSArray playerCards = (SFSArray)dataInfo.GetSFSArray("playerCards");
            // Without a playerCards array, listCardIndex stays null rather than becoming an empty
            // list. Each element must be an object carrying an int "value".
            if (playerCards != null)
            {
                listCardIndex = new List<int>();
                for (int i = 0; i < playerCards.Size(); i++)
                {
                    SFSObject cardDetail = (SFSObject)playerCards.GetElementAt(i);

                    int cardValue = cardDetail.GetInt("value");
                    listCardIndex.Add(cardValue);
                }
            }
            money = dataInfo.GetLong("money");
            bankMoney = dataInfo.GetLong("bankMoney");
            isPlayerWin = dataInfo.GetBool("isPlayerWin");
            countNhanWin = dataInfo.GetInt("multipleWinTimes");
            isDealer = dataInfo.GetBool("isDealer");

            // Reached only when all reads above succeed.
            isError = false;
        }
        catch (Exception)
        {
            isError = true;
        }
    }
}
