/*
 * Fills a player panel once from a SmartFox User's variables, setting its name and money text. It
 * downloads the avatar image and destroys the sprite it made when the object goes away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;

public class UserController : MonoBehaviour
{
    public bool isLoadedInfo;
    private Sprite avatarSprite;

    void Start()
    {
    }

    void Update()
    {

    }
    public void viewUserInfo(User player)
    {
        // After the first call, later calls do nothing, even for a different player.
        if (!isLoadedInfo)
        {
            string userName = (string)player.GetVariable(ConstantData.USER_VARIABLE_FULLNAME).Value;
            // A direct unboxing cast, so the money variable must hold a double; an int value would
            // throw.
            double money = (double)player.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
            string avatar = (string)player.GetVariable(ConstantData.USER_VARIABLE_AVATAR).Value;

            // Depends on the panel layout, with the text nodes under the first child.
            Text tx_money = transform.GetChild(0).Find("tx_user_money").GetComponent<Text>();
            Text tx_name = transform.GetChild(0).Find("tx_user_name").GetComponent<Text>();
            tx_name.text = userName;
            tx_money.text = "$ " + money;

            if (avatar != string.Empty)
            {
                // An empty avatar string keeps the existing image and starts no download.
                StartCoroutine(loadAvatar(avatar));
            }
            isLoadedInfo = true;
        }
    }


    IEnumerator loadAvatar(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        Image imgUserAvatar = transform.GetChild(0).GetChild(0).Find("img_user_avatar").GetComponent<Image>();
        Texture2D texture = www.texture;
        www.Dispose();
        // Wraps the whole downloaded texture, with the pivot at the bottom-left corner.
        avatarSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        imgUserAvatar.sprite = avatarSprite;
    }

    /// <summary>
    /// The sprite and its texture were created at runtime, so both are destroyed here explicitly.
    /// </summary>
    void OnDestroy()
    {
        if (avatarSprite != null)
        {
            Destroy(avatarSprite.texture);
            Destroy(avatarSprite);
        }
    }
}
