/*
 * Row component holding name, money and avatar panel references for a top VIP list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopVipItemScript : MonoBehaviour {
    public Text textName;
    public Text textMoney;
    public GameObject panelAvatar;

    public void SetTopText(int index) {
    }
}
