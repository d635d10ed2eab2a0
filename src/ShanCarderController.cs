/*
 * Drives a card-dealing Animator through its integer State parameter. 1 plays the dealing
 * animation at speedAnimation, and 0 returns to standing at normal speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ShanCarderController : MonoBehaviour {
    public  Animator animator;
    IEnumerator downStopIenumerator;
    public float speedAnimation = 0.4f;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void startDistributeCard()
    {
        animator.speed = speedAnimation;
        animator.SetInteger("State", 1);
    }
    public void startDistributeCardOneShot()
    {
        // Cancelling the pending coroutine makes rapid one-shot calls extend the dealing
        // animation. Otherwise an earlier call's 0.3 second timer would stop it early.
        if (downStopIenumerator != null)
        {
            StopCoroutine(downStopIenumerator);
        }
        downStopIenumerator = downStopDistributeCard();
        StartCoroutine(downStopIenumerator);
    }
    IEnumerator downStopDistributeCard()
    {
        animator.speed = speedAnimation ;
        animator.SetInteger("State", 1);
        yield return new WaitForSeconds( 0.3f);
        animator.speed = 1;
        animator.SetInteger("State", 0);
    }
    public void stopDistributeCard()
    {
        animator.speed = 1;
        animator.SetInteger("State", 0);
    }
    public void eventChangeStateToStand()
    {
        animator.SetInteger("State", 0);
    }
}
