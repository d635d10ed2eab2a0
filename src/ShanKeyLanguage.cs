/*
 * Holds string keys for Shan table button and text labels. Each value equals its field name, and
 * every field is static and writable, so any code can change it for the whole program.
 */
using UnityEngine;

public class ShanKeyLanguage  {

    public static string shan_bt_raise_max = "shan_bt_raise_max";
    public static string shan_bt_show_3_card = "shan_bt_show_3_card";
    public static string shan_bt_draw_card = "shan_bt_draw_card";
    public static string shan_bt_show_hand = "shan_bt_show_hand";
    public static string shan_bt_cancel = "shan_bt_cancel";

    public static string shan_bt_raise = "shan_bt_raise";

    public static string shan_tx_bank = "shan_tx_bank";
    public static string shan_tx_point_card = "shan_tx_point_card";
}
