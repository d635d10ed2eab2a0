/*
 * Shows a player avatar on imageAvatar, either downloaded from a URL or picked by index from
 * avatarsSprite. LoadAvatar hands off to OnLoadAvatar, which chooses the source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarScript : MonoBehaviour
{


    public List<Sprite> avatarsSprite;

    public Image imageAvatar;

    public void LoadAvatar(string url, int avatarType)
    {
        OnLoadAvatar(url, avatarType, imageAvatar);
    }

    /// <summary>
    /// Waits for the request to finish, then wraps the whole texture in a sprite pivoted at its
    /// bottom-left corner.
    /// </summary>
    IEnumerator DownloadAvatar(string url, Image image)
    {
        WWW www = new WWW(url);
        yield return www;
        image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
        www.Dispose();
    }

    private void OnLoadAvatar(string url, int avatarType, Image image)
    {
        // Type -1 selects the URL path, and a null or empty URL falls back to the first listed
        // sprite.
        if (avatarType == -1)
        {
            if (!string.IsNullOrEmpty(url))
            {
                StartCoroutine(DownloadAvatar(url, image)); //Load avatar from url.

            }
            else
            {
                image.sprite = avatarsSprite[0]; //Set default avatar.
            }
        }
        else
        {
            int avatarTypeTemp = avatarType;
            // With five sprites, type 7 or -3 shows avatarsSprite[0].
            if (avatarTypeTemp < 0 || avatarTypeTemp > (avatarsSprite.Count - 1))
            {
                avatarTypeTemp = 0;
            }
            image.sprite = avatarsSprite[avatarTypeTemp];
        }
    }

    public void SetAvatarBySprite(Sprite sprt)
    {
        imageAvatar.sprite = sprt;
    }
}
