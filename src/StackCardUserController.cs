/*
 * Plays the same Animator "state" values as StackCardController, keyed by q and r in Update, for a
 * three-card stack. Here only states 1 to 5 exist, and TopUpCard3 changes the sorting order
 * without touching the face flag.
 */
using UnityEngine;

public class StackCardUserController : MonoBehaviour {

    public CardModel cardModel;
    public CardModel cardModel1;
    public CardModel cardModel2;
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }
    // Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetKeyDown("q"))
	    {
	        xoeBai();
	    }

        if (Input.GetKeyDown("r"))
	    {
	        latBai();
	    }
    }

    public void xoeBai()
    {
        animator.SetInteger("state",1);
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

    public void latBai3la()
    {
        // This writes 5. StackCardController gives latBai3la the value 7 and uses 5 for
        // latBaiLaThu3, so the two classes need differently wired animator controllers.
        animator.SetInteger("state", 5);
    }

    public void ToggleFaceAllTrue()
    {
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
        // Only the draw order changes: sortingOrder 4 puts the third card over lower orders in its
        // sorting layer.
        SpriteRenderer spriteRenderer = cardModel2.GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = 4;
    }
}
