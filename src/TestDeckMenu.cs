/*
 * Exposes a panelPos Transform for assignment in the Unity inspector.
 */
using UnityEngine;

public class TestDeckMenu : MonoBehaviour
{

    public Transform panelPos;

    // Use this for initialization
    void Start()
    {
    }
    public void clickQuit()
    {

    }
}
