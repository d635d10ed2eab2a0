/*
 * Plays the background music and one-shot effects. At Start, isAudioOn is read from the shared
 * "SELRILIA.Music" preference, and the music is stopped when that setting is off. Effects are
 * played on a spawned copy of a prefab, which is destroyed after five seconds.
 */
using UnityEngine;
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public AudioSource audioBackground;
    public AudioClip clickBt;
    public GameObject soundActionPrefab;

    private bool isAudioOn = true;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        if (PlayerPrefs.GetInt("SELRILIA.Music") == ConstantData.SWITCH_ON)
        {
            isAudioOn = true;
        }
        else
        {
            isAudioOn = false;
        }

        if (!isAudioOn)
        {
            audioBackground.loop = false;
            audioBackground.Stop();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onChangeOnOffSoundNew()
    {
        // Flips the cached flag without reading the preference, and restarts the music looping
        // from its start.
        if (!isAudioOn)
        {
            audioBackground.loop = true;
            audioBackground.Play();
            isAudioOn = true;
        }
        else
        {
            audioBackground.loop = false;
            audioBackground.Stop();
            isAudioOn = false;
        }
    }

    public void playSoundOneShot(AudioClip clipSound)
    {
        // When sound is off, no instance is spawned at all.
        if (isAudioOn)
        {
            var soundInstance = Instantiate(soundActionPrefab);
            AudioSource audioSoundInstance = soundInstance.GetComponent<AudioSource>();
            audioSoundInstance.PlayOneShot(clipSound);
            // The copy is destroyed after 5 seconds, which cuts off any clip longer than that.
            Destroy(soundInstance, 5.0f);
        }
    }

    public void onClickSoundAction()
    {
        playSoundOneShot(clickBt);
    }
}
