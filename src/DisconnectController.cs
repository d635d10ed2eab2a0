/*
 * Shows a single waiting overlay while the connection is retrying and removes it when the
 * connection resumes. Two GUIManager events, registered in Start, drive it. waitingInstance is the
 * only state: repeated retry events reuse the existing overlay, and a resume with no overlay does
 * nothing.
 */
using UnityEngine;

public class DisconnectController : MonoBehaviour
{
    public GameObject WaitingPrefab;
    private GameObject waitingInstance;

    private void Start ()
    {
        GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_NOTIFY_CONNECTION_RETRY, OnConnectionRetry);
        GUIManager.Instance.AddGUIEventListener(GUIEvent.GUI_NOTIFY_CONNECTION_RESUME, OnConnectionResume);
    }

    private void OnConnectionResume(string guiEventType, object value)
    {
        if (waitingInstance != null)
        {
            Destroy(waitingInstance);
            waitingInstance = null;
        }
    }

    private void OnConnectionRetry(string guiEventType, object value)
    {
        if (waitingInstance == null)
        {
            GameObject instant = Instantiate(WaitingPrefab);
            // The overlay is placed at the world origin.
            instant.transform.position = Vector3.zero;
            waitingInstance = instant;
        }
    }
}
