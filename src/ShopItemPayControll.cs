/*
 * Fills one shop row from an item entity: the numeric title picks a background sprite and a badge,
 * and the chip and price amounts get thousand separators.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopItemPayControll : MonoBehaviour {

    public Image img_gold_bg;
    public GameObject img_hot;
    public Text tx_hot;
    public GameObject txChipOld;
    public Text txChipNew;
    public Text txMoney;
    public List<Sprite> listSpriteGoldBg;


    void Start () {
	
	}
	
	void Update () {
	    
	}

    public void onSetInfoItem(BomMauItemEntity entityInfo) {
        // The title must parse as a number or long.Parse throws; a title of "4" picks sprite 4 if
        // the list has it and shows the Best Seller badge.
        int indexGood = (int)long.Parse(entityInfo.title);
        if (indexGood >= 0 && indexGood < listSpriteGoldBg.Count)
        {
            img_gold_bg.sprite = listSpriteGoldBg[indexGood];
        }
        if (indexGood >= 3 && indexGood <= 5)
        {
            img_hot.SetActive(true);
            if (indexGood == 3 || indexGood == 4)
            {
                tx_hot.text = "Best Seller";
            }
            else
            {
                tx_hot.text = "Hot";
            }
        }
        else
        {
            img_hot.SetActive(false);
        }

        // The old chip line appears only when oldChip is positive.
        if (entityInfo.oldChip > 0)
        {
            txChipOld.SetActive(true);
            Text textChipOld = txChipOld.GetComponent<Text>();
            textChipOld.text = string.Format("{0:n0}", entityInfo.oldChip) + " Vàng";
        }
        else
        {
            txChipOld.SetActive(false);
        }

        // The n0 format groups digits by the current culture, so 1500000 becomes 1,500,000 under
        // en-US.
        txChipNew.text = string.Format("{0:n0}", entityInfo.chip) + " Vàng";
        txMoney.text = string.Format("{0:n0}", entityInfo.amount) + " VND";
    }


}
