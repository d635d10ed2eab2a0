/*
 * Drives the login screen. A reachability web request runs first; if it passes, a SmartFox
 * connection opens, and the client either auto-logs in with a session saved in PlayerPrefs or
 * shows the base form. Device ("play now"), email and Facebook logins each build a signed GET URL
 * and call a web login service. On success they save the returned session and name and forward
 * them to the server as a SmartFox LoginRequest. Registration only reports its outcome in a popup.
 * Network failures lead back to the reachability check, which reconnects, and a successful server
 * login loads the preload scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Facebook.Unity;

using UnityEngine.Networking;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

/// <summary>
/// The repeated GetComponent&lt;LoginController&gt;() calls in this class depend on this attribute
/// keeping a LoginController on the same GameObject.
/// </summary>
[RequireComponent(typeof(LoginController))]
public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Stays null until CreateConnect runs, so Update pumps no events before then. CallLoginServer
    /// and CallAutoLogin dereference it without a null check.
    /// </summary>
    private SmartFox sfs;
    private LoginController mLoginController;
    /// <summary>
    /// Interval in seconds handed to EnableLagMonitor once a connection succeeds.
    /// </summary>
    readonly int _timeInterval = 20;

    void Awake()
    {
       
    }
    // Use this for initialization
    void Start()
    {
        // FB.Init is asynchronous, so FB.IsLoggedIn read two lines later reflects the state at
        // that moment, not after initialization finishes.
        InitFB();
        mLoginController = GetComponent<LoginController>();
        GetComponent<LoginController>().SetTextFBButton(FB.IsLoggedIn);
        LobbyManager.Instance.ResetLocalData();
        // The connection is only opened after this probe succeeds (see CheckInternetConnection).
        StartCoroutine(CheckInternetConnection());
    }
    /// <summary>
    /// Any network or HTTP error shows the no-internet popup and stops there; otherwise a new
    /// connection is created. Every failure path in this class re-enters here, so each retry builds
    /// a fresh SmartFox client.
    /// </summary>
    IEnumerator CheckInternetConnection()
    {
        UnityWebRequest www = UnityWebRequest.Get("http://www.google.com");
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            //Device is not connected to the internet
            mLoginController.ShowNoInternetPopup();
        }
        else
        {
            CreateConnect();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With ThreadSafeMode on, SmartFox queues its events, and they are dispatched only here.
        // OnConnection, OnLogin and the other handlers therefore run on the main thread, and only
        // while this component updates.
        if (sfs != null)
            sfs.ProcessEvents();
    }
    void CreateConnect()
    {
        mLoginController.ShowLoading(true);
        sfs = new SmartFox
        {
            ThreadSafeMode = true
        };
        // The host comes from the client config and falls back to LoginConfig.HOST when that is
        // null or empty. Port and zone always come from LoginConfig.
        string hosts = ConfigClientManager.ClientConfig.host_smartfox;
        if (string.IsNullOrEmpty(hosts))
        {
            hosts = LoginConfig.HOST;
        }
        ConfigData config = new ConfigData
        {
            Host = hosts,
            Port = LoginConfig.PORT,
            Zone = LoginConfig.ZONE
        };
        this.sfs.AddEventListener(SFSEvent.CONNECTION, this.OnConnection);
        this.sfs.AddEventListener(SFSEvent.CONNECTION_LOST, this.OnConnectionLost);
        // LOGIN and LOGIN_ERROR share one handler, which dispatches on the event type.
        this.sfs.AddEventListener(SFSEvent.LOGIN, HandleResponseEvent);
        this.sfs.AddEventListener(SFSEvent.LOGIN_ERROR, HandleResponseEvent);
        // Connect returns at once; the outcome arrives later as a CONNECTION event handled by
        // OnConnection.
        this.sfs.Connect(config);
    }
    /// <summary>
    /// Shared by play-now and email login. A transport error restarts the reachability check.
    /// errorCode 0 saves the profile and logs in to the server, and any other code shows a failure
    /// popup.
    /// </summary>
    public IEnumerator GetLogin(string url)
    {
        mLoginController.ShowLoading(true);
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            StartCoroutine(CheckInternetConnection());
        }
        else
        {
            string strJson = www.downloadHandler.text;
            LoginResponseEntity entity = JsonUtility.FromJson<LoginResponseEntity>(strJson);
            if(entity.errorCode == 0)
            {
                // entity.data carries a nested JSON string, so it is deserialized a second time
                // into the profile.
                LoginProfileEntity profile = JsonUtility.FromJson<LoginProfileEntity>(entity.data);
                // OnConnection reads the session and name back on the next connection to
                // auto-login. Play-now and registration read the device id.
                PlayerPrefs.SetString("SELRILIA.LoginSession", profile.session);
                PlayerPrefs.SetString("SELRILIA.LoginName", profile.name);
                PlayerPrefs.SetString("SELRILIA.DeviceId", profile.device_id);
                PlayerPrefs.SetString("SELRILIA.UserId", profile.userId);
                CallLoginServer(profile);
            }
            else
            {
                mLoginController.ShowNoticePopup("Login Failure");
            }
        }
    }
    /// <summary>
    /// Same flow as GetLogin, except that no device id is stored from the Facebook profile.
    /// </summary>
    public IEnumerator GetLoginFacebook(string url)
    {
        mLoginController.ShowLoading(true);
        // Only the part before '?' is logged, so the token and signature query values are not
        // printed.
        Debug.Log("urlFacebook:" + (url != null && url.Contains("?") ? url.Substring(0, url.IndexOf('?')) : url));
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            StartCoroutine(CheckInternetConnection());
        }
        else
        {
            string strJson = www.downloadHandler.text;
            LoginResponseEntity entity = JsonUtility.FromJson<LoginResponseEntity>(strJson);
            if (entity.errorCode == 0)
            {
                LoginProfileEntity profile = JsonUtility.FromJson<LoginProfileEntity>(entity.data);
                PlayerPrefs.SetString("SELRILIA.LoginSession", profile.session);
                PlayerPrefs.SetString("SELRILIA.LoginName", profile.name);
                PlayerPrefs.SetString("SELRILIA.UserId", profile.userId);
                CallLoginServer(profile);
            }
            else
            {
                mLoginController.ShowNoticePopup("Login Failure");
            }
        }
    }
    /// <summary>
    /// On success only a popup is shown: nothing is written to PlayerPrefs and no server login
    /// follows.
    /// </summary>
    public IEnumerator GetRegister(string url)
    {
        mLoginController.ShowLoading(true);
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("error:"+ www.error);
            StartCoroutine(CheckInternetConnection());
        }
        else
        {
            string strJson = www.downloadHandler.text;
            LoginResponseEntity entity = JsonUtility.FromJson<LoginResponseEntity>(strJson);
            if (entity.errorCode == 0)
            {
                mLoginController.ShowNoticePopup("Your account have been successfully registered!");
            }
            else
            {
                mLoginController.ShowNoticePopup("Failure to register");
            }
        }
    }
  
    public void HandleResponseEvent(BaseEvent evt)
    {
        string type = evt.Type;
        if (type.Equals(SFSEvent.LOGIN))
        {
            OnLogin(evt);
        }
        else if (type.Equals(SFSEvent.LOGIN_ERROR))
        {
            OnLoginError(evt);
        }
    }
    private void OnConnection(BaseEvent e)
    {
        // "success" is false when the socket could not connect; that case retries through the
        // reachability check.
        if ((bool)e.Params["success"])
        {
            sfs.EnableLagMonitor(true, _timeInterval);
            // The connection is published to SmartFoxConnection and ServerConnection so later
            // scenes, such as PingKeepConnect, reuse this client.
            SmartFoxConnection.Connection = sfs;
            ServerConnection.Instance.sfs = sfs;
            GetComponent<LoginController>().errorText.text = string.Empty;

            // Auto-login needs both a saved session and a saved name to be non-empty; otherwise
            // the base form is shown and loading is hidden.
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("SELRILIA.LoginSession", string.Empty)) && !string.IsNullOrEmpty(PlayerPrefs.GetString("SELRILIA.LoginName", string.Empty)))
            {
                CallAutoLogin(PlayerPrefs.GetString("SELRILIA.LoginName"), PlayerPrefs.GetString("SELRILIA.LoginSession"));
            }
            else
            {
                GetComponent<LoginController>().ChangeToBaseForm();
                mLoginController.ShowLoading(false);
            }
        }
        else
        {
            StartCoroutine(CheckInternetConnection());
        }
    }
    private void OnConnectionLost(BaseEvent e)
    {
        string reason = (string)e.Params["reason"];
        // A MANUAL disconnect is not retried; any other reason goes through the reachability check
        // and builds a new connection.
        if (reason != ClientDisconnectionReason.MANUAL)
        {
            StartCoroutine(CheckInternetConnection());
        }
    }
    private void OnLogin(BaseEvent e)
    {
        // A LOGIN event can still report failure: the extension error code in the returned data
        // decides the outcome.
        ISFSObject responseData = (SFSObject)e.Params["data"];
        int errorCode = responseData.GetInt(ConstantData.EXT_ERROR_CODE);
        if (errorCode == GeneralErrorConstant.LOGIN_SUCCESS)
        {
            ServerConnection.Instance.IsLastJoinedRoom = responseData.GetBool("is_last_joined_room");
            int idPlayer = responseData.GetInt(ConstantData.ROLE_USER_ID);
            SmartFoxConnection.RoleId = idPlayer;
            // From this point no handler of this class receives events from the shared connection,
            // including CONNECTION_LOST.
            sfs.RemoveAllEventListeners();
            StartCoroutine(LoadLobbyScene());
        }
        else
        {
            string msg = responseData.GetUtfString(ConstantData.ERROR_MESSAGE);
            GetComponent<LoginController>().ChangeToBaseForm();
            // The saved session and name are cleared so the next connection does not auto-login
            // with them again.
            PlayerPrefs.SetString("SELRILIA.LoginSession", string.Empty);
            PlayerPrefs.SetString("SELRILIA.LoginName", string.Empty);
            mLoginController.ShowLoading(false);
        }
    }

    private IEnumerator LoadLobbyScene()
    {
        // Waits one fixed update before switching scenes.
        yield return new WaitForFixedUpdate();
        SceneManager.LoadScene("PreloadScene");
    }

    private void OnLoginError(BaseEvent e)
    {
        GetComponent<LoginController>().ChangeToBaseForm();
        PlayerPrefs.SetString("SELRILIA.LoginSession", string.Empty);
        PlayerPrefs.SetString("SELRILIA.LoginName", string.Empty);
        mLoginController.ShowLoading(false);
    }
    /// <summary>
    /// Logs in with the profile name, an empty password and the session in the extra parameters.
    /// Nothing is sent when the client is not connected.
    /// </summary>
    public void CallLoginServer(LoginProfileEntity userProfile)
    {
        GetComponent<LoginController>().errorText.text = string.Empty;

        if (sfs.IsConnected)
        {
            ISFSObject loginData = new SFSObject();
            loginData.PutUtfString("session", userProfile.session);
            sfs.Send(new LoginRequest(userProfile.name, string.Empty, LoginConfig.ZONE, loginData));
        }
    }
    /// <summary>
    /// Same request as CallLoginServer, built from the saved name and session, and it also shows
    /// the loading indicator.
    /// </summary>
    public void CallAutoLogin(string name, string session)
    {
        mLoginController.ShowLoading(true);
        GetComponent<LoginController>().errorText.text = string.Empty;

        if (sfs.IsConnected)
        {
            ISFSObject loginData = new SFSObject();
            loginData.PutUtfString("session", session);
            sfs.Send(new LoginRequest(name, string.Empty, LoginConfig.ZONE, loginData));
        }
    }
    /// <summary>
    /// sig is the MD5 of device id + first timestamp + a salt constant. A stored GENERATEDID is
    /// appended as playnow_id when it is non-empty.
    /// </summary>
    public void OnPlayNowBtnClicked()
    {
        string device_id = PlayerPrefs.GetString("SELRILIA.DeviceId", string.Empty);
        string timecurrent = CommonUtils.GetFirstTimeStamp();
        string totalSig = EncodeUtils.MD5Hash(device_id + timecurrent + "DEVICE_SIG_SALT_PLACEHOLDER");
        string url = LoginConfig.GetPlayNowUrl() + "?device_id=" + device_id + "&timecurrent="+ timecurrent + "&appid=100&sig=" + totalSig;
        string generatedid = PlayerPrefs.GetString("SELRILIA.GENERATEDID", string.Empty);
        if (!string.IsNullOrEmpty(generatedid))
        {
            url = url + "&playnow_id=" + generatedid;
        }
        StartCoroutine(GetLogin(url));

    }
    public void OnFacebookBtnClicked()
    {
        // Read permissions requested from the Facebook login dialog.
        var perms = new List<string> { "public_profile", "email", "user_friends" };
        LogInWithReadPermissions(perms, AuthCallback);
    }
    void AuthCallback(ILoginResult result)
    {
        // Cancelled or failed Facebook logins leave FB.IsLoggedIn false, and nothing further
        // happens.
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            OnLoginFacebook(aToken.TokenString);
           
        }
    }
    void OnLoginFacebook(string accessToken)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            { "token", accessToken},{"appid","100" }
        };
        // The signature starts from a secret prefix and appends each parameter value in sorted key
        // order. "appid" sorts before "token", so a token "T" gives MD5(prefix + "100" + "T").
        List<string> keys = new List<string>(parameters.Keys);
        keys.Sort();
        string messageSig = "LOGIN_SIG_SECRET_PLACEHOLDER";
        foreach (var k in keys)
        {
            messageSig = messageSig + parameters[k];
        }

        string totalSig = EncodeUtils.MD5Hash(messageSig);
        string url = LoginConfig.GetLoginFacebookUrl() + "?token=" + accessToken + "&appid=100&sig=" + totalSig;
        StartCoroutine(GetLoginFacebook(url));

    }
    public void OnLoginEmailClicked()
    {
        string email = GetComponent<LoginController>().inputEmailLoginForm.text;
        string pass = GetComponent<LoginController>().inputPasswordLoginForm.text;
        // Nothing happens when either field is empty.
        if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(pass))
        {
            long timeCurrent = CommonUtils.getCurrentTimestamp();
            // The password is hashed together with the timestamp before sending, and total_sig
            // covers "100", the email, that hash, the timestamp and a secret.
            string sPass = EncodeUtils.MD5Hash(pass + timeCurrent);
            string totalSig = EncodeUtils.MD5Hash("100" + email + sPass + timeCurrent + "LOGIN_SIG_SECRET_PLACEHOLDER");

            string url = LoginConfig.GetLoginSDKUrl() + "?appid=100" + "&email=" + UnityWebRequest.EscapeURL(email) + "&pass=" + sPass + "&total_sig=" + totalSig + "&timecurrent=" + timeCurrent;
            StartCoroutine(GetLogin(url));
        }
    }

    public void OnRegisterClicked()
    {
        string email = GetComponent<LoginController>().inputEmailRegisterForm.text;
        string pass = GetComponent<LoginController>().inputPasswordRegisterForm.text;
        if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(pass))
        {
            string device_Id = PlayerPrefs.GetString("SELRILIA.DeviceId", string.Empty);
            string timeCurrent = CommonUtils.GetFirstTimeStamp();
            // Two-level signature: sig covers device id, time and a salt, and total_sig covers
            // device id, email, raw password, time, sig and a secret.
            string  sig= EncodeUtils.MD5Hash(device_Id + timeCurrent + "DEVICE_SIG_SALT_PLACEHOLDER");
            string totalSig = EncodeUtils.MD5Hash(device_Id + email + pass + timeCurrent + sig + "LOGIN_SIG_SECRET_PLACEHOLDER");
            string url = LoginConfig.GetRegisterUrl() + "?email=" + UnityWebRequest.EscapeURL(email) + "&password=" + UnityWebRequest.EscapeURL(pass) + "&device_id=" + device_Id + "&sig="+ sig+"&time_first_login="+ timeCurrent + "&total_sig=" + totalSig;
            StartCoroutine(GetRegister(url));
        }
    }


    /// <summary>
    /// FB.Init runs only when the SDK is not already initialized.
    /// </summary>
    public void InitFB()
    {
        // Initialize the Facebook SDK
        if (!FB.IsInitialized)
            FB.Init(InitCallback, OnHideUnity);

    }

    void InitCallback()
    {
        // ActivateApp is called only when initialization succeeded.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }
    void OnHideUnity(bool isGameShown)
    {
    }
    public void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
    {
        FB.LogInWithReadPermissions(permissions, callback);
    }
    
    public void OnDeletePlayerRefs()
    {
        // Clears every saved key, including session and name (which disables auto-login), device
        // id and GENERATEDID.
        PlayerPrefs.DeleteAll();
    }
}
