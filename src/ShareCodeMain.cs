/*
 * Shows a panel with the player's referral code and shares a link to it through the Facebook SDK.
 * Share either starts the ShareLink coroutine at once when a Facebook session exists, or logs in
 * first and lets LoginCallback start it. ShareImage works as a busy flag: it is set when a share
 * begins and cleared by HandleResult or Callback, so taps in between are ignored. Start swaps the
 * banner for one from the language asset bundle once the client config is ready. ShareImageShot is
 * a second path that captures the screen and posts it as a photo.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ShareCodeMain : MonoBehaviour
{
    public GameObject PanelShareCode;
    public Text TextCode;
    private string Screenshot_Name = "fbsharecode.png";
    bool ShareImage;
    Texture2D lastResponseTexture;
    string lastResponse = string.Empty;

    string ApiQuery = string.Empty;

    public Image ImageDes;
    // Use this for initialization
    void Start()
    {
        if (ConfigClientManager.IsInitialized)
        {
            onChangeSpriteBundle();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void open()
    {
        // The panel is moved back to world origin every time it opens.
        PanelShareCode.transform.position = Vector3.zero;

        // The code shown is the user id plus 50000000, so user id 1234 displays as 50001234.
        TextCode.text = (50000000 + LobbyManager.Instance.UserProfile.userId) + "";
        PanelShareCode.SetActive(true);
    }
    public void close()
    {
        PanelShareCode.SetActive(false);
    }

    private void onChangeSpriteBundle()
    {
        if (ConfigClientManager.ClientConfig.mapDesToName.ContainsKey("event_fb_share_code"))
        {
            string path = ConfigClientManager.ClientConfig.mapDesToName["event_fb_share_code"];
            // If the key or the asset is missing, the banner keeps whatever sprite it already had.
            if (LoadAssetBundle.Instance.AssetBundleLang.Contains(path))
            {
                Texture2D textureBackground = LoadAssetBundle.Instance.AssetBundleLang.LoadAsset<Texture2D>(path);
                // The sprite covers the whole texture, with a centred pivot and 100 pixels per
                // unit.
                Sprite bannerSprite = Sprite.Create(textureBackground, new Rect(0.0f, 0.0f, textureBackground.width, textureBackground.height), new Vector2(0.5f, 0.5f), 100);
                ImageDes.sprite = bannerSprite;
            }
        }
    }

    public void Share()
    {
        // While a share is in progress the flag stays set and further taps do nothing.
        if (ShareImage == false)
        {
            if (FB.IsLoggedIn)
            {
                StartCoroutine(ShareLink());
            }
            else
            {
                // Once login finishes, LoginCallback continues the share on its own.
                List<string> perms = new List<string> { "public_profile", "email", "user_friends" };
                FB.LogInWithReadPermissions(perms, LoginCallback);
            }
        }
    }

    IEnumerator ShareImageShot()
    {
        ShareImage = true;
        // ReadPixels has to run after the frame is rendered, which is why the capture waits for
        // the end of the frame.
        yield return new WaitForEndOfFrame();

        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();

        string destination = Path.Combine(Application.persistentDataPath, Screenshot_Name);
        // The same file name is used every time, so each capture overwrites the previous one.
        File.WriteAllBytes(destination, dataToSave);

        WWWForm wwwForm = new WWWForm();

        wwwForm.AddBinaryData("image", dataToSave, "InteractiveConsole.png");

        // Callback clears the busy flag when the graph request returns.
        FB.API("me/photos", HttpMethod.POST, Callback, wwwForm);
    }

    IEnumerator ShareLink()
    {
        string shareLink = LanguageHelper.GetText(LanguageHelper.SHARE_CODE_LINK, "");
        string shareTitle = "";
        string shareDescription = "";
        string shareImage = "";

        // The flag is set before yielding, so a second tap during the one-frame wait is already
        // rejected.
        ShareImage = true;

        yield return new WaitForEndOfFrame();

        // HandleResult receives the outcome and clears the busy flag.
        FB.ShareLink(new Uri(shareLink), shareTitle, shareDescription, null, HandleResult);
    }

    /// <summary>
    /// For the share flow, the effect that matters is clearing ShareImage; lastResponse and
    /// lastResponseTexture are only recorded.
    /// </summary>
    void Callback(IGraphResult result)
    {
        this.lastResponseTexture = null;
        if (result.Error != null)
        {
            this.lastResponse = "Error Response:\n" + result.Error;
        }
        else if (!this.ApiQuery.Contains("/picture"))
        {
            this.lastResponse = "Success Response:\n";
        }
        else
        {
            this.lastResponseTexture = result.Texture;
            this.lastResponse = "Success Response:\n";
        }
        ShareImage = false;
    }

    void LoginCallback(ILoginResult result)
    {
        this.lastResponseTexture = null;
        if (result.Error != null)
        {
            this.lastResponse = "Login Error Response:\n" + result.Error;
        }
        else if (!this.ApiQuery.Contains("/picture"))
        {
            this.lastResponse = "Login Success Response:\n";
        }
        else
        {
            this.lastResponse = "Login Success Response:\n";
        }
        // The share starts only if login produced a session, so a cancelled or failed login leaves
        // the panel idle and the flag unset.
        if (FB.IsLoggedIn)
        {
            StartCoroutine(ShareLink());
        }
    }

    void HandleResult(IShareResult result)
    {
        lastResponseTexture = null;
        if (result.Error != null)
        {
            lastResponse = "Share Error Response:\n" + result.Error;
        }
        else if (!ApiQuery.Contains("/picture"))
        {
            lastResponse = "Share Success Response:\n";
        }
        else
        {
            lastResponse = "Share Success Response:\n";
        }
        ShareImage = false;
    }
}
