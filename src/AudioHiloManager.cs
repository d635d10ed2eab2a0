/*
 * Plays the game's sounds on three AudioSources. source_ground carries the looping background
 * track, source_action carries one-shot and looping effects, and source_clock loops the countdown
 * tick or hurry clip. A single flag, isAudioOn, gates every start method. Start reads it from the
 * "SELRILIA.Music" player preference, and either onChangeOnOffSound overload can change it. After
 * each change it is copied to AudioAllManager.Instance.IsAudioOn, so that shared manager sees the
 * same state. The stop methods run whatever the flag says.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioHiloManager : MonoBehaviour
{
    public AudioSource source_ground, source_action, source_clock;
    public AudioClip soundBumps;
    public AudioClip soundStartGame, soundShowEnd;
    public AudioClip soundYouWin, soundYouLose;
    public AudioClip soundBetChip, soundChipWin;
    public AudioClip clipTick;
    private bool isPlayTick;
    public AudioClip clipHurry;
    private bool isPlayHurry;
    private bool isAudioOn=true;

    // Use this for initialization
    void Start()
    {
        // Any stored value other than ConstantData.SWITCH_ON turns sound off for this scene.
        if(PlayerPrefs.GetInt("SELRILIA.Music") == ConstantData.SWITCH_ON){
            this.isAudioOn=true;
        }
        else{
            this.isAudioOn=false;
        }
        // Only the off case acts here; when sound is on, source_ground keeps whatever playback the
        // scene already gave it.
        if(!this.isAudioOn){
            this.source_ground.loop=false;
            this.source_ground.Stop();
        }
        AudioAllManager.Instance.IsAudioOn=this.isAudioOn;
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Flips the flag. Turning on restarts only the background loop; effects and the clock sound
    /// again only when their start methods are called. Turning off silences all three sources.
    /// </summary>
    public void onChangeOnOffSound()
    {
        if (this.isAudioOn == false)
        {
            this.source_ground.loop = true;
            this.source_ground.Play();
            this.isAudioOn = true;
        }
        else
        {
            this.source_ground.loop = false;
            this.source_ground.Stop();

            this.source_action.Stop();
            this.source_clock.Stop();
            this.isAudioOn = false;
        }
        AudioAllManager.Instance.IsAudioOn=this.isAudioOn;
    }

    /// <summary>
    /// Sets an explicit state instead of flipping, so calling it with the current value still
    /// restarts or stops the sources.
    /// </summary>
    public void onChangeOnOffSound(bool isOn)
    {
        this.isAudioOn = isOn;
        if (this.isAudioOn == true)
        {
            this.source_ground.loop = true;
            this.source_ground.Play();
        }
        else
        {
            this.source_ground.loop = false;
            this.source_ground.Stop();

            this.source_action.Stop();
            this.source_clock.Stop();
        }
        AudioAllManager.Instance.IsAudioOn=this.isAudioOn;
    }
    /// <summary>
    /// start sound bumper
    /// </summary>
    public void startSoundBump()
    {
        if (this.isAudioOn == true)
        {
            // The bump clip replaces whatever clip source_action held and loops until
            // stopSoundBump is called.
            this.source_action.clip = this.soundBumps;
            this.source_action.loop = true;
            this.source_action.Play();
        }
    }
    /// <summary>
    /// stop sound bump
    /// </summary>
    public void stopSoundBump()
    {

        // Runs even while sound is off.
        this.source_action.loop = false;
        this.source_action.Stop();
    }
    public void startSoundStartGame()
    {
        if (this.isAudioOn)
        {
            this.source_action.clip = this.soundStartGame;
            // The clip is stored on source_action and passed to PlayOneShot, so it overlaps any
            // sound already playing there instead of cutting it off.
            this.source_action.PlayOneShot(this.source_action.clip);
        }
    }
    public void startSoundShowEnd()
    {
        if (this.isAudioOn)
        {
            this.source_action.clip = this.soundShowEnd;
            this.source_action.PlayOneShot(this.source_action.clip);
        }
    }
    public void startSoundYouWin()
    {
        if (this.isAudioOn)
        {
            this.source_action.clip = this.soundYouWin;
            this.source_action.PlayOneShot(this.source_action.clip);

            //su dung cho animation
            StartCoroutine(waitTimeStartSound(1.5f, this.soundChipWin));

        }
    }
    public void startSoundBetChip()
    {
        if (this.isAudioOn)
        {
            this.source_action.clip = this.soundBetChip;
            this.source_action.PlayOneShot(this.source_action.clip);

        }
    }
    public void startSoundYouLose()
    {
        if (this.isAudioOn)
        {
            this.source_action.clip = this.soundYouLose;
            this.source_action.PlayOneShot(this.source_action.clip);
        }

    }
    public void playSoundClockTick()
    {

        if (isAudioOn)
        {
            // Assigning and looping a new clip on source_clock replaces the hurry clip if it was
            // playing; ClockController switches between these two methods.
            source_clock.clip = this.clipTick;
            source_clock.loop = true;
            this.source_clock.Play();
        }
    }
    public void playSoundClockHurry()
    {
        if (isAudioOn)
        {
            source_clock.clip = this.clipHurry;
            source_clock.loop = true;
            this.source_clock.Play();
        }
    }
    public void stopSoundClock()
    {
        this.source_clock.Stop();
    }
    /// <summary>
    /// so sau 1 khoang time su dung tron ham
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator waitTimeStartSound(float time, AudioClip sound)
    {
        yield return new WaitForSeconds(time);

        // The flag is checked again after the wait, so switching sound off during the delay drops
        // the delayed clip. WaitForSeconds counts scaled time.
        if (this.isAudioOn)
        {
            this.source_action.clip = sound;
            this.source_action.PlayOneShot(this.source_action.clip);
        }
    }
}
