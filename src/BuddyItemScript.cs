using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class BuddyItemScript.
/// </summary>
public class BuddyItemScript : MonoBehaviour {
    
    /// <summary>
    /// The avatar
    /// </summary>
    public GameObject avatar;			// Used for show avatar of player
    
    /// <summary>
    /// The text name
    /// </summary>
    public Text textName;				// Show name of player
    
    /// <summary>
    /// The button chat
    /// </summary>
    public GameObject buttonChat ;		// Button open dialog to chat with player
    
    /// <summary>
    /// The button delete
    /// </summary>
    public GameObject buttonDelete;		// Button delete this player
    
    /// <summary>
    /// The button add friend
    /// </summary>
    public GameObject buttonAddFriend ;	// Button add friend
    
    /// <summary>
    /// The text status
    /// </summary>
    public Text textStatus;				// Status online / offline

    /// <summary>
    /// The image red dot
    /// </summary>
    public GameObject imageRedDot;// red dot for notify there is new message

}
