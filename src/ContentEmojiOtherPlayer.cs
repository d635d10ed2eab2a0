/*
 * Builds the thrown-emoji buttons the same way as the plain emoji panel. It reaches ChatController
 * through its static Instance and calls onClickEmojiMove, where the index selects from
 * listEmojiMoveOrefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentEmojiOtherPlayer : MonoBehaviour {

    /* prefab show UI emoji*/
    public GameObject emojiButtonPrefab;

    /* List sprite emoji*/
    public List<Sprite> listSpriteFace;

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
            int indexLocal = index;
            bt.onClick.AddListener(() =>
            {
                // Needs ChatController.Instance to be set by that controller's Awake before any
                // click. The local copy keeps each button's own index.
                ChatController.Instance.onClickEmojiMove(indexLocal);
            });

            index++;
        }
    }
}
