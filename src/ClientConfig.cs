/*
 * Parses the downloaded client configuration JSON into typed fields: asset version, force-update
 * data, SmartFox host and per-platform ad ids. It also parses the description-to-name map for one
 * selected language. Top-level keys are read in a first pass and listLang is kept aside, then the
 * language entries are scanned for the one matching langSelect.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientConfig
{
    public int versionAssets;
    public string assetName = string.Empty;
    public Dictionary<string, string> mapDesToName;
    public bool isForceUpdate;
    public string versionClientNew;
    public string host_smartfox;
    public string androidAppid;
    public string androidbanner;
    public string androidUnitId;
    public string androidVideo;
    public string iosAppid;
    public string iosBanner;
    public string iosUnitId;
    public string iosVideo;
    public int adsMode;

    public ClientConfig(JSONObject jsonData, string langSelect)
    {
        // Set before the try block so that a parse failure leaves the force-update check off.
        isForceUpdate = false;
        try
        {
            JSONObject jsonListLang = null;
            // keys and list are parallel arrays of the same object. Unknown keys are ignored, and
            // a repeated key keeps its last value.
            for (int i = 0; i < jsonData.list.Count; i++)
            {
                string key = jsonData.keys[i];
                JSONObject jsonValue = jsonData.list[i];
                if (key == "versionAssets")
                {
                    // n is a floating value, so the cast truncates; 3.9 becomes 3.
                    versionAssets = (int)jsonValue.n;
                }else if (key == "listLang")
                {
                    jsonListLang = jsonValue;
                }
                else if(key == "isForceUpdate")
                {
                    isForceUpdate = jsonValue.b;
                }
                else if(key == "versionClientNew")
                {
                    versionClientNew = jsonValue.str;
                }
                else if (key == "host_smartfox")
                {
                    host_smartfox = jsonValue.str;
                }
                else if (key == "androidAppid")
                {
                    androidAppid = jsonValue.str;
                }
                else if (key == "androidbanner")
                {
                    androidbanner = jsonValue.str;
                }
                else if (key == "androidUnitId")
                {
                    androidUnitId = jsonValue.str;
                }
                else if (key == "androidVideo")
                {
                    androidVideo = jsonValue.str;
                }
                else if (key == "iosAppid")
                {
                    iosAppid = jsonValue.str;
                }
                else if (key == "iosBanner")
                {
                    iosBanner = jsonValue.str;
                }
                else if (key == "iosUnitId")
                {
                    iosUnitId = jsonValue.str;
                }
                else if (key == "iosVideo")
                {
                    iosVideo = jsonValue.str;
                }
                else if (key == "ads_mode")
                {
                    // ads_mode uses the integer field i rather than n, unlike versionAssets.
                    adsMode = (int)jsonValue.i;
                }
            }
            // Handled after the first pass, so listLang may appear anywhere among the top-level
            // keys.
            if (jsonListLang != null)
            {
                foreach (JSONObject jsonItem in jsonListLang)
                {
                    string lang = string.Empty;
                    string assetName = string.Empty;
                    JSONObject jsonListSubData = null;
                    for (int i = 0; i < jsonItem.list.Count; i++)
                    {
                        string key = jsonItem.keys[i];
                        JSONObject jsonValue = jsonItem.list[i];
                        if (key == "lang")
                        {
                            lang = jsonValue.str;
                        }
                        else if (key == "assetName")
                        {
                            assetName = jsonValue.str;
                        }
                        else if (key == "data")
                        {
                            jsonListSubData = jsonValue;
                        }
                    }
                    // Only the first entry whose lang equals langSelect is used; the break below
                    // stops the scan. If no entry matches, assetName stays empty and mapDesToName
                    // stays null.
                    if (lang == langSelect)
                    {
                        // Set before the data map is read, so it survives even if reading that map
                        // throws.
                        this.assetName = assetName;
                        mapDesToName = new Dictionary<string, string>();
                        // If the matching entry has no data key, jsonListSubData is null and this
                        // foreach throws. The catch below then leaves mapDesToName as an empty
                        // dictionary.
                        foreach (JSONObject jsonSubItem in jsonListSubData)
                        {
                            string des = string.Empty;
                            string name = string.Empty;
                            for (int j = 0; j < jsonSubItem.list.Count; j++)
                            {
                                string key = jsonSubItem.keys[j];
                                JSONObject jsonValue = jsonSubItem.list[j];
                                if (key == "des")
                                {
                                    des = jsonValue.str;
                                }
                                else if (key == "name")
                                {
                                    name = jsonValue.str;
                                }
                            }
                            // Dictionary.Add throws on a repeated des, which abandons the
                            // remaining items. Entries added earlier are kept.
                            mapDesToName.Add(des, name);
                        }
                        break;
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
    }
}
