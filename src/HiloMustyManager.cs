/*
 * Picks which chip values a player can bet with, based on their balance. getIndexMustyMax maps a
 * tenth of the balance to a tier in HiloUtils.listMoneyMusty, clamped to at least 3. The four
 * tiers ending at that one are drawn onto buttons 0 to 3. Each button's BtMustyChipController
 * stores its tier and value, and onClickChangeMusty reads them back when the selection moves.
 * indexBTSelect and moneySelectCurrent carry the selected button and bet value between calls, and
 * button index 4 is treated as all-in with the whole balance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HiloMustyManager : MonoBehaviour
{
    public List<GameObject> listButtonMustyChip;
    public List<Sprite> listSpriteMustyNormal;
    public Sprite spriteAllInNormal;
    public List<Sprite> listSpriteMustySelect;
    public Sprite spriteAllInSelect;
    /// <summary>
    /// Position of the selected button within listButtonMustyChip, not a tier index.
    /// </summary>
    public int indexBTSelect = 0;

    public long moneyUser = 0;
    public long moneySelectCurrent = 100;
    private Vector3 vectorScaleSelect = new Vector3(1.45f, 1.45f, 0);


    void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Redraws the chips for a new balance and always selects the lowest of the four. For example,
    /// money 250000 gives tier 4, so the buttons show tiers 1 to 4 (500 to 10000) and 500 is
    /// selected.
    /// </summary>
    public void processMustyByChip(long money)
    {
        moneyUser = money;
        int indexMusty = getIndexMustyMax(money);
        if (indexMusty >= 3 && indexMusty < HiloUtils.listMoneyMusty.Count)
        {
            int indexStart = indexMusty - 3;
            int indexBTDraw = 0;
            for (int i = indexMusty - 3; i <= indexMusty; i++)
            {
                if (i == indexStart)
                {
                    viewMusty(indexBTDraw, true, i);
                    moneySelectCurrent = HiloUtils.listMoneyMusty[i];
                    //hardcode 4=allin
                    indexBTSelect = indexBTDraw;
                }
                else
                {
                    viewMusty(indexBTDraw, false, i);
                }

                indexBTDraw++;
            }

            viewMusty(4, false, -1);
        }
    }

    /// <summary>
    /// Same redraw as processMustyByChip, but keeps the selection on the same button position. The
    /// selected value then moves with the tier: if button 2 was selected and the tier rises from 4
    /// to 5, the new value is 5000 instead of 1000. With the all-in button selected, the value is the
    /// new balance.
    /// </summary>
    public void processReviewMusty(long money)
    {
        int indexBTTemp = indexBTSelect;
        moneyUser = money;
        int indexMusty = getIndexMustyMax(money);
        if (indexMusty >= 3 && indexMusty < HiloUtils.listMoneyMusty.Count)
        {
            int indexBTDraw = 0;
            for (int i = indexMusty - 3; i <= indexMusty; i++)
            {
                if (indexBTDraw == indexBTTemp)
                {
                    viewMusty(indexBTDraw, true, i);
                    moneySelectCurrent = HiloUtils.listMoneyMusty[i];
                    //hardcode 4=allin
                    indexBTSelect = indexBTDraw;
                }
                else
                {
                    viewMusty(indexBTDraw, false, i);
                }

                indexBTDraw++;
            }

            if (indexBTTemp == 4)
            {
                moneySelectCurrent = money;
            }
        }
    }

    /// <summary>
    /// Sets one button's sprite, scale and stored value. indexMusty -1 means all-in, which uses the
    /// all-in sprite and the full moneyUser as its value.
    /// </summary>
    private void viewMusty(int indexBT, bool isSelect, int indexMusty)
    {
        // Button 4 is always all-in, whatever tier was passed in.
        if (indexBT == 4)
        {
            indexMusty = -1;
        }

        if (indexBT >= 0 && indexBT < listButtonMustyChip.Count)
        {
            GameObject go = listButtonMustyChip[indexBT];
            // The check runs against the sprite list's length, so a tier with no matching sprite
            // leaves the button untouched, including its stored value.
            if (indexMusty >= -1 && indexMusty < listSpriteMustySelect.Count)
            {
                if (isSelect)
                {
                    Sprite sprite = spriteAllInSelect;
                    if (indexMusty >= 0)
                    {
                        sprite = listSpriteMustySelect[indexMusty];
                    }

                    go.GetComponent<Button>().GetComponent<Image>().sprite = sprite;
                    go.transform.localScale = vectorScaleSelect;
                }
                else
                {
                    Sprite sprite = spriteAllInNormal;
                    if (indexMusty >= 0)
                    {
                        sprite = listSpriteMustyNormal[indexMusty];
                    }

                    go.GetComponent<Button>().GetComponent<Image>().sprite = sprite;
                    go.transform.localScale = new Vector3(1, 1, 1);
                }

                // Stored on the button so that onClickChangeMusty and getIndexChip can read the
                // tier and value back later without recomputing them.
                long moneyMusty = moneyUser;
                if (indexMusty >= 0)
                {
                    moneyMusty = HiloUtils.listMoneyMusty[indexMusty];
                }

                BtMustyChipController btController = go.GetComponent<BtMustyChipController>();
                btController.moneyMusty = moneyMusty;
                btController.indexMusty = indexMusty;
            }
        }
    }

    /// <summary>
    /// Dividing by 10 keeps the top chip at no more than about a tenth of the balance. The list
    /// must be sorted ascending. Balances of 100000000 or more return the last index. Anything
    /// under 1000 falls into no range, leaves result at 0, and is clamped to 3, so tiers 0 to 3 are
    /// shown.
    /// </summary>
    private int getIndexMustyMax(long money)
    {
        long tempMoney = money / 10;
        int result = 0;
        if (tempMoney >= HiloUtils.listMoneyMusty[HiloUtils.listMoneyMusty.Count - 1])
        {
            result = HiloUtils.listMoneyMusty.Count - 1;
            return result;
        }

        for (int i = 0; i < HiloUtils.listMoneyMusty.Count - 1; i++)
        {
            //[i,i+1)
            if (tempMoney >= HiloUtils.listMoneyMusty[i] && tempMoney < HiloUtils.listMoneyMusty[i + 1])
            {
                result = i;
            }
        }

        // Clamping to 3 makes indexMusty - 3 in the callers never negative.
        if (result <= 3)
        {
            result = 3;
        }

        return result;
    }

    /// <summary>
    /// Unselects the previous button and selects the new one using the tiers they already store, so
    /// moneyUser must be set by an earlier process call. Clicking the button that is already
    /// selected changes nothing.
    /// </summary>
    public void onClickChangeMusty(int indexBT)
    {
        if (indexBT >= 0 && indexBT < listButtonMustyChip.Count)
        {
            if (indexBT != indexBTSelect)
            {
                GameObject goOld = listButtonMustyChip[indexBTSelect];
                int indexMustyOld = goOld.GetComponent<BtMustyChipController>().indexMusty;
                viewMusty(indexBTSelect, false, indexMustyOld);
                GameObject goNew = listButtonMustyChip[indexBT];
                int indexMustyNew = goNew.GetComponent<BtMustyChipController>().indexMusty;
                viewMusty(indexBT, true, indexMustyNew);

                indexBTSelect = indexBT;
                //hard code
                if (indexBT == 4)
                {
                    moneySelectCurrent = moneyUser;
                }
                else
                {
                    moneySelectCurrent = HiloUtils.listMoneyMusty[indexMustyNew];
                }
            }
        }
    }

    public int getIndexChip()
    {
        // Returns -1 when the all-in button is selected.
        GameObject goSelect = listButtonMustyChip[indexBTSelect];
        int indexMusty = goSelect.GetComponent<BtMustyChipController>().indexMusty;
        return indexMusty;
    }

    public Vector3 getPosBTSelect()
    {
        GameObject goSelect = listButtonMustyChip[indexBTSelect];
        return goSelect.transform.position;
    }
}
