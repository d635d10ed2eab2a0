/*
 * At Start, fills this object with one button per sprite in listSpriteFace. A click sends that
 * sprite's index to chatController.onClickEmoji, so the sprite order must match listEmojiPrefab.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ContentEmoji : MonoBehaviour
{
    /* prefab show UI emoji*/
    public GameObject emojiButtonPrefab;

    /* List sprite emoji*/
    public List<Sprite> listSpriteFace;

    public ChatController chatController;

    void Start()
    {
        processClone();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /**
   * process clone emoji custom
   * **/
    private void processClone()
    {
        int index = 0;
        foreach (Sprite spr in listSpriteFace)
        {
            GameObject emojiButton = Instantiate(emojiButtonPrefab, transform);
            Image imgSprite = emojiButton.GetComponent<Image>();
            imgSprite.sprite = spr;

            Button bt = emojiButton.GetComponent<Button>();
            // The per-iteration copy gives each button its own index. onClickEmoji ignores an
            // index past the end of listEmojiPrefab.
            int indexLocal = index;
            bt.onClick.AddListener(() =>
            {
                chatController.onClickEmoji(indexLocal);
            });

            index++;
        }
    }
}
