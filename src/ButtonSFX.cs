/*
 * Plays the click clip on this button's AudioSource when the lobby's sound setting is on.
 */
using UnityEngine;

public class ButtonSFX : MonoBehaviour
{
    public AudioSource audioSourceClick;
    public AudioClip audioClick;

    public void PlaySoundClicked() {
        if (LobbyManager.Instance.HasSound) {
            audioSourceClick.PlayOneShot(audioClick);
        }
    }
}
