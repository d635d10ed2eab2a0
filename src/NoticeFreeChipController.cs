/*
 * Singleton badge that shows a free-chip count and turns a red notice on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeFreeChipController : MonoBehaviour
{
	public static NoticeFreeChipController Instance;
    public GameObject redNotice;
    public Text txTotalFreeChip;
    // Use this for initialization


    void Awake(){
        Instance = this;
    }
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}

    public void onSetTotalFreeChip(int totalFree){
        // Appending an empty string turns the int into text, so 5 shows as "5".
        txTotalFreeChip.text = totalFree+string.Empty;
    }

    public void onActiveNotice(bool isActive){
        redNotice.SetActive(isActive);
    }

}
