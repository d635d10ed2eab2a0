/*
 * Drives the newer card stack of the Shan and Pokdeng tables through the Animator integer
 * parameter "state": each public method writes one fixed value and the animator controller plays
 * the matching clip. 1 = fan and flip the two dealt cards, 2 = show the whole hand at the end,
 * 3 = fan and flip with one more card (own hand), 4 = fan three cards with one more card (another
 * player's hand, face down).
 */
using UnityEngine;

public class ShanStackCardNewController : MonoBehaviour
{
    private Animator animator;

    private void Awake()
    {
        // Awake runs during Instantiate, so callers that create the prefab and start a move on the
        // next line already find the Animator cached.
        animator = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onShow2Card()
    {
        animator.SetInteger("state", 1);
    }

    public void onShowCard()
    {
        animator.SetInteger("state", 2);
    }

    public void onXoeAndLatOneMoreCard()
    {
        animator.SetInteger("state", 3);
    }

    public void onXoeBai3OneMoreCard()
    {
        animator.SetInteger("state", 4);
    }
}
