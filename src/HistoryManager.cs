/*
 * Shows the latest three dice values in the first three child Images, picking each sprite from its
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HistoryManager : MonoBehaviour
{
    public List<Sprite> listSpriteDice;
    private List<int> listValueDiceCurrent;
    public List<int> ListValueDiceCurrent
    {
        get
        {
            return listValueDiceCurrent;
        }

        set
        {
            listValueDiceCurrent = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Starts empty, so nothing shows until three values are set through the property.
        this.listValueDiceCurrent = new List<int>();
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void togleShowHis()
    {
        // Any other count leaves the images as they were.
        if (this.listValueDiceCurrent.Count == 3)
        {
            int index = 0;
            foreach (int diceValue in this.listValueDiceCurrent)
            {
                Image diceImage = transform.GetChild(index).GetComponent<Image>();
                // Values are 1-based: a 1 uses listSpriteDice[0] and a 6 uses listSpriteDice[5].
                diceImage.sprite = this.listSpriteDice[diceValue-1];
                diceImage.enabled=true;
                index++;
            }
        }

    }
}
