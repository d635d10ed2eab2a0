/*
 * Holds the avatar, name and accept/deny buttons of one friend-request row, which BuddySceneScript
 * wires up.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequestItemScript : MonoBehaviour {

    public GameObject avatar;
    public Text textName;
    public GameObject buttonAccept;
    public GameObject buttonDeny;
    
}
