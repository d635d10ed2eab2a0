/*
 * Static store for the active language's description-to-texture map that ResourceManager assigns
 * after caching. IsInitialized only checks that the map was assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureManager : MonoBehaviour
{
    private static Dictionary<string, Texture2D> mapTexture;
    public static Dictionary<string, Texture2D> MapTexture
    {
        get
        {
            return mapTexture;
        }

        set
        {
            mapTexture = value;
        }
    }

    public static bool IsInitialized
    {
        get
        {
            return mapTexture != null;
        }
    }
}
