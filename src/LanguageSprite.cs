/*
 * Parses one language's sprite list from the sprite config JSON into SpriteEntity items. Values
 * are read by position: the language code comes first, then the sprite array. isError stays true
 * unless the whole parse finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageSprite
{
    public string lang;
    public List<SpriteEntity> data;
    public bool isError;
    public LanguageSprite(JSONObject jsonObject)
    {
        isError = true;
        try
        {
            // Positional access ignores key names, so the language code must be the first member
            // and the list the second.
            JSONObject jsonData = jsonObject.list[0];
            lang = jsonData.str;
            JSONObject jsonList = jsonObject.list[1];
            data = new List<SpriteEntity>();
            foreach (JSONObject jsonSprite in jsonList.list)
            {
                SpriteEntity sprite = new SpriteEntity();
                // Unknown keys are skipped, and missing ones leave null strings or zero sizes.
                for (int i = 0; i < jsonSprite.list.Count; i++)
                {
                    string key = jsonSprite.keys[i];
                    JSONObject jsonValue = jsonSprite.list[i];
                    if (key == "des")
                    {
                        sprite.des = jsonValue.str;
                    }
                    else if (key == "name")
                    {
                        sprite.name = jsonValue.str;
                    }
                    else if (key == "url")
                    {
                        sprite.url = jsonValue.str;
                    }
                    else if (key == "width")
                    {
                        // Dimensions are truncated from the JSON number.
                        sprite.width = (int)jsonValue.n;
                    }
                    else if (key == "height")
                    {
                        sprite.height = (int)jsonValue.n;
                    }
                }
                // Sprites are kept in JSON order, even ones missing a des or url.
                data.Add(sprite);
            }
            isError = false;
        }
        catch (Exception)
        {
        }

    }
}
