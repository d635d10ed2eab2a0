using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;

public class ShanFunction : MonoBehaviour
{
    private void Start()
    {
        
    }

    void Update()
    {

    }


    /*
     * kiểm tra user có phải Chủ phòng ( Factory Dealer )
     */
    public bool isDealer(User user)
    {
        bool isDealer = false;

        if (user.ContainsVariable("playerInfo"))
        {
            ISFSObject playerInfo = (SFSObject) user.GetVariable("playerInfo").Value;
            isDealer = playerInfo.GetBool("isDealer");
        }
        return isDealer;
    }



    /*
     * số tiền user quy định sẽ làm chủ phòng ( Factory Dealer )
     * money trong phòng ( tiền bank cộng tiền trong phòng )
     */
    public long getMoneyDeck(Room room)
    {

        int minMoney = (int) room.GetVariable("moneyReq").Value;
     
        return minMoney;
    }


    /*
     * số tiền mà room quy định
     * quyền đó xú BUT cho chủ phòng ( dealer )
     */
    public long getMoneyBank(Room room)
    {
        if(room.ContainsVariable("moneyBank"))
        {
            double moneyBank = (double) room.GetVariable("moneyBank").Value;
         
            return (long)moneyBank;
        }
        return 0L;
    }


    /*
     * mức cược nhanh quy định của Phòng -- với mỗi user có quy định mức cược nhanh riêng
     * hiển thị nút cược nhanh
     */
    public samgong.SamgongQuickBet getQuickBet(User user)
    {
        // uid là chủ phòng trả về null ( ko trr về ShanQuickBet -- ko có tiền cược)
        if (isDealer(user))
        {
            return null;
        }

        if (!isMePlaying(user))
        {
            return null;
        }

        samgong.SamgongQuickBet quickBet = null;

        ISFSObject playerInfo = (SFSObject) user.GetVariable("playerInfo").Value;
        if (playerInfo.ContainsKey("shanQuickBet"))
        {
            quickBet = new samgong.SamgongQuickBet();
           
            ISFSObject userQuickBet = playerInfo.GetSFSObject("shanQuickBet");

            long maxBet = userQuickBet.GetLong("shanVolumeToBet");

            ISFSArray arrQuickBet = userQuickBet.GetSFSArray("shanArrQuickBetSize");
            List<long> listBetPlayerQuickBet = new List<long>();
            for (int i = 0; i < arrQuickBet.Size(); i++)
            {
                long valueBetSelection = (long) arrQuickBet.GetElementAt(i);
                listBetPlayerQuickBet.Add(valueBetSelection);
            }
            
            quickBet.maxBet = maxBet;
            quickBet.listQuickBet = listBetPlayerQuickBet;
       
        }
        return quickBet;
    }


    /*
     * count Down của chủ phòng
     */
    public int getCountDownDealer(Room room)
    {
        int warningCountDown = 0;
        
        if(room.ContainsVariable("warningCountDown"))
        {
            warningCountDown = (int) room.GetVariable("warningCountDown").Value;
        }
        return warningCountDown;
    }

    /*
     * xu trong tai khoan
     */
    public long getMoneyUser(User user)
    {
        if (!user.ContainsVariable("playerInfo"))
        {
            return 0L;
        }
        ISFSObject playerInfo = (SFSObject) user.GetVariable("playerInfo").Value;
      
        long money = playerInfo.GetLong("moneyIngame");

        return money;
    }

    public bool isMePlaying(User user)
    {
        if (!user.ContainsVariable("playerInfo"))
        {
            return false;
        }
        ISFSObject playerInfo = (SFSObject) user.GetVariable("playerInfo").Value;
        bool isPlaying = playerInfo.GetBool("isPlaying");

        return isPlaying;
    }
}
