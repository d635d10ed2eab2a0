/*
 * Holds one bet button, its label and its chip amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateTableItemScript : MonoBehaviour
{
    public Button button;
    public Text textChips;

    public int ChipValue { get; set; }
}
