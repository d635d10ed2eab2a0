/*
 * Collects the Shan game's shared constants and static helpers. These cover the extension command
 * names received from and sent to the server, the state codes and parameter keys of game-state
 * messages, and a ladder of money amounts. There are also small routines for short money text, an
 * arc path and dictionary lookup by position. Every member is static, so no per-instance state is
 * kept.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShanUtils : MonoBehaviour  {
    /// <summary>
    /// Command names matched against incoming extension responses. The SEND_ group further down
    /// names the requests the client sends.
    /// </summary>
    public static string CMD_DECK_CHANGESTATE = "changeState";
    public static string CMD_DECK_DEALING= "dealing";
    public static string CMD_DECK_NEXTCARD= "nextCard";
    public static string CMD_DECK_CHANGE_DEALER = "changeDealer";
    public static string CMD_DECK_EXCEPTION= "exception";
    public static string CMD_DECK_TABLEINFO = "tableInfo";
    public static string CMD_DECK_SHOW_USER_3CARD = "resultChosenPlayerShowdown";
    public static string CMD_DECK_SHOW_ALL = "resultAllShowdown";
    
    public static string CMD_DECK_ALL_PLAYER_BET = "allPlayerBet";
    public static string CMD_DECK_PLAYER_BET = "playerBet";
    public static string CMD_DECK_SHOW_SHAN = "shanHand";
    public static string CMD_DECK_COUNTDOWN_DEALER = "countDownForDealerDrawCardOrShowHand";
    public static string CMD_DECK_STOP_COUNTDOWN_DEALER = "stopCountDownForDealerChoseUserToShowDown";
    public static string CMD_DECK_BREAK_GAME = "breakGame";
    public static string CMD_DECK_CLEAR_GAME = "clearGame";
    public static string CMD_USER_CONNECTION_STATE = "userConnectionState";
    
    public static string SEND_DECK_GETMORECARD = "playerDealMoreCard";
    public static string SEND_DECK_GETTABLEINFO = "getTableInfo";
    public static string SEND_DECK_SHOWUSER_3CARD = "dealerChoseUserToShowDown";
    public static string SEND_DECK_SHOWHAND_ALL = "dealerChoseShowDown";    
    public static string SEND_DECK_PLAYER_BET = "playerBet";
    public static string SEND_DECK_PLAYER_CANCEL_CARD = "playerDoNotDealMoreCard";
    public static string SEND_DECK_REQUEST_EXIT_ROOM = "userRequestExitRoom";
    public static string SEND_DECK_REQUEST_CANCEL_EXIT_ROOM = "userCancelRequestExitRoom";

    /// <summary>
    /// Fifteen amounts in ascending order; getIndexMustyMax relies on that order.
    /// </summary>
    public static List<long> listMoneyMusty = new List<long>    (new long[]{
            100,
            500,
            1000,
            5000,
            10000,
            50000,
            100000,
            500000,
            1000000,
            5000000,
            10000000,
            20000000,
            50000000,
            100000000,
            500000000
        });
    /// <summary>
    /// Game-state codes numbered 0 to 8, from start game to stop game.
    /// </summary>
    public static int STATE_MSG_STARTGAME = 0;	
    public static int STATE_MSG_DEALER_BET = 1;	
    public static int STATE_MSG_PLAYER_BET = 2;	
    public static int STATE_MSG_DEALCARDS = 3;	
    public static int STATE_MSG_CHECKCARDS = 4;	
    public static int STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD = 5;	
    public static int STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN = 6;	
    public static int STATE_MSG_SHOWDOWN = 7;	
    public static int STATE_MSG_STOPGAME = 8;	

    public static string PARAM_GAMESTATE = "gameState";	
    public static string PARAM_DOWNTIME = "countDownInSeconds";

    public static Vector3 vectorDeltaDealerBank = new Vector3(1f, 1f, 0f);

    public static float TIME_PLAYER_BET = 6;
    /// <summary>
    /// Returns the index of the largest amount that is not above money. For example, 7000 falls in
    /// [5000, 10000) and gives 3. Anything at or above the last amount gives 14, and anything below
    /// 100 gives 0.
    /// </summary>
    public static int getIndexMustyMax(long money) {
        int index = 0;
        if(money >= listMoneyMusty[listMoneyMusty.Count - 1]) {
            index = listMoneyMusty.Count - 1;
            return index;
        }
        for(int i = 0; i < listMoneyMusty.Count - 1; i++) {
            if(money >= listMoneyMusty[i] && money < listMoneyMusty[i+1]) {
                index = i;
            } 
            
        }
        return index;
    }
    /// <summary>
    /// Values under 1000, negatives included, are formatted with group separators. From 1000 up,
    /// the value is divided by 1000 or 1000000 and rounded to two decimals, so 1500 gives 1.5K and
    /// 2345678 gives 2.35M.
    /// </summary>
    public static string getStringViewMoneyShort(long money) {
            string result = money + string.Empty;
            if (money < 1000)
            {
                result = string.Format("{0:n0}", money);			
            } else if (money >= 1000 && money < 1000000)
            {
                var tempDou = System.Math.Round(money / 1000.00, 2);
                result = tempDou + "K";			
            }
            else if (money >= 1000000)
            {
                var tempDou = System.Math.Round(money / 1000000.00, 2);
                result = tempDou + "M";			
            }
            return result;
    }

    /// <summary>
    /// The height offset 4h·t(1−t) is 0 at both ends and h at t = 0.5, and it is added to the
    /// straight-line y. With h = 2 and t = 0.5 the point sits 2 above the midpoint.
    /// </summary>
    public static Vector2 Parabola(Vector2 start, Vector2 end, float height, float t)
    {
        System.Func<float, float> f = (x => -4 * height * x * x + 4 * height * x);
        return new Vector2(Vector2.Lerp(start, end, t).x,f(t) + Mathf.Lerp(start.y, end.y, t));
    }

    /// <summary>
    /// Returns the key at the given position in the dictionary's enumeration order. It returns -1
    /// when index is negative or not less than the count.
    /// </summary>
    public static int getKeyByIndex(Dictionary<int, Vector3> mapDic, int index) {
        int i = 0;        
        foreach (int key in mapDic.Keys)
        {
            if(index == i) {
                return key;
            }
            i++;
        }
        return -1;
    }
}
