/*
 * Slides a notice panel from hidePosition to the world position of transformPos, holds it there
 * for showTime seconds, slides it back and then destroys it. The Notice setter writes straight
 * into the message Text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PanelNotice : MonoBehaviour {
    public GameObject panel;
    public Vector3 hidePosition;
    public Transform transformPos;
    public Text message;
    public float speed = 0.5f;
    public int showTime = 3;

    private string notice;
    public string Notice { get { return notice; } set { notice = value; message.text = notice; } }
    public List<Text> listChangeFont;

    // Use this for initialization
    void Start () {
        panel.transform.SetAsLastSibling();
		// This needs a FontSwitchComponent on the same GameObject, and it applies that component's
		// language rule to listChangeFont.
		this.GetComponent<FontSwitchComponent> ().SetFont (listChangeFont);
	}
	
	
    public void showHidePanel()
    {
        // Both ends of the slide are forced to z = 0, so only x and y move.
        hidePosition.z = 0;
        Vector3 toPosition = new Vector3();
        toPosition.x = transformPos.position.x;
        toPosition.y = transformPos.position.y;
        toPosition.z = 0;
        StartCoroutine(moveMenu(hidePosition, toPosition));
    }

    /// <summary>
    /// Steps always start from the fixed endpoint, with maxDistance equal to elapsed time times the
    /// full distance, so motion is linear and finishes after about one second. For a 400-unit gap
    /// at time 0.25, the panel sits 100 units along. The speed field is recomputed each step, so
    /// its initial value does not change the timing.
    /// </summary>
    private IEnumerator moveMenu(Vector3 from, Vector3 to)
    {
        float time = 0f;
        while(time <= 1)
        {
            time += Time.deltaTime;
            speed = time * Vector3.Distance(from, to);
            Vector3 nextPosition = Vector3.MoveTowards(from, to, speed);
            panel.transform.position = nextPosition;
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(showTime);
        time = 0f;
        while (time <= 1)
        {
            time += Time.deltaTime;
            speed = time * Vector3.Distance(from, to);
            Vector3 nextPosition = Vector3.MoveTowards(to, from, speed);
            panel.transform.position = nextPosition;
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForFixedUpdate();
        // The panel is destroyed here, so each notice plays only once.
        Destroy(panel);
    }
}
