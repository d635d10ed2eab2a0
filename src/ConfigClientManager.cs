/*
 * Static holder for the one ClientConfig shared across scenes. IsInitialized turns true once any
 * instance is assigned, including one whose parsing stopped early.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ConfigClientManager
{
    private static ClientConfig clientConfig;

    public static ClientConfig ClientConfig
    {
        get
        {
            return clientConfig;
        }

        set
        {
            clientConfig = value;
        }
    }

    public static bool IsInitialized
    {
        get
        {
            return clientConfig != null;
        }
    }
}
