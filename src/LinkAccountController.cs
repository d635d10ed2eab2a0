/*
 * Register panel that signs email, password and device id with MD5 hashes, sends them as a GET
 * query and shows success or failure in a message panel. OnRegisterClicked builds the URL,
 * GetRegister runs the request while the panel is hidden behind the loading indicator, and
 * onShowMsg swaps the register panel for the message panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class LinkAccountController : MonoBehaviour
{

    public GameObject panel_register;
    public GameObject panel_msg;
    public Text txMsg;
    public InputField tx_email_register;
    public InputField tx_pass_register;
    

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onShowRegisterAccount()
    {
        this.gameObject.SetActive(true);
        panel_register.SetActive(true);
        panel_msg.SetActive(false);
    }

    public void onClickCloseRegister()
    {
        this.gameObject.SetActive(false);
        ListGameManager.Instance.onClickSetting();
    }

    public void onShowMsg(string msg)
    {
        panel_register.SetActive(false);
        panel_msg.SetActive(true);
        txMsg.text = msg;
    }

    public void OnRegisterClicked()
    {
        string email = tx_email_register.text;
        string pass = tx_pass_register.text;
        if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(pass))
        {
			
            // The device id defaults to an empty string when none is stored, and is still used in
            // both hashes.
            string deviceId = PlayerPrefs.GetString("SELRILIA.DeviceId", string.Empty);

            string key_time_start = CommonUtils.GetFirstTimeStamp();
			string key_to_sig = EncodeUtils.MD5Hash(deviceId + key_time_start + "SIG_SALT_PLACEHOLDER");
			// The total signature chains key_to_sig, so both hashes depend on the same timestamp
			// from CommonUtils.
			string key_sig_total = EncodeUtils.MD5Hash(deviceId + email + pass + key_time_start + key_to_sig + "TOTAL_SIG_SALT_PLACEHOLDER");


            // Only email and password are URL-escaped; the other values go into the query as they
            // are.
            string url = LoginConfig.GetRegisterUrl() + "?email=" + UnityWebRequest.EscapeURL(email) + "&password=" + UnityWebRequest.EscapeURL(pass)
                    + "&device_id=" + deviceId + "&sig=" + key_to_sig
            + "&time_first_login=" + key_time_start + "&total_sig=" + key_sig_total;
            // Runs on ListGameManager because GetRegister deactivates this object, and a coroutine
            // on an inactive object would stop.
            ListGameManager.Instance.StartCoroutine(GetRegister(url));
        }
    }

    public IEnumerator GetRegister(string url)
    {
        ListGameManager.Instance.ShowLoading(true);
        this.gameObject.SetActive(false);
		UnityWebRequest www = UnityWebRequest.Get(url);
		yield return www.SendWebRequest();

		if(www.isNetworkError || www.isHttpError) {
			Debug.Log("error:" + www.error);
            ListGameManager.Instance.ShowLoading(false);
			this.gameObject.SetActive(true);
			onShowMsg(TextDefined.TEXT_MSG_REGISTER_FAIL);
		}
		else
		{			
            ListGameManager.Instance.ShowLoading(false);
			this.gameObject.SetActive(true);


            string strJson = www.downloadHandler.text;
            LoginResponseEntity loginRes = JsonUtility.FromJson<LoginResponseEntity>(strJson);
            // errorCode 0 is the only success; any other code, like a network or HTTP error, shows
            // the fail message.
            if (loginRes.errorCode == 0){
				onShowMsg(TextDefined.TEXT_MSG_REGISTER_DONE);

            }else{
				onShowMsg(TextDefined.TEXT_MSG_REGISTER_FAIL);
            }
		}


    }
}
