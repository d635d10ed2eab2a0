/*
 * Drives a card stack of the Shan, Pokdeng and Samgong tables through the Animator integer
 * parameter "state": each public method writes one fixed value and the animator controller plays
 * the matching clip. 1 = fan the cards (xoe bai), 2 = flip them face up (lat bai), 3 = fan and flip
 * the two dealt cards, 4 = fan and flip with the third card, 5 = fan three cards.
 */
using UnityEngine;

public class ShanStackCardController : MonoBehaviour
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

    public void startXoeBai()
    {
        animator.SetInteger("state", 1);
    }

    public void startLatBai()
    {
        animator.SetInteger("state", 2);
    }

    public void startXoeAndLat()
    {
        animator.SetInteger("state", 3);
    }

    public void startXoeAndLatLa3()
    {
        animator.SetInteger("state", 4);
    }

    public void startXoeBai3La()
    {
        animator.SetInteger("state", 5);
    }
}
