/*
 * Static store for the active language's description-to-text map and for the code-to-display-name
 * map of all loaded languages. ResourceManager sets both during loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextLanguageManager : MonoBehaviour
{
    private static Dictionary<string, string> mapText;
    private static Dictionary<string, string> mapLanguageGame;
    public static Dictionary<string, string> MapText
    {
        get
        {
            return mapText;
        }

        set
        {
            mapText = value;
        }
    }

    public static Dictionary<string, string> MapLanguageGame
    {
        get
        {
            return mapLanguageGame;
        }

        set
        {
            mapLanguageGame = value;
        }
    }

    /// <summary>
    /// True only after both maps are assigned; the maps may still be empty.
    /// </summary>
    public static bool IsInitialized
    {
        get
        {
            return mapText != null && mapLanguageGame != null;
        }
    }
}
