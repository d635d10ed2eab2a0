/*
 * Holds the bubble object and text of one chat message for BuddySceneScript to fill and align.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageItemScript : MonoBehaviour {

    public GameObject gameObjMessage;
    public Text textMessage;

}
