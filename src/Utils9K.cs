/*
 * Keeps the command name strings used with the server as static fields. They are not readonly, so
 * any code can reassign them at runtime.
 */
using UnityEngine;

public class Utils9k : MonoBehaviour
{
    public static string CMD_START = "start";
    public static string CMD_RECEIVE_CARDS = "recvcards";
    public static string CMD_BEGIN = "begin";
    public static string CMD_FINISH = "finish";
    public static string CMD_RAISE = "raise";
    public static string CMD_CANCEL = "cancel";
    public static string CMD_FOLLOW = "follow";
}
