/*
 * Switches the dealer Animator's integer "State": RunDealer sets 1 and StopDealer sets 0, using
 * the Animator cached in Start.
 */
using UnityEngine;

public class Dealer9KController : MonoBehaviour
{
    Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void RunDealer()
    {
        animator.SetInteger("State", 1);
    }

    public void StopDealer()
    {
        animator.SetInteger("State", 0);
    }
}
