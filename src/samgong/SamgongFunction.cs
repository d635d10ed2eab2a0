/*
 * Reads samgong table state from SmartFoxServer room and user variables: the dealer's player id,
 * the room's "moneyReq" amount, whether a user is the dealer, and a non-dealer's quick-bet
 * options. Awake stores the component in a static Instance so other scripts can call these
 * lookups. getQuickBet first calls isDealer, and both read the user's "playerInfo" object.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
namespace samgong
{
    public class SamgongFunction : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it stays null until this component has awoken, and the last instance to
        /// awake replaces it.
        /// </summary>
        static public SamgongFunction Instance;
        // Use this for initialization

        void Awake ()
        {
            Instance = this;
        }

        void Start ()
        {

            
        }
        // Update is called once per frame
        void Update ()
        {
        }


       public int getPlayerIdDealer(Sfs2X.Entities.Room room)
       {

            // Stays -1 when the room has no dealer variable.
            int playerId = -1;

            if(room.ContainsVariable(SamgongUtils.ROOM_VARIABLE_PLAYERID_DEALER))
            {
                playerId=(int)room.GetVariable(SamgongUtils.ROOM_VARIABLE_PLAYERID_DEALER).Value;
               
            }
           return playerId;
       }

       public long getMoneyDeck(Sfs2X.Entities.Room room){

            // The variable is unboxed as int and widened to long on return.
            int moneyDeck =(int) room.GetVariable("moneyReq").Value;

            return moneyDeck;
       }


       public bool isDealer(Sfs2X.Entities.User user)
       {

           // Stays false when the user has no "playerInfo" variable.
           bool dealer = false;

            

            if(user.ContainsVariable("playerInfo"))
            {

                SFSObject playerInfo =(SFSObject) user.GetVariable("playerInfo").Value;

                dealer = playerInfo.GetBool("isDealer");
               
            }

            return dealer;

       }


        public SamgongQuickBet getQuickBet(Sfs2X.Entities.User user)
        {
            // Callers get null for the dealer or for a user without "playerInfo", so they must
            // check for null.
            if (isDealer(user) || !user.ContainsVariable("playerInfo")) return null;


            SamgongQuickBet samgongQuickBet = new SamgongQuickBet();
               

              SFSObject playerInfo =(SFSObject) user.GetVariable("playerInfo").Value;

              SFSObject quickBet = (SFSObject)playerInfo.GetSFSObject("samgongQuickBet");
              long samgongVolumeToBet = quickBet.GetLong("samgongVolumeToBet");
              SFSArray samgongArrQuickBetSize = (SFSArray)quickBet.GetSFSArray("samgongArrQuickBetSize");
              List<long> list = new List<long>();
              for (int i = 0; i < samgongArrQuickBetSize.Size(); i++)
              {
                  // Each element is unboxed as long and appended in array order.
                  long quickBetSize = (long)samgongArrQuickBetSize.GetElementAt(i);
                  list.Add(quickBetSize);
              }
              samgongQuickBet.maxBet = samgongVolumeToBet;
              samgongQuickBet.listQuickBet = list;
              return samgongQuickBet;
            

        }
    }

}
