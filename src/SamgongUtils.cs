/*
 * Holds shared game constants as mutable static fields: server command and parameter names,
 * game-state codes and card-type codes.
 */
using UnityEngine;

public class SamgongUtils : MonoBehaviour
{
    /// <summary>
    /// These two have no initializer, so they hold the int default of 0.
    /// </summary>
    public static int STATE_MSG_STARTGAME;
    public static int TYPE_CARD_XILAT;

    public static string CMD_DECK_CHANGESTATE = "changeState";
    public static string CMD_DECK_PLAYER_BET = "playerBet";

    //Command send
    public static string SEND_DECK_REQUEST_CANCEL_EXIT_ROOM = "userCancelRequestExitRoom";
    public static string SEND_DECK_REQUEST_EXIT_ROOM = "userRequestExitRoom";

    /// <summary>
    /// Game-state codes. No name is given to the value 3.
    /// </summary>
    public static int STATE_MSG_PLAYER_BET = 1;
    public static int STATE_MSG_DEAL_CARDS = 2;
    public static int STATE_MSG_SHOWDOWN = 4;
    public static int STATE_MSG_GAME_STOP = 5;

    public static string PARAM_GAMESTATE = "gameState";
    public static string PARAM_DOWNTIME = "countDownInSeconds";
    public static string ROOM_VARIABLE_PLAYERID_DEALER = "dealerPlayerId";

    public static int TYPE_CARD_XIBAN = 1;
    public static int TYPE_CARD_NGULINH = 2;
    public static int TYPE_CARD_NORMAL = 3;
    public static int TYPE_CARD_QUAC = 4;
}
