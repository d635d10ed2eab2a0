/*
 * Holds the client's fixed server, zone and content settings as constants, and builds the service
 * URLs from them by plain string concatenation. Other scripts call the static helpers without
 * needing an instance.
 */
using UnityEngine;

public class LoginConfig : MonoBehaviour
{
	public const string HOST = "203.0.113.10";

	public const string PASSPORT_URL = "http://login.example";

	public const string CONFIG_URL = "http://content.example/config";

	public const string URL_ConfigSprite = "http://content.example/config/jsonListUrlSprite.json";

	public const string URL_ConfigText = "http://content.example/config/jsonTextTranslate.json";

	public const string URL_ConfigClient = "http://content.example/config/jsonConfigClient.json";

	public const string URL_AssetBundle = "http://content.example/assetbundle/";

	public const int PORT = 9933;

	public const string ZONE = "ProjectG";

	public const string APP_ID = "<APP_ID>";

	public const string PRIVATE_KEY_PLAYNOW = "<PRIVATE_KEY_PLAYNOW>";

	public const string PRIVATE_KEY_SIG = "<PRIVATE_KEY_SIG>";

	public const string PRIVATE_KEY_GEN = "<PRIVATE_KEY_GEN>";

	public const string URL_GET_LOCATION_BY_IP = "http://geo.example/getloc?ip=";

	public const string configUserFileName = "json_user_config.json";

	/// <summary>
	/// Each passport helper appends a path ending in a slash to PASSPORT_URL, so callers can add
	/// query text directly.
	/// </summary>
	public static string GetLoginSDKUrl()
	{
		return PASSPORT_URL + "/login-sdk/";
	}

	public static string GetPlayNowUrl()
	{
		return PASSPORT_URL + "/login-now/";
	}

	public static string GetLoginFacebookUrl()
	{
		return PASSPORT_URL + "/login-fb/";
	}

	public static string GetRegisterUrl()
	{
		return PASSPORT_URL + "/register/";
	}

	public static string GetLogoutUrl()
	{
		return PASSPORT_URL + "/logout/";
	}

	/// <summary>
	/// Joins CONFIG_URL, a slash and configUserFileName; PreloadHandleEvents downloads this address
	/// during its first preload step.
	/// </summary>
	public static string GetUserConfigJsonUrl()
	{
		return CONFIG_URL + "/" + configUserFileName;
	}

	/// <summary>
	/// Adds no separator, so this relies on URL_AssetBundle ending in a slash and fileNameAsset not
	/// starting with one.
	/// </summary>
	public static string getURLAssetBundleLanguage(string fileNameAsset)
	{
		return URL_AssetBundle + fileNameAsset;
	}
}
