/*
 * A ToggleGroup that raises OnChange with the newly active toggle whenever one of its child
 * toggles turns on. Start hooks the Toggle on each direct child, so every child must have one or
 * the AddListener call throws.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CustomToggleGroup : ToggleGroup
{
    public delegate void ChangedEventHandler(Toggle newActive);
    public event ChangedEventHandler OnChange;

    protected override void Start()
    {

        foreach (Transform child in gameObject.transform)
        {
            Toggle toggle = child.gameObject.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener((bool isSelected) =>
            {
                // The toggle being switched off also fires, so only the "on" event is passed along
                // and each change raises one event.
                if (!isSelected)
                    return;

                Toggle active = Active();
                DoOnChange(active);
            });
        }
    }

    public Toggle Active()
    {
        // FirstOrDefault returns null when no toggle is on.
        return ActiveToggles().FirstOrDefault();
    }

    protected virtual void DoOnChange(Toggle newactive)
    {
        ChangedEventHandler handler = OnChange;
        if (handler != null)
            handler(newactive);
    }
}
