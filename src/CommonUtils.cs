/*
 * Holds static helpers for turning SFS arrays into ints, computing epoch-millisecond times,
 * bracketing a money amount, reading the device language and choosing a storage directory. The
 * only state they keep is the first timestamp, which is persisted in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sfs2X.Entities.Data;


public class CommonUtils : MonoBehaviour
{

	public CommonUtils ()
	{
	}


	/** Its convert IntegerList to array<int> */
	public static int[] getIntArray (SFSArray array)
	{
		int[] arr = new int[array.Size ()];
		// Each element is read with GetInt, so the array must hold ints; an empty array gives an
		// empty result.
		for (int i = 0; i < array.Size (); i++) {
			arr [i] = array.GetInt (i);
		}
		return arr;
	}

	/** Its convert IntegerList to list<int> */
	public static List<int> getListInt (SFSArray array)
	{
		int[] intArray = new int[array.Size ()];
		for (int i = 0; i < array.Size (); i++) {
			intArray [i] = array.GetInt (i);
		}
		return new List<int> (intArray);
	}

    public static string GetFirstTimeStamp()
    {
        string timeStamp = PlayerPrefs.GetString(ConstantData.KEY_TIMESTAMP, string.Empty);

        // Only the first call computes the value; it is saved under KEY_TIMESTAMP and returned
        // unchanged on every later call.
        if (string.IsNullOrEmpty(timeStamp))
        {
            TimeSpan t;
            DateTime NowDateTime = DateTime.Now;
            DateTime BaseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // ToLocalTime treats the unspecified-kind 1970 base as UTC, so subtracting it from
            // local now gives milliseconds since the Unix epoch.
            t = NowDateTime - BaseDateTime.ToLocalTime();
            timeStamp = ((long)t.TotalMilliseconds).ToString();
            PlayerPrefs.SetString(ConstantData.KEY_TIMESTAMP, timeStamp);
        }
        return timeStamp;
    }

    public static long getCurrentTimestamp() {
        long timeStamp = 0;
        TimeSpan t;
        DateTime NowDateTime = DateTime.Now;
        DateTime BaseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        t = NowDateTime - BaseDateTime.ToLocalTime();
        timeStamp = (long)t.TotalMilliseconds;
        return timeStamp;
    }

    public static int getIndexMustyMax(long money) {
        int index = 0;
        // The list must be non-empty; with an ascending list such as {100, 500, 1000}, money 700
        // returns 1, 50 returns 0 and 2000 returns 2.
        if (money >= HiloUtils.listMoneyMusty[HiloUtils.listMoneyMusty.Count - 1])
        {
            index = HiloUtils.listMoneyMusty.Count - 1;
            return index;
        }
        for (int i = 0; i < HiloUtils.listMoneyMusty.Count - 1; i++)
        {
            if (money >= HiloUtils.listMoneyMusty[i] && money < HiloUtils.listMoneyMusty[i + 1])
            {
                index = i;
            }
        }
        return index;
    }

    public static string GetLanguage()
    {
        string lang = ConstantData.EN_LANG;
        try
        {
            // Java's Locale.getDefault().getLanguage() gives a lowercase code such as en; any
            // exception from the bridge falls back to EN_LANG.
            AndroidJavaClass jLocalClass = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject jLocaleObj = jLocalClass.CallStatic<AndroidJavaObject>("getDefault");
            lang = jLocaleObj.Call<string>("getLanguage");
            return lang;
        }
        catch (Exception)
        {
            return lang;
        }
    }

    public static string getAndroidInternalFilesDir()
    {
        string[] potentialDirectories = new string[]
        {
            "/mnt/sdcard",
            "/sdcard",
            "/storage/sdcard0",
            "/storage/sdcard1"
        };

        // On Android the first existing candidate wins, and an empty string means none exists;
        // other platforms use persistentDataPath.
        if (Application.platform == RuntimePlatform.Android)
        {
            for (int i = 0; i < potentialDirectories.Length; i++)
            {
                if (System.IO.Directory.Exists(potentialDirectories[i]))
                {
                    return potentialDirectories[i];
                }
            }
        }
        else
        {
            return Application.persistentDataPath;
        }
        return string.Empty;
    }



}
