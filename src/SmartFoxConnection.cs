/*
 * Keeps one SmartFox client, a role id and a user profile in static fields so any scene can reach
 * them. The first read or write of Connection attaches a host GameObject so that Unity delivers
 * quit and pause callbacks. On quit a live connection is closed, and when the app resumes without
 * a live connection the awake scene is loaded.
 */
using UnityEngine;
using Sfs2X;
using UnityEngine.SceneManagement;

public class SmartFoxConnection : MonoBehaviour
{
    static SmartFoxConnection mInstance = null;
    private static SmartFox sfs;

    private static int roleId = -1;
    private static UserProfileEntity userProfile;


    public static SmartFox Connection
    {
        get
        {
            // A destroyed host compares equal to null, so a new host is made here, while the
            // static client itself is kept.
            if (mInstance == null)
            {
                mInstance = new GameObject("SmartFoxConnection").AddComponent(typeof(SmartFoxConnection)) as SmartFoxConnection;
            }
            return sfs;
        }

        set
        {
            if (mInstance == null)
            {
                mInstance = new GameObject("SmartFoxConnection").AddComponent(typeof(SmartFoxConnection)) as SmartFoxConnection;
            }
            sfs = value;
        }
    }

    public static bool IsInitialized
    {
        get { return sfs != null; }
    }

    public static int RoleId
    {
        get
        {
            return roleId;
        }

        set
        {
            roleId = value;
        }
    }

    public static UserProfileEntity UserProfile
    {
        get
        {
            return userProfile;
        }

        set
        {
            userProfile = value;
        }
    }

    void OnApplicationQuit()
    {
        if (sfs != null && sfs.IsConnected)
        {
            sfs.Disconnect();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Debug.Log("on Application run background");
        }
        else
        {
            Debug.Log("on Application rerun");
            if (sfs == null || !sfs.IsConnected) {
                Debug.Log("on Application rerun and call sceen Awake");
                SceneManager.LoadScene("AwakeScene");
            } 
        }
    }
}
