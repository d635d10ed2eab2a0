/*
 * Downloads a language asset bundle and holds it in a singleton that persists across scenes.
 * onDownLoadAssetLang starts a coroutine that clears IsDownloadAssetBundleLang, records the bundle
 * URL and loads the bundle from the cache or the network. The flag is set only once
 * AssetBundleLang holds the loaded bundle, so readers should check it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadAssetBundle : MonoBehaviour
{

    public static LoadAssetBundle Instance;

    private AssetBundle assetBundleLang;

    private double timeMili;

    private bool isDownloadAssetBundleLang;

    private string urlAssetBundleSelect;

    public AssetBundle AssetBundleLang
    {
        get
        {
            return assetBundleLang;
        }

        set
        {
            assetBundleLang = value;
        }
    }

    public bool IsDownloadAssetBundleLang
    {
        get
        {
            return isDownloadAssetBundleLang;
        }

        set
        {
            isDownloadAssetBundleLang = value;
        }
    }

    public string UrlAssetBundleSelect
    {
        get
        {
            return urlAssetBundleSelect;
        }

        set
        {
            urlAssetBundleSelect = value;
        }
    }


    void Awake()
    {
        // The latest instance becomes the shared one and survives scene loads.
        Instance = this;
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
    }

    #region downloadAssetBundle
    public void onDownLoadAssetLang(string langSelect)
    {
        StartCoroutine(loadAssetLang(langSelect));
    }

    IEnumerator loadAssetLang(string langSelect)
    {
        isDownloadAssetBundleLang = false;
        string urlAssetLang = BundleUtils.getURLAssetBundleLang(langSelect);
        urlAssetBundleSelect = urlAssetLang;
        // Caching must be ready before a cached load can be requested, so this waits one frame at
        // a time.
        while (!Caching.ready)
        {
            yield return null;
        }
        // The client config's asset version is passed, so a changed version fetches a fresh copy
        // instead of the cached one.
        WWW www = WWW.LoadFromCacheOrDownload(urlAssetLang, ConfigClientManager.ClientConfig.versionAssets);
        yield return www;
        // On error only a log line is written: the flag stays false and the previously held bundle
        // is kept.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("error:" + www.error);
        }
        else
        {
            assetBundleLang = www.assetBundle;
            isDownloadAssetBundleLang = true;

        }
    }

    #endregion loadAssetBundle
}
