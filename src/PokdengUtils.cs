/*
 * Holds static values shared by the Pokdeng table scripts. These are the command names for
 * extension responses and requests, a ladder of money steps with a bracket lookup, a short money
 * formatter, game state numbers and a parabola helper for arcing movement. Every member is static,
 * so nothing here depends on an instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokdengUtils : MonoBehaviour {

	// client response state for SFS V2 Shan
	// change state
	public static string CMD_DECK_CHANGESTATE = "changeState";
	public static string CMD_DECK_DEALING = "dealing";
	public static string CMD_DECK_NEXTCARD = "nextCard";

	// Update new dealer
	public static string CMD_DECK_CHANGE_DEALER = "changeDealer";

	public static string CMD_DECK_EXCEPTION = "exception";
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

	public static string CMD_DECK_IN_TURN = "playerInturn";  
	public static string CMD_DECK_IN_TURN_MORE_CARD = "playerInTurnToDealMoreCard";  
	public static string CMD_DECK_IN_TURN_CANCEL = "playerInTurnToPassTurn";  

	// user connect state
	public static string CMD_USER_CONNECTION_STATE = "userConnectionState";



	// sendExtenstionRequest command SFS V2 Shan
	// send get tableinfo
	public static string SEND_DECK_GETTABLEINFO = "getTableInfo";
	// send tell sv for get more card
	public static string SEND_DECK_PLAYER_GET_MORE_CARD = "playerInTurnToDealMoreCard";
	// send tell sv for cancel more card
	public static string SEND_DECK_PLAYER_CANCEL_CARD = "playerInTurnToPassTurn";

	public static string SEND_DECK_DEALER_GET_MORE_CARD = "playerDealMoreCard";
	public static string SEND_DECK_DEALER_SHOW_HAND_ALL = "dealerChoseShowDown";
	// send bet money
	public static string SEND_DECK_PLAYER_BET = "playerBet";


	/// <summary>
	/// Used by PokdengPlayerManager.OnClickExitRoom as ExtensionRequest command names.
	/// </summary>
	public static string SEND_DECK_REQUEST_EXIT_ROOM = "userRequestExitRoom";
	public static string SEND_DECK_REQUEST_CANCEL_EXIT_ROOM = "userCancelRequestExitRoom";






	// list money must
	public static List<long> listMoneyMusty = new List<long> { 100
		, 500
		, 1000
		, 5000
		, 10000
		, 50000
		, 100000
		, 500000
		, 1000000
		, 5000000
		, 10000000
		, 20000000
		, 50000000
		, 100000000
		, 500000000
	}; 

	/// <summary>
	/// Scans ShanUtils.listMoneyMusty, which must be ascending. Money at or above the last entry
	/// gives the last index. Otherwise it gives the i where list[i] &lt;= money &lt; list[i+1], and
	/// money below the first entry gives 0. With a list of 100, 500, 1000: 750→1, 1000→2, 50→0.
	/// </summary>
	public static int getIndexMustyMax(long money){
		int indexMusty = 0;

		if (money >= ShanUtils.listMoneyMusty [ShanUtils.listMoneyMusty.Count - 1]) {
			indexMusty = ShanUtils.listMoneyMusty.Count - 1;
			return indexMusty;
		}

		for (int i = 0; i < ShanUtils.listMoneyMusty.Count - 1; i++) {
			if (money >= ShanUtils.listMoneyMusty [i] && money < ShanUtils.listMoneyMusty [i + 1]) {
				indexMusty = i;
			}
		}

		return indexMusty;
	}

	/// <summary>
	/// Below 1000, negatives included, it shows grouped digits. From 1000 to 999999 it shows
	/// thousands rounded to two decimals plus K, and from a million up it shows millions plus M.
	/// Examples: 1234→1.23K, 2500000→2.5M, and 999999 rounds to 1000K. The decimal separator
	/// follows the current culture.
	/// </summary>
	public static string getStringViewMoneyShort(long money){
		string strView = money + string.Empty;
		if (money < 1000) {
			strView = string.Format ("{0:n0}", money);
		} else if (money >= 1000 && money < 1000000) {
			double moneyK = System.Math.Round(money / 1000.0, 2);
			strView = moneyK + "K";
		} else if (money >= 1000000) {
			double moneyM = System.Math.Round(money / 1000000.0, 2);
			strView = moneyM + "M";
		}
		return strView;
	}

	public static int CARD_TYPE_NORMAL = 0;
	public static int CARD_TYPE_STRAIGHT = 1;
	public static int CARD_TYPE_STRAGIHT_FLUSH = 1;
	public static int CARD_TYPE_TRIBLE_ROYAL = 1; 
	public static int CARD_TYPE_TRIBLE = 1;
	public static int CARD_TYPE_POK8 = 1;
	public static int CARD_TYPE_POK9 = 1;


	// state deck game lobby

	public static int STATE_MSG_STARTGAME = 0;
	public static int STATE_MSG_DEALER_BET = 1;
	public static int STATE_MSG_PLAYER_BET = 2;
	public static int STATE_MSG_DEALCARDS = 3;
	public static int STATE_MSG_CHECKCARDS = 4;
	public static int STATE_MSG_DEALER_CHOSE_PLAYER_SHOWDOWN = 6;
	public static int STATE_MSG_SHOWDOWN = 7;
	public static int STATE_MSG_STOPGAME = 8;

	public static int STATE_MSG_PLAYER_DRAW_ONE_MORE_CARD = 9;

	/// <summary>
	/// These are key strings for reading values out of incoming SFSObject parameters.
	/// </summary>
	public static string PARAM_GAMESTATE = "gameState";
	public static string PARAM_DOWNTIME = "countDownInSeconds";


	public static Vector3 vectorDeltaDealerBank = new Vector3 (1, 1, 0);

	public static float TIME_PLAYER_BET = 6;

	/// <summary>
	/// f(t) = 4·height·t·(1−t) is 0 at both ends and peaks at height when t is 0.5. The arc is
	/// added to the straight-line y. Example: start (0,0), end (4,0), height 2, t 0.5 gives (2,2).
	/// The Unity Lerp calls clamp t to 0–1, but f does not, so t outside that range dips below the
	/// line.
	/// </summary>
	public static Vector2 Parabola(Vector2 start, Vector2 end, float height, float t)
	{
		System.Func<float, float> f = x => -4 * height * x * x + 4 * height * x;

		var mid = Vector2.Lerp(start, end, t);

		return new Vector2(mid.x, f(t) + Mathf.Lerp(start.y, end.y, t));
	}
}
