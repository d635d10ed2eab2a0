/*
 * Lazily created singleton that survives scene loads and holds the SDK login profile in
 * ProfileSDK.
 */
using UnityEngine;
/**
 * SDK Manager, using Singleton model
 */
public class SDKManager : MonoBehaviour
{
    static SDKManager m_sInstance;
    public LoginProfileEntity ProfileSDK { get; set; }

    public static SDKManager Instance
    {
        get
        {
            if (m_sInstance == null)
            {
                // AddComponent runs Awake at once, and Awake sets m_sInstance, so the getter
                // returns the new component.
                GameObject go = new GameObject("SDKMgr");
                go.AddComponent<SDKManager>();
            }
            return m_sInstance;
        }
    }
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        // Any later instance overwrites the stored reference.
        m_sInstance = this;
    }
}
