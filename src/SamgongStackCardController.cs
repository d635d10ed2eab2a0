/*
 * Drives a stack of card child objects and an Animator whose integer "state" parameter selects the
 * reveal animation. onShowOneMoreCard makes the face-up children visible, counts them, and picks
 * the animation state for three, four or five cards. onStackOneMoreCard makes the first totalCard
 * children visible. eventShowCard flips every child card.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
public class SamgongStackCardController : MonoBehaviour
{
    public Animator animator;
    /// <summary>
    /// These values are written to the Animator's "state" parameter, so they have to match the
    /// conditions on the Animator controller's transitions.
    /// </summary>
    private int STATE_SHOW_CARD = 1;
    private int STATE_SHOW_CARD_3 = 2;
    private int STATE_SHOW_CARD_4 = 3;
    private int STATE_SHOW_CARD_5 = 4;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onShowCard()
    {
        animator.SetInteger("state", STATE_SHOW_CARD);
    }

    public void onStackOneMoreCard(int totalCard)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject childCard = transform.GetChild(i).gameObject;
            CardModel cardModel = childCard.GetComponent<CardModel>();
            // Children at index totalCard and beyond are left as they are. They are not hidden.
            if (i < totalCard)
            {
                cardModel.hideShowSpriteRenderer(true);
            }
        }
    }

    public void onShowOneMoreCard()
    {
        int count = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject childCard = transform.GetChild(i).gameObject;
            CardModel cardModel = childCard.GetComponent<CardModel>();
            if (cardModel.isFaceUp)
            {
                cardModel.hideShowSpriteRenderer(true);
                count++;
            }
        }
        // A count of 0 to 2, or more than 5, leaves the Animator state unchanged.
        if (count == 3)
        {
            animator.SetInteger("state", STATE_SHOW_CARD_3);
        }
        else if (count == 4)
        {
            animator.SetInteger("state", STATE_SHOW_CARD_4);
        }
        else if (count == 5)
        {
            animator.SetInteger("state", STATE_SHOW_CARD_5);
        }
    }

    public void eventShowCard()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject childCard = transform.GetChild(i).gameObject;
            CardModel cardModel = childCard.GetComponent<CardModel>();
            cardModel.ToggleFace();
        }
    }
}
