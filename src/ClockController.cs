/*
 * Shows a countdown and keeps the clock's ring animation and sound in step with it. countDown
 * starts a coroutine that writes the remaining seconds into txTime once per real-time second.
 * Update reads that text back every frame to choose the state. Above 5 the tick loop plays; from 5
 * down to 1 the Animator's "isRing" bool is set and the hurry loop plays; at 0 or below, ringing
 * and sound stop. isPlayTick and isPlayHurry record which loop is active, so each loop is started
 * once rather than every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ClockController : MonoBehaviour
{
    Animator anim;

    public Text txTime;
    public bool isShowCount;
    IEnumerator animationCountDown;

    private bool isPlayTick;
    private bool isPlayHurry;
    public AudioHiloManager audioManager;
    // Use this for initialization
    void Start()
    {
        this.anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

        bool isRing = this.anim.GetBool("isRing");
        // txTime has to hold an integer, because it is parsed every frame.
        int timeCurrent = int.Parse(txTime.text);

        if (timeCurrent <= 5 && timeCurrent > 0)
        {
            if (!isRing)
            {
                anim.SetBool("isRing", true);
            }
            if (!this.isPlayHurry)
            {
                // Sounds start only while isShowCount is true, but the ring animation follows the
                // number regardless.
                if (this.isShowCount)
                {
                    this.playSoundRing();
                }
            }

        }
        else
        {
            if (timeCurrent > 5)
            {
                if (isRing)
                {
                    anim.SetBool("isRing", false);
                }
                if (!this.isPlayTick)
                {
                    if (this.isShowCount)
                    {
                        this.playSoundTick();
                    }

                }
            }
            else
            {
                if (isRing)
                {
                    anim.SetBool("isRing", false);
                }
                if (this.isPlayTick || this.isPlayHurry)
                {
                    this.stopSound();
                }
            }
        }
    }
    public void countDown(int time)
    {
        // A new countdown replaces any that is still running, so two coroutines never write txTime
        // at once.
        if (this.animationCountDown != null)
        {
            StopCoroutine(this.animationCountDown);
        }
        this.animationCountDown = this.processShowCount(time);
        StartCoroutine(this.animationCountDown);
    }
    IEnumerator processShowCount(int time)
    {

        // Counts down to 0 inclusive; countDown(10) writes 10 through 0 over about eleven seconds.
        // With isShowCount false it writes "0", which Update treats as stopped.
        for (int i = time; i >= 0; i--)
        {
            if (this.isShowCount)
            {
                this.txTime.text = i + string.Empty;
            }
            else
            {
                this.txTime.text = "0";
            }


            // Tests the starting time, not i, so this fires only for a countdown that starts at 5
            // or less; longer countdowns reach ringing through Update.
            if (time <= 5)
            {
                bool isRing = this.anim.GetBool("isRing");
                if (!isRing)
                {
                    anim.SetBool("isRing", true);
                    this.playSoundRing();
                }

            }
            // Real-time waits keep the countdown independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(1);
        }
        // The next countdown shows numbers only if isShowCount is set true again before it starts.
        this.isShowCount = false;

    }

    private void playSoundTick()
    {
        this.isPlayHurry = false;
        this.audioManager.playSoundClockTick();
        this.isPlayTick = true;

    }
    private void playSoundRing()
    {
        this.isPlayTick = false;
        this.audioManager.playSoundClockHurry();
        this.isPlayHurry = true;
    }
    private void stopSound()
    {
        this.audioManager.stopSoundClock();
        this.isPlayHurry = false;
        this.isPlayTick = false;
    }
}
