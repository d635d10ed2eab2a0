/*
 * The logged-in session's state, kept across scenes: the profile and the user config that preload
 * fills, the game list and top-VIP list, the scene to go back to, the buddy-notice and change-name
 * flags and the payable items of the shop. It also maps a room group id to its game scene and to its
 * room-list scene, and reads the per-game auto-join and highlight flags of the user config.
 * ResetLocalData clears all of it at the start of a login, apart from the sound setting, which lives
 * in PlayerPrefs "SELRILIA.Music" like the rest of the sound switches.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyManager
{
    /** Table sizes a new table can be created with (CreateTableController). */
    public const int NUMBER_5 = 5;
    public const int NUMBER_7 = 7;
    public const int NUMBER_9 = 9;

    /** PlayerPrefs key of the sound switch, as the settings panels and sound managers use it. */
    private const string KEY_MUSIC = "SELRILIA.Music";

    private static LobbyManager instance;

    private List<string> games = new List<string>();
    private List<TopVipEntity> topVipItems = new List<TopVipEntity>();
    private List<BomMauItemEntity> listItemPay = new List<BomMauItemEntity>();
    private string previousScene = string.Empty;

    public static LobbyManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LobbyManager();
            }
            return instance;
        }
    }

    /** Null until the getProfiler reply of this login has been read. */
    public UserProfileEntity UserProfile { get; set; }

    /** Null until json_user_config.json of this login has been read. */
    public UserConfigEntity UserConfig { get; set; }

    public GameHighlightConfigEntity GameHighlightConfig { get; set; }

    public GameAutoJRConfigEntity GameAutoJrConfig { get; set; }

    public bool IsNewBuddyNotice { get; set; }

    public bool IsShowChangeName { get; set; }

    /** Group ids of the games the server offers, in the order of its getListGame reply. */
    public List<string> Games
    {
        get
        {
            return games;
        }
    }

    public List<TopVipEntity> TopVipItems
    {
        get
        {
            return topVipItems;
        }
    }

    /**
     * The sound switch. It is the PlayerPrefs value "SELRILIA.Music" (on when never set, as the old
     * lobby and settings panel take it), so that the new settings panel, which only writes the pref,
     * switches the button clicks too.
     */
    public bool HasSound
    {
        get
        {
            return PlayerPrefs.GetInt(KEY_MUSIC, ConstantData.SWITCH_ON) == ConstantData.SWITCH_ON;
        }

        set
        {
            PlayerPrefs.SetInt(KEY_MUSIC, value ? ConstantData.SWITCH_ON : ConstantData.SWITCH_OFF);
        }
    }

    private LobbyManager()
    {
    }

    public void SetGames(string gameName)
    {
        if (!string.IsNullOrEmpty(gameName) && !games.Contains(gameName))
        {
            games.Add(gameName);
        }
    }

    public void SetTopVipItem(TopVipEntity item)
    {
        if (item != null)
        {
            topVipItems.Add(item);
        }
    }

    public string GetPreviousScene()
    {
        return previousScene;
    }

    public void SetPreviousScene(string sceneName)
    {
        previousScene = sceneName ?? string.Empty;
    }

    public bool IsHasUserInfo()
    {
        return UserProfile != null;
    }

    /** The game scene of a room group, or empty when this client has no scene for it. */
    public string GetSceneGame(string groupId)
    {
        switch (groupId)
        {
            case "hilo":
                return "HiloScene";
            case "baucua":
                return "BauCuaScene";
            case "9k":
                return "Game9KScene";
            case "9k2":
                return "Game9K2Scene";
            case "shankoemee":
                return "ShanScene";
            case "pokdeng":
                return "PokdengScene";
            case "samgong":
                return "SamgongScene";
            case "tienlen":
                return "TienLenScene";
            default:
                return string.Empty;
        }
    }

    /**
     * The room-list scene of a room group: the room browser (with create table) for the games whose
     * tables can be created, the stake-tier list for the others.
     */
    public string GetSceneGameLobby(string groupId)
    {
        switch (groupId)
        {
            case "9k":
            case "9k2":
            case "shankoemee":
                return "GameLobbyScene";
            default:
                return "ListRoom";
        }
    }

    /** Whether the subscribed group is a game this client can play; the lobbies stop there if not. */
    public bool InitGame(string groupId)
    {
        return !string.IsNullOrEmpty(GetSceneGame(groupId));
    }

    public bool IsGameAutoJr(string groupId)
    {
        return GameFlag(GameAutoJrConfig, groupId);
    }

    public bool IsGameHighlight(string gameName)
    {
        return GameFlag(GameHighlightConfig, gameName);
    }

    /** The config's game_<groupId> flag; false when the config is not read or has no such game. */
    private static bool GameFlag(object config, string groupId)
    {
        System.Reflection.FieldInfo flag = config == null ? null : config.GetType().GetField("game_" + groupId);
        return flag != null && (bool)flag.GetValue(config);
    }

    public List<BomMauItemEntity> getListItemPay()
    {
        return listItemPay;
    }

    public void setListItemPayment(List<BomMauItemEntity> items)
    {
        listItemPay = items ?? new List<BomMauItemEntity>();
    }

    /** Forgets what belonged to the last login; the sound setting stays. */
    public void ResetLocalData()
    {
        UserProfile = null;
        UserConfig = null;
        GameHighlightConfig = null;
        GameAutoJrConfig = null;
        IsNewBuddyNotice = false;
        IsShowChangeName = false;
        games = new List<string>();
        topVipItems = new List<TopVipEntity>();
        listItemPay = new List<BomMauItemEntity>();
        previousScene = string.Empty;
    }
}
