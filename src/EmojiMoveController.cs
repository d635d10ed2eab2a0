/*
 * Moves an emoji object to a target at a fixed speed, then plays its animation and sound and
 * removes it after timeLive seconds. The Animator is frozen in Start, so the animation begins only
 * on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class EmojiMoveController : MonoBehaviour
{
    public Animator controllAnima;
    public AudioClip soundEmoji;
    private bool isMove;


    public float timeLive = 5.0f;
    public bool IsMove
    {
        get
        {
            return isMove;
        }

        set
        {
            isMove = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        controllAnima.speed = 0;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onMoveEmoji(Vector3 posDes)
    {
        StartCoroutine(onMoveProcess(posDes));
    }
    IEnumerator onMoveProcess(Vector3 posDes)
    {
        this.isMove = true;
        float speedMove = 35.0f;
        // Setting IsMove false from outside ends the loop on the next frame, without the arrival
        // animation, sound or destroy.
        while (this.isMove)
        {
            // A speed of 35 units per second, scaled by deltaTime, keeps the motion independent of
            // frame rate.
            Vector3 posNext = Vector3.MoveTowards(this.transform.position, posDes, speedMove * Time.deltaTime);
            this.transform.position = posNext;

            if (posDes == this.transform.position)
            {

                this.isMove = false;

                controllAnima.speed = 1;
                // The destroy is delayed so the animation plays for timeLive seconds first.
                Destroy(this.gameObject, this.timeLive);
                AudioAllManager.Instance.playSoundOneShot(this.soundEmoji);
                break;
            }
            yield return new WaitForEndOfFrame();
        }

    }
}
