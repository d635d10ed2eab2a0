/*
 * Plays one-shot sound effects when audio is enabled, each on its own short-lived object. Awake
 * stores the component in a static Instance so other code can reach it.
 */
using UnityEngine;

public class AudioAllManager : MonoBehaviour
{
    public bool IsAudioOn
    {
        get
        {
            return isAudioOn;
        }
        set
        {
            isAudioOn = value;
        }
    }

    /// <summary>
    /// When more than one of these exists, the last one to run Awake wins.
    /// </summary>
    public static AudioAllManager Instance;
    public GameObject soundActionPrefab;

    bool isAudioOn = true;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region Audio

    public void playSoundOneShot(AudioClip clipSound)
    {
        if (isAudioOn)
        {
            // The prefab must carry an AudioSource. Each instance is destroyed after 5 seconds, so
            // any clip longer than that is cut off.
            GameObject soundInstance = Instantiate(soundActionPrefab);
            AudioSource audioSoundInstance = soundInstance.GetComponent<AudioSource>();
            audioSoundInstance.PlayOneShot(clipSound);
            Destroy(soundInstance, 5);
        }

    }
    #endregion

}
