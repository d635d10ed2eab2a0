/*
 * Sets the text of a message box and dismisses it by destroying its whole GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageFunctions : MonoBehaviour {
    [SerializeField]
    private Text text;

    public void ShowMessage(string message)
    {
        text.text = message;
    }

    public void HideMessage()
    {
        Destroy(gameObject);
    }
}
