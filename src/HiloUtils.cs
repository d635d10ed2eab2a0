/*
 * Static shared data for the Hilo game: layout constants, server extension command names, state
 * and exit-reason codes, and the chip and table money tiers. getIndexMusty and getMoneyTableReq
 * map a money amount onto these tier lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class HiloUtils : MonoBehaviour
{
    public static Vector3 Scale_Player_Other = new Vector3(0.8f, 0.8f, 0.8f);
    public static float Delta_Y_Avatar = 1.2f;

    /// <summary>
    /// Needs an exact match. Values not in the list return 0, which is also the index of 100.
    /// </summary>
    public static int getIndexMusty(long money)
    {
        for (int i = 0; i < listMoneyMusty.Count; i++)
        {
            if (money == listMoneyMusty[i])
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Rounds money down to the largest table tier that does not exceed it. For example, 7500 gives
    /// 5000, 5000000 or more gives 5000000, and anything under 100 still gives 100.
    /// </summary>
    public static long getMoneyTableReq(long money)
    {
        long result = listMoneyTableReq[0];
        if (money >= listMoneyTableReq[listMoneyTableReq.Count - 1])
        {
            result = listMoneyTableReq[listMoneyTableReq.Count - 1];
            return result;
        }

        // Only one range can match because the list is ascending, so the last assignment is the
        // only one.
        for (int i = 0; i < listMoneyTableReq.Count - 1; i++)
        {
            //[i,i+1)
            if (money >= listMoneyTableReq[i] && money < listMoneyTableReq[i + 1])
            {
                result = listMoneyTableReq[i];
            }
        }

        return result;
    }

    /// <summary>
    /// Command names used in extension requests and responses; they must match the server's names
    /// exactly.
    /// </summary>
    public static string CMD_DECK_STARTGAME = "startGame";
    public static string CMD_DECK_FINISHGAME = "finishGame";
    public static string CMD_DECK_GETSTATUS = "getRoomStatus";
    public static string CMD_DECK_HISTORY = "getHistory";
    public static string CMD_DECK_SENDBETINFO = "sendBetInfo";
    public static string CMD_DECK_ALLINBET = "allInBet";
    public static string CMD_DECK_TODRAWBETINFO = "todrawBetInfo";
    public static string CMD_DECK_DOUBLEBET = "doubleBet";
    public static string CMD_DECK_USER_SUGGEST = "getUsersSuggest";
    public static string CMD_DECK_REQUEST_EXIT_ROOM = "requestExitRoom";

    public static int STATE_GAME_RUNNING = 0;
    public static int STATE_GAME_BUMPS = 1;
    public static int STATE_GAME_PAYBACK = 2;

    public static int EXIT_ROOM_SCENE_LIST_GAME = 0;
    public static int EXIT_ROOM_SCENE_LIST_ROOM = 1;

    public static int REASON_EXIT_ROOM_USER_REQUESTED = 0;
    public static int REASON_EXIT_ROOM_USER_IDLE = 1;
    public static int REASON_EXIT_ROOM_USER_OUT_OF_MONEY = 2;


    /// <summary>
    /// Must stay ascending and have at least four entries, because HiloMustyManager shows four
    /// consecutive tiers ending at the index it computes.
    /// </summary>
    public static List<long> listMoneyMusty = new List<long>
    {
        100, 500, 1000, 5000, 10000, 50000, 100000, 500000, 1000000, 5000000, 10000000
    };

    /// <summary>
    /// Short labels keyed by chip value, so every listMoneyMusty value needs an entry here.
    /// </summary>
    public static Dictionary<long, string> mapMustyToView = new Dictionary<long, string>
    {
        {100, "100"}, {500, "500"}, {1000, "1K"}, {5000, "5K"}, {10000, "10K"}, {50000, "50K"}, {100000, "100K"},
        {500000, "500K"}, {1000000, "1M"}, {5000000, "5M"}, {10000000, "10M"}
    };

    /// <summary>
    /// The same tiers as listMoneyMusty without the top one.
    /// </summary>
    public static List<long> listMoneyTableReq = new List<long>
    {
        100, 500, 1000, 5000, 10000, 50000, 100000, 500000, 1000000, 5000000
    };
}
