/*
 * Greets the logged-in user in the lobby, and goes back to "LoginScene" when there is no SmartFox
 * connection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X;

public class LobbyHilloController : MonoBehaviour
{
    public Text textUserInfo;

    private SmartFox sfs;

    // Rooms list
    public GameObject roomItemListPrefab;
    public Transform roomListContent;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void Awake()
    {
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            SceneManager.LoadScene("LoginScene");
            // Returning here stops the greeting from reading sfs while it is unset.
            return;
        }

        textUserInfo.text = "Hello UserId: " + sfs.MySelf.Name;
    }
}
