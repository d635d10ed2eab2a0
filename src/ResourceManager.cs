/*
 * Drives the loading scene in order. It downloads the text and sprite configs, picks and stores
 * the language, caches and loads that language's textures, then fetches the client config. It then
 * routes to an update prompt, maintenance or login. Parsed results are published through
 * TextLanguageManager, TextureManager and ConfigClientManager. Progress goes to a slider, and any
 * network failure shows a popup that reloads AwakeScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Language code to parsed sprite pack, filled by readConfigListSprite.
    /// </summary>
    private Dictionary<string, LanguageSprite> languageSprites;
    /// <summary>
    /// Language code to parsed text pack, filled by readTextTranslate; onLoadSprite waits until it
    /// holds at least one entry.
    /// </summary>
    private Dictionary<string, LanguageText> languageTexts;
    public bool isDebug;
    public Slider sliderLoading;
    public GameObject popupInfoPrefab;
    public RectTransform canvas_popup;
    /// <summary>
    /// Progress from 0 to 100 that Update copies into the slider.
    /// </summary>
    private float percentLoad;
    private bool isGetDoneLanguage;
    private bool isGetConfigClientDone;
    private bool isDownAssetBundleLang;
    private bool isGenKeyDevice;
    private string URL_RATE_IOS = string.Empty;
    /// <summary>
    /// Store prefix; callBackUpdateClient appends Application.identifier to it.
    /// </summary>
    private string URL_RATE_Android = "market://details?id=";
    /// <summary>
    /// Starts as "en" and is replaced by the saved preference, the debug override or the "en"
    /// fallback.
    /// </summary>
    private string languageSystem = "en";
    private string languageGetFromIp = "en";

    /// <summary>
    /// Keeps the screen awake and creates both dictionaries before Start, so the coroutines and
    /// WaitUntil checks have targets.
    /// </summary>
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        languageSprites = new Dictionary<string, LanguageSprite>();
        languageTexts = new Dictionary<string, LanguageText>();
    }

    void Start()
    {
        percentLoad = 0;
        StartCoroutine(onLoadSprite());
    }

    void Update()
    {
        // Leaves the slider untouched until the first progress value is set.
        if (percentLoad > 0)
        {
            sliderLoading.value = percentLoad;
        }
    }

    /// <summary>
    /// Each stage waits on a flag or count set by a child coroutine, so the stages run strictly in
    /// sequence.
    /// </summary>
    IEnumerator onLoadSprite()
    {
        //Doc List Ngon Ngu Web
        StartCoroutine(readTextTranslate());
        // If the request fails or no language parses, this wait never completes and the flow goes
        // on only through the error popup's reload.
        yield return new WaitUntil(() => languageTexts.Count > 0);
        float percentLocal = 5;
        // Progress is scaled over 110 units, of which text and sprite config take 10 and the
        // sprite downloads 100. Here 5 × 100 / 110 ≈ 4.5.
        percentLoad = (percentLocal * 100) / 110;
        yield return new WaitForFixedUpdate();

        //Doc Config List Sprite
        StartCoroutine(readConfigListSprite());
        yield return new WaitUntil(() => languageSprites.Count > 0);
        percentLocal = 10;
        percentLoad = (percentLocal * 100) / 110;
        yield return new WaitForFixedUpdate();


        //Nhan Dang Ngon Ngu
        if (PlayerPrefs.GetString("SELRILIA.systemLanguage") == string.Empty)
        {
            PlayerPrefs.SetString("SELRILIA.systemLanguage", languageSystem);
        }
        else
        {
            languageSystem = PlayerPrefs.GetString("SELRILIA.systemLanguage");
        }
        if (isDebug)
        {
            languageSystem = "my";
        }
        // A language with no text pack falls back to "en", and that fallback is saved.
        if (!languageTexts.ContainsKey(languageSystem))
        {
            languageSystem = "en";
            PlayerPrefs.SetString("SELRILIA.systemLanguage", languageSystem);
        }

        //Change text game
        if (languageTexts.ContainsKey(languageSystem))
        {
            LanguageText langText = languageTexts[languageSystem];
            TextLanguageManager.MapText = langText.mapDesWithText;
            Dictionary<string, string> mapDataLanguageGame = new Dictionary<string, string>();
            // Builds a code-to-display-name map of every loaded language for language selection.
            foreach (var key in languageTexts.Keys)
            {
                string nameLang = languageTexts[key].name;
                mapDataLanguageGame.Add(key, nameLang);
            }
            TextLanguageManager.MapLanguageGame = mapDataLanguageGame;           
        }
        //Change texture game
        if (languageSprites.ContainsKey(languageSystem))
        {
            LanguageSprite languagePacket = languageSprites[languageSystem];
            Dictionary<string, Texture2D> mapTexture = new Dictionary<string, Texture2D>();
            // Textures are cached under persistentDataPath in a folder named by the pack's
            // language code.
            string langFolder = Application.persistentDataPath + "/" + languagePacket.lang;
            // The language code and sprite names come from downloaded JSON. Any path that resolves
            // outside the persistent data folder is skipped, so nothing is written to or read from
            // it.
            bool isLangFolderInside = IsInsideFolder(Application.persistentDataPath, langFolder);
            if (isLangFolderInside && !System.IO.Directory.Exists(langFolder))
            {
                System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/" + languagePacket.lang);
            }
            int countDown = 0;
            foreach (SpriteEntity spriteInfo in languagePacket.data)
            {
                string pathSprite = Application.persistentDataPath + "/" + languagePacket.lang + "/" + spriteInfo.name;
                bool isPathInside = isLangFolderInside && IsInsideFolder(langFolder, pathSprite);
                // Downloads only when no cached file exists. The image is decoded and re-encoded
                // as PNG before saving, and a failed download or decode writes nothing, so the
                // sprite is skipped.
                if (isPathInside && !System.IO.File.Exists(pathSprite))
                {
                    WWW www = new WWW(spriteInfo.url);
                    yield return www;
                    Texture2D texture = new Texture2D(2, 2);
                    if (string.IsNullOrEmpty(www.error) && texture.LoadImage(www.bytes))
                    {
                        byte[] bytes = texture.EncodeToPNG();
                        System.IO.File.WriteAllBytes(pathSprite, bytes);
                    }
                }
                if (isPathInside && System.IO.File.Exists(pathSprite))
                {
                    byte[] bytes = System.IO.File.ReadAllBytes(pathSprite);
                    // The configured size is a starting size; LoadImage replaces it with the
                    // image's real dimensions.
                    Texture2D tex = new Texture2D(spriteInfo.width, spriteInfo.height);
                    tex.LoadImage(bytes);
                    // The first sprite loaded for each des wins.
                    if (!mapTexture.ContainsKey(spriteInfo.des))
                    {
                        mapTexture.Add(spriteInfo.des, tex);
                    }
                }
                countDown++;
                // With 4 sprites, after the second one percentSprite is 50 and percentLoad is (10
                // + 50) × 100 / 110 ≈ 54.5.
                float percentSprite = (countDown * 100f) / languagePacket.data.Count;
                percentLoad = ((percentLocal + percentSprite) * 100) / 110;
                yield return new WaitForFixedUpdate();
            }
            // Published even when empty or partly filled, so TextureManager.IsInitialized turns
            // true regardless.
            TextureManager.MapTexture = mapTexture;
        }

        percentLoad = 100;
        yield return new WaitForFixedUpdate();

        StartCoroutine(readConfigClient(languageSystem));
        // isGetConfigClientDone is set only on success, so a failed request leaves the flow here.
        yield return new WaitUntil(() => isGetConfigClientDone);
        LoadAssetBundle.Instance.onDownLoadAssetLang(languageSystem);

        bool isLoadLogin = true;
        // Blocks login when the running Application.version string differs in any way from
        // versionClientNew.
        if (ConfigClientManager.ClientConfig.isForceUpdate)
        {
            string versionClient = Application.version;
            if (versionClient != ConfigClientManager.ClientConfig.versionClientNew)
            {
                isLoadLogin = false;
                showPopupUpdateClient();
            }
        }
        if (isLoadLogin)
        {
            if(MaintenanceConstant.IsMaintenance)
            {
                SceneManager.LoadScene("maintenance");
            }else
            {
                SceneManager.LoadScene("LoginScene");
            }


        }

    }

    /// <summary>
    /// The root is a list with one element per language; elements that fail to parse are skipped.
    /// </summary>
    IEnumerator readTextTranslate()
    {
        UnityWebRequest www = UnityWebRequest.Get("http://cdn.gamehost.example/config/jsonTextTranslate.json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            showPopupInternetError();
        }
        else
        {
            // Show results as text
            string jsonString = www.downloadHandler.text;
            JSONObject jsonObject = new JSONObject(jsonString, -2, false, false);
            foreach (JSONObject jsonData in jsonObject.list)
            {
                LanguageText langText = new LanguageText(jsonData);
                if (!langText.isError)
                {
                    languageTexts.Add(langText.lang, langText);
                }
            }
        }
    }

    IEnumerator readConfigListSprite()
    {
        UnityWebRequest www = UnityWebRequest.Get("http://cdn.gamehost.example/config/jsonListUrlSprite.json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            showPopupInternetError();
        }
        else
        {
            // Show results as text
            string jsonString = www.downloadHandler.text;
            JSONObject jsonObject = new JSONObject(jsonString, -2, false, false);
            foreach (JSONObject jsonData in jsonObject.list)
            {
                LanguageSprite langSprite = new LanguageSprite(jsonData);
                if (!langSprite.isError)
                {
                    languageSprites.Add(langSprite.lang, langSprite);
                }
            }
        }
    }

    /// <summary>
    /// Clears the done flag first so the waiting stage cannot pass on a stale value.
    /// </summary>
    IEnumerator readConfigClient(string langSelect)
    {
        isGetConfigClientDone = false;
        UnityWebRequest www = UnityWebRequest.Get("http://cdn.gamehost.example/config/jsonConfigClient.json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            showPopupInternetError();
        }
        else
        {
            //Read JSON config
            string jsonString = www.downloadHandler.text;
            JSONObject jsonData = new JSONObject(jsonString, -2, false, false);
            // The config is published and marked done even if its parsing stopped early inside
            // ClientConfig.
            ClientConfig clientConfig = new ClientConfig(jsonData, langSelect);
            ConfigClientManager.ClientConfig = clientConfig;
            isGetConfigClientDone = true;
        }
    }

    /// <summary>
    /// The popup's callback reloads AwakeScene, which restarts the whole loading sequence.
    /// </summary>
    void showPopupInternetError()
    {
        GameObject popup = GameObject.Instantiate(popupInfoPrefab);
        popup.transform.SetParent(canvas_popup, false);
        PopupErrorScript popupErrorScript = popup.GetComponent<PopupErrorScript>();
        popupErrorScript.SetMessage("Không thể kết nối Internet. Vui lòng kiểm tra kết nối mạng.");
        popupErrorScript.SetOnCallback(() =>
        {
            callBackInfoPopup();
        });
    }

    void showPopupUpdateClient()
    {
        GameObject popup = GameObject.Instantiate(popupInfoPrefab);
        popup.transform.SetParent(canvas_popup, false);
        PopupErrorScript popupErrorScript = popup.GetComponent<PopupErrorScript>();
        popupErrorScript.SetMessage("you must update your game to continue playing.");
        popupErrorScript.SetOnCallback(() =>
        {
            callBackUpdateClient();
        });
    }

    /// <summary>
    /// Opens the store page for this app id, then reloads AwakeScene, where the version check runs
    /// again.
    /// </summary>
    public void callBackUpdateClient()
    {
        //Go update
        string url = URL_RATE_Android + Application.identifier;
        Application.OpenURL(url);
        SceneManager.LoadScene("AwakeScene");
    }

    public void callBackInfoPopup()
    {
        SceneManager.LoadScene("AwakeScene");
    }

    /// <summary>
    /// Both paths are normalised with GetFullPath, and the base gets exactly one trailing
    /// separator. Because of that separator, a sibling such as "/data/english" does not match base
    /// "/data/en". The comparison is ordinal, so it is case-sensitive.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string path)
    {
        string fullBase = System.IO.Path.GetFullPath(baseFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        string fullPath = System.IO.Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, System.StringComparison.Ordinal);
    }
}
