/*
 * Button panel of the banker (dealer) at the Shan, Pokdeng and Samgong tables: "get more card",
 * "show 3 card" (open the hands that drew a third card) and "show all". A button pressed before the
 * dealer's turn is lit and kept in ChoseButton, which the game state reads when the turn comes:
 * 0 = show 3 card, 1 = get more card, 2 = show all, -1 = nothing chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShanPanelBtDealer : MonoBehaviour
{
    public const int BT_NONE = -1;
    public const int BT_SHOW_3_CARD = 0;
    public const int BT_GET_MORE_CARD = 1;
    public const int BT_SHOW_ALL = 2;

    public GameObject btGetMoreCard, btShow3Card, btShowAll;
    public Image lightGetMoreCard, lightShow3Card, lightShowAll;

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
            onLightOfGetMoreCard();
        }
        else
        {
            onLightOnGetMoreCard();
        }
    }

    public void onClickShow3Card()
    {
        if (choseButton == BT_SHOW_3_CARD)
        {
            onLightOfShow3Card();
        }
        else
        {
            onLightShow3Card();
        }
    }

    public void onClickShowAll()
    {
        if (choseButton == BT_SHOW_ALL)
        {
            onLightOfShowAll();
        }
        else
        {
            onLightShowAll();
        }
    }

    #endregion

    public void onShowGetMoreCard()
    {
        btGetMoreCard.SetActive(true);
        btShow3Card.SetActive(true);
        btShowAll.SetActive(true);
        viewLight();
    }

    public void onHideGetMoreCard()
    {
        btGetMoreCard.SetActive(false);
        btShow3Card.SetActive(false);
        btShowAll.SetActive(false);
        // A hidden button cannot stay chosen.
        choseButton = BT_NONE;
        viewLight();
    }

    public void onHideShow3Card()
    {
        btShow3Card.SetActive(false);
        if (choseButton == BT_SHOW_3_CARD)
        {
            choseButton = BT_NONE;
        }
        viewLight();
    }

    public void onLightOnGetMoreCard()
    {
        choseButton = BT_GET_MORE_CARD;
        viewLight();
    }

    public void onLightOfGetMoreCard()
    {
        if (choseButton == BT_GET_MORE_CARD)
        {
            choseButton = BT_NONE;
        }
        viewLight();
    }

    public void onLightShow3Card()
    {
        choseButton = BT_SHOW_3_CARD;
        viewLight();
    }

    public void onLightOfShow3Card()
    {
        if (choseButton == BT_SHOW_3_CARD)
        {
            choseButton = BT_NONE;
        }
        viewLight();
    }

    public void onLightShowAll()
    {
        choseButton = BT_SHOW_ALL;
        viewLight();
    }

    public void onLightOfShowAll()
    {
        if (choseButton == BT_SHOW_ALL)
        {
            choseButton = BT_NONE;
        }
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
        lightShow3Card.enabled = choseButton == BT_SHOW_3_CARD;
        lightShowAll.enabled = choseButton == BT_SHOW_ALL;
    }
}
