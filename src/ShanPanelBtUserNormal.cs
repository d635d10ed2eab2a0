/*
 * Button panel of a normal player (not the banker) at the Shan, Pokdeng and Samgong tables: "get
 * more card" and "cancel" (stay with two cards). A button pressed before the player's turn is lit
 * and kept in ChoseButton, which the game state reads when the turn comes: 1 = get more card,
 * 2 = cancel, -1 = nothing chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShanPanelBtUserNormal : MonoBehaviour
{
    public const int BT_NONE = -1;
    public const int BT_GET_MORE_CARD = 1;
    public const int BT_CANCEL = 2;

    public GameObject btGetMoreCard, btCancel;
    public Image lightGetMoreCard, lightCancel;

    private int choseButton = BT_NONE;

    public int ChoseButton
    {
        get
        {
            return choseButton;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region Button click

    public void onClickGetMoreCard()
    {
        if (choseButton == BT_GET_MORE_CARD)
        {
            onLightOffGetMoreCard();
        }
        else
        {
            onLightOnGetMoreCard();
        }
    }

    public void onClickCancel()
    {
        onLightOnCancel();
    }

    #endregion

    public void onShowGetMoreCard()
    {
        btGetMoreCard.SetActive(true);
        btCancel.SetActive(true);
        viewLight();
    }

    public void onHideGetMoreCard()
    {
        btGetMoreCard.SetActive(false);
        btCancel.SetActive(false);
        // A hidden button cannot stay chosen.
        choseButton = BT_NONE;
        viewLight();
    }

    public void onLightOnGetMoreCard()
    {
        choseButton = BT_GET_MORE_CARD;
        viewLight();
    }

    public void onLightOffGetMoreCard()
    {
        if (choseButton == BT_GET_MORE_CARD)
        {
            choseButton = BT_NONE;
        }
        viewLight();
    }

    public void onLightOnCancel()
    {
        choseButton = BT_CANCEL;
        viewLight();
    }

    public void Reset()
    {
        choseButton = BT_NONE;
        viewLight();
    }

    // Only the chosen button is lit.
    private void viewLight()
    {
        lightGetMoreCard.enabled = choseButton == BT_GET_MORE_CARD;
        lightCancel.enabled = choseButton == BT_CANCEL;
    }
}
