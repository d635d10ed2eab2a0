/*
 * Switches a draw-card button's look between three states: 0 hides text, light and button image, 1
 * shows them with the light off, and 2 shows them with the light on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShanButtonGetCard : MonoBehaviour {
    private int stateButton ;
    public Text text;
    public Image imgLight;
    public Image imgButton;
    public Button button;
    public Sprite spriteLightOff;
    public Sprite spriteLightOn;
    // Use this for initialization
    void Start () {
        changeState(0);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void changeState(int state)
    {
        stateButton = state;
        // Values outside 0 to 2 are stored but change nothing on screen. The Button component
        // itself is never touched here.
        if(stateButton ==0)
        {
            text.enabled = false;
            imgLight.enabled = false;
            imgButton.enabled = false;
        }else if(stateButton ==1)
        {
            text.enabled = true;
            imgLight.enabled = true;
            imgButton.enabled = true;
            imgLight.sprite = spriteLightOff;

        }
        else if (stateButton == 2)
        {
            text.enabled = true;
            imgLight.enabled = true;
            imgButton.enabled = true;
            imgLight.sprite = spriteLightOn;

        }
    }
}
