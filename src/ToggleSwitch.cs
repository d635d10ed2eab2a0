/*
 * A two-way selector built on a CustomToggleGroup. Start subscribes to the group's OnChange; each
 * change recolours the toggles and reports LEFT or RIGHT.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ToggleSwitch : MonoBehaviour
{
    public enum Switch
    {
        LEFT,
        RIGHT
    }

    public GameObject toggleSwitch;
    CustomToggleGroup customTglGroup;

    private Action<Switch> switchCallback;

    // Use this for initialization
    void Start()
    {
        customTglGroup = toggleSwitch.GetComponent<CustomToggleGroup>();
        customTglGroup.OnChange += OnToggleSwitchChanged;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnToggleSwitchChanged(Toggle newActive)
    {
        SetActiveToggle(newActive);
    }

    private void SetActiveToggle(Toggle newActive)
    {
        foreach (Transform child in toggleSwitch.transform)
        {
            // Toggles are matched by name. The Image on each child's first child is coloured white
            // for the active toggle and black for the rest.
            if (newActive.name.Equals(child.GetComponent<Toggle>().name))
            {
                child.GetChild(0).GetComponent<Image>().color = Color.white;
            }
            else
            {
                child.GetChild(0).GetComponent<Image>().color = Color.black;
            }
        }

        if (switchCallback != null)
        {
            // Only toggles named exactly "ToggleLeft" or "ToggleRight" trigger the callback; any
            // other name is recoloured but not reported.
            if (newActive.name.Equals("ToggleLeft"))
            {
                switchCallback(Switch.LEFT);
            }
            else if (newActive.name.Equals("ToggleRight"))
            {
                switchCallback(Switch.RIGHT);
            }
        }
    }

    public void SetSwitchCallback(Action<Switch> callback)
    {
        switchCallback = callback;
    }
}
