/*
 * Parses one language's text pack into a description-to-message dictionary. The language code,
 * display name and message list are read by position. isError is cleared only after every item is
 * processed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageText
{
    public string lang;
    public string name;
    public Dictionary<string, string> mapDesWithText;
    public bool isError;
    public LanguageText(JSONObject jsonObject)
    {
        isError = true;
        try
        {
            // Relies on member order: code first, display name second, message array third.
            JSONObject jsonLang = jsonObject.list[0];
            lang = jsonLang.str;
            JSONObject jsonName = jsonObject.list[1];
            name = jsonName.str;
            JSONObject jsonList = jsonObject.list[2];
            mapDesWithText = new Dictionary<string, string>();
            foreach (JSONObject jsonItem in jsonList.list)
            {
                string des = string.Empty;
                string msg = string.Empty;
                for (int i = 0; i < jsonItem.list.Count; i++)
                {
                    string key = jsonItem.keys[i];
                    JSONObject jsonValue = jsonItem.list[i];
                    if (key == "des")
                    {
                        des = jsonValue.str;
                    }
                    else if (key == "msg")
                    {
                        msg = jsonValue.str;
                    }
                }
                // Items with an empty des are dropped, and for a repeated des the first message
                // wins. For example, two items with des "ok" keep the earlier text.
                if (!mapDesWithText.ContainsKey(des) && des != string.Empty)
                {
                    mapDesWithText.Add(des, msg);
                }
            }
            isError = false;
        }
        catch (Exception)
        {
        }

    }
}
