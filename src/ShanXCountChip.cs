/*
 * Label beside a winner's seat at the Shan, Pokdeng and Samgong tables that shows how many times the
 * bet is paid back: setXCountChipView(3) writes "x3" into its Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShanXCountChip : MonoBehaviour
{
    public Text textXCount;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setXCountChipView(int xCount)
    {
        textXCount.text = "x" + xCount;
    }
}
