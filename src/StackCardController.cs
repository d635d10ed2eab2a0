/*
 * Drives a three-card stack through the Animator integer parameter "state": each public method
 * writes one fixed value from 1 to 7, and the animator controller picks the matching clip. Update
 * maps the keys q, r, t, y and u straight to states 1 to 5. The three CardModel references are
 * assigned in the Inspector and let the face, sorting and gray helpers act on the single cards.
 */
using UnityEngine;


public class StackCardController : MonoBehaviour
{
    public CardModel cardModel;
    public CardModel cardModel1;
    public CardModel cardModel2;
    private Animator animator;

    private void Awake()
    {
        // Awake runs during Instantiate, so callers that create the prefab and call xoeBai2la on
        // the next line already find the Animator cached.
        animator = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start()
    {

    }
	
	// Update is called once per frame
	void Update ()
	{
	    if (Input.GetKeyDown("q"))
	    {
	        xoeBai();
	    }

        if (Input.GetKeyDown("r"))
        {
            latBai();
        }

        if (Input.GetKeyDown("t"))
	    {
	        xoeBai2la();
	    }

        if (Input.GetKeyDown("y"))
        {
            latBai2la();
        }

        if (Input.GetKeyDown("u"))
	    {
	        latBaiLaThu3();
	    }
    }


    public void xoeBai()
    {
        animator.SetInteger("state", 1);
    }

    public void latBai()
    {
        animator.SetInteger("state", 2);
    }

    public void xoeBai2la()
    {
        animator.SetInteger("state", 3);

    }

    public void latBai2la()
    {
        animator.SetInteger("state", 4);
    }

    public void latBaiLaThu3()
    {
        animator.SetInteger("state", 5);
    }

    public void xoeBai3la()
    {
        animator.SetInteger("state", 6);
    }

    public void latBai3la()
    {
        animator.SetInteger("state", 7);
    }

    public void ToggleFaceAllTrue()
    {
        // Each card has isFaceUp set to true before ToggleFace is called on it, so all three go
        // through the same call from the same flag value.
        cardModel.isFaceUp = true;
        cardModel.ToggleFace();
        cardModel1.isFaceUp = true;
        cardModel1.ToggleFace();
        cardModel2.isFaceUp = true;
        cardModel2.ToggleFace();
    }

    public void ToggleFaceAllFalse()
    {

    }

    public void TopUpCard3()
    {
        // Only the third card is handled. Its sortingOrder is raised to 4 so it draws above
        // sprites with a lower order in the same sorting layer.
        cardModel2.isFaceUp = false;
        cardModel2.ToggleFace();
        SpriteRenderer spriteRenderer = cardModel2.GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = 4;
    }

    public void Transperent2x()
    {
        // Color.gray tints each sprite toward gray. Nothing in this class sets the color back.
        cardModel.GetComponent<SpriteRenderer>().color = Color.gray;
        cardModel1.GetComponent<SpriteRenderer>().color = Color.gray;
        cardModel2.GetComponent<SpriteRenderer>().color = Color.gray;
    }
}
