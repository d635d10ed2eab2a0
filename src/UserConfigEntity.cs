/*
 * Serializable user settings: VIP thresholds, feature flags and two per-game flag sets.
 * GameHighlightConfigEntity and GameAutoJRConfigEntity share the same seven game fields.
 */
using System;

[Serializable]
public class UserConfigEntity
{
    public int user_vip_change_name;
    public int user_vip_autojr;
    public int user_vip_giftcode;
    public bool is_has_rewardvideo;
    public bool is_has_bottom_bar_full;
    public int user_vip_rewardvideo;

    public string init_bommau;
    public string get_trans_id;
    public int table_show_red;
    public int user_vip_bommau;
    /// <summary>
    /// Nested objects with one flag per game; the highlight and autojr sets are read independently.
    /// </summary>
    public GameHighlightConfigEntity game_highlight;
    public GameAutoJRConfigEntity game_autojr;
}
[Serializable]
public class GameHighlightConfigEntity
{
    public bool game_hilo;
    public bool game_9k;
    public bool game_9k2;
    public bool game_baucua;
    public bool game_shankoemee;
    public bool game_pokdeng;
    public bool game_samgong;
}

[Serializable]
public class GameAutoJRConfigEntity
{
    public bool game_hilo;
    public bool game_9k;
    public bool game_9k2;
    public bool game_baucua;
    public bool game_shankoemee;
    public bool game_pokdeng;
    public bool game_samgong;
}
