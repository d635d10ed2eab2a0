/*
 * Plays table sound effects on an action AudioSource and a looping background source, gated by a
 * music on/off flag. Start reads the flag from PlayerPrefs and copies it to AudioAllManager, and
 * onChangeOnOffSoundNew toggles it. Looped effects take over the action source's clip until
 * stopSoundAction. The one-shot methods layer clips without changing that clip.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;

public class ShanAudioManager : MonoBehaviour
{
    public static ShanAudioManager Instance;
    public AudioSource source_ground;
    public AudioSource source_action;
    public AudioClip moveChip;
    public AudioClip distributeCard;
    public AudioClip flipCard;
    public AudioClip clickButton;
    private bool isAudioOn = true;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
         // Any stored value other than ConstantData.SWITCH_ON counts as off, and so does a missing
         // key, which GetInt reads as 0.
         if (PlayerPrefs.GetInt("SELRILIA.Music") == ConstantData.SWITCH_ON)
        {
            isAudioOn = true;
        }
        else
        {
            isAudioOn = false;
            
        }
        if(!isAudioOn)
        {
            source_ground.loop = false;
            source_ground.Stop();
            
        }
        AudioAllManager.Instance.IsAudioOn = isAudioOn;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void onChangeOnOffSoundNew()
    {
        // Turning sound on restarts the background loop. Turning it off stops both sources and
        // pushes the new flag to AudioAllManager.
        if (!isAudioOn)
        {

            source_ground.loop = true;
            source_ground.Play();
            isAudioOn = true;

        }
        else
        {
            source_ground.loop = false;
            source_ground.Stop();
            source_action.Stop();
            isAudioOn = false;
        }
        
        AudioAllManager.Instance.IsAudioOn = isAudioOn;

    }

    public void startSoundMoveChip()
    {
        if (isAudioOn)
        {
            // Replaces the action clip and loops it until stopSoundAction. Does nothing while
            // audio is off.
            source_action.clip = moveChip;
            source_action.loop = true;
            source_action.Play();
        }
    }
    public void startSoundMoveChipOne()
    {
        if (isAudioOn)
        {
            source_action.PlayOneShot(moveChip);
        }
    }
    public void startSoundActionDisCards()
    {
        if (isAudioOn)
        {
            source_action.clip = distributeCard;
            source_action.loop = true;
            source_action.Play();
        }
    }

    public void startSoundActionDisCardsOneShot()
    {
        if (isAudioOn)
        {
            source_action.PlayOneShot(distributeCard);
            
        }
    }
    public void startSoundActionFlipCardOneShot()
    {
        if (isAudioOn)
        {
            source_action.PlayOneShot(flipCard);
        }
    }
    public void startSoundActionClickBTOneShot()
    {
        if (isAudioOn)
        {
            source_action.PlayOneShot(clickButton);
        }
    }
    public void stopSoundAction()
    {
        // Clearing loop before Stop means a later Play of another clip through this source starts
        // unlooped unless its caller sets loop again.
        source_action.loop = false;
        source_action.Stop();
    }
}
