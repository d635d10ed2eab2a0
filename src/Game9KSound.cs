/*
 * Plays looping background music and short action sounds through two AudioSources, all gated by
 * one on/off flag. onChangeOnOffSound reads the saved music setting and passes it to
 * switchBgSound, which also pushes the flag to AudioAllManager. Every action sound shares one
 * AudioSource, so starting any clip replaces whichever action sound was playing.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class Game9KSound : MonoBehaviour
{
    public AudioSource AudioSourceBg;
    public AudioSource AudioSourceAction;

    public AudioClip Fold;
    public AudioClip DistributedCards;
    public AudioClip Click;
    public AudioClip Flip;
    public AudioClip MoveChip;

    /// <summary>
    /// Starts as on and changes only in switchBgSound; PlaySingle and PlayLoop check it before
    /// playing anything.
    /// </summary>
    private bool isAudioOn = true;

    public void onChangeOnOffSound()
    {
        // PlayerPrefs.GetInt returns 0 when the key has never been saved.
        if (PlayerPrefs.GetInt("SELRILIA.Music") == ConstantData.SWITCH_ON)
        {
            switchBgSound(true);
        }
        else
        {
            switchBgSound(false);
        }
    }

    public void switchBgSound(bool isOn)
    {
        isAudioOn = isOn;
        if (isAudioOn)
        {
            AudioSourceBg.loop = true;
            // Play(0) restarts the music from the beginning with no delay.
            AudioSourceBg.Play(0);
        }
        else
        {
            AudioSourceBg.loop = false;
            AudioSourceBg.Stop();
            // Turning sound off also cuts a running action sound, including a looping one.
            AudioSourceAction.Stop();
        }

        // switch music in lobby
        AudioAllManager.Instance.IsAudioOn = isAudioOn;
    }

    public void stopSoundAction()
    {
        AudioSourceAction.loop = false;
        AudioSourceAction.Stop();
    }

    public void PlaySingle(AudioClip audioClip)
    {
        // While sound is off, the request is dropped rather than queued.
        if (isAudioOn)
        {
            AudioSourceAction.clip = audioClip;
            AudioSourceAction.loop = false;
            AudioSourceAction.Play();
        }
    }

    public void PlayLoop(AudioClip audioClip)
    {
        if (isAudioOn)
        {
            AudioSourceAction.clip = audioClip;
            AudioSourceAction.loop = true;
            AudioSourceAction.Play(0);
        }
    }

    public void startSoundFold()
    {
        this.PlaySingle(Fold);
    }
    public void startSoundActionDisCards()
    {
        // This keeps looping until stopSoundAction or another action sound replaces it.
        PlayLoop(DistributedCards);
    }
    public void startSoundClick()
    {
        PlaySingle(Click);
    }
    public void startSoundFlip()
    {
        PlaySingle(Flip);
    }
    public void startSoundMoveChip()
    {
        PlayLoop(MoveChip);
    }
    public void startSoundMoveChipOne()
    {
        PlaySingle(MoveChip);
    }

}
