/*
 * Animates betting chips: it splits an amount into chip indices, stacks chip sprites upward by
 * deltaChip with rising sorting order, and moves whole stacks through each ChipController. A money
 * bar is shown under each moved stack, and every bar is destroyed when a new move starts or a chip
 * raises MoveChipDone. Collecting to the dealer sums the dealer's chips and the given stacks,
 * moves the stack chips in, then rebuilds the dealer pile for the total. Paying back spawns one
 * stack per payout at the dealer. That collection depends on isEndMoveToDealer, which
 * moveListChipAndRemove sets and onMoveToDealerIEnumerator waits for.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Chip9kManager : MonoBehaviour
{
    public GameObject chipPrefab;
    public GameObject chipBarPrefab;
    public Game9KSound game9KSound;
    private GameObject chipBarDealer;

    /// <summary>
    /// Bars created by moveListChip and moveListChipRaise; ChipController_MoveChipDone destroys
    /// every one of them.
    /// </summary>
    private List<GameObject> chipBarObjects = new List<GameObject>();
    
    /// <summary>
    /// Vertical step between chips in a stack: the chip at index 3 sits 3 * 0.3 = 0.9 above the
    /// base position.
    /// </summary>
    public float deltaChip = 0.3f;
    /// <summary>
    /// Handshake flag: cleared by onMoveToDealerIEnumerator before the move starts, set by
    /// moveListChipAndRemove once the moved chips have arrived.
    /// </summary>
    private bool isEndMoveToDealer = false;
    /// <summary>
    /// Takes the current children into a list first, so the coroutine works on the chips present at
    /// the time of the call.
    /// </summary>
    public void onMoveChip(GameObject chipParent, Vector3 posDes, long money)
    {
        //move chip
        List<GameObject> listChip = new List<GameObject>();
        for (int i = 0; i < chipParent.transform.childCount; i++)
        {
            GameObject child = chipParent.transform.GetChild(i).gameObject;
            listChip.Add(child);
        }
        StartCoroutine(moveListChip(listChip, chipParent, posDes, money));
    }
    
    /// <summary>
    /// Same as onMoveChip, but the bar text and the sound check use chipParent.money instead of the
    /// money argument.
    /// </summary>
    public void onMoveChipRaise(ParentChip chipParent, Vector3 posDes, long money)
    {
        //move chip
        List<GameObject> listChip = new List<GameObject>();
        for (int i = 0; i < chipParent.gameObject.transform.childCount; i++)
        {
            GameObject child = chipParent.gameObject.transform.GetChild(i).gameObject;
            listChip.Add(child);
        }
        StartCoroutine(moveListChipRaise(listChip, chipParent, posDes, money));
    }

    public void onMoveToDealerList(GameObject chipDealer, List<GameObject> chipParentList)
    {
        StartCoroutine(onMoveToDealerIEnumerator(chipDealer, chipParentList));
    }

    /// <summary>
    /// Each destination pairs with the amount at the same index; if the counts differ, nothing
    /// happens at all.
    /// </summary>
    public void onPayBackChip(GameObject chipDealer,List<Vector3> listPosDes , List<long> listMoney)
    {
        if (listPosDes.Count != listMoney.Count )
        {
            return;
        }
        StartCoroutine(onPayBackChipIEnumerator(chipDealer,listPosDes,listMoney));
    }

    /// <summary>
    /// Destroys the dealer's chips and its bar, builds one stack per payout at the dealer, and
    /// sends each stack 2 units toward its destination. After 0.3 s it moves the stacks to the real
    /// destinations, and after another 1 s it destroys them.
    /// </summary>
    private IEnumerator onPayBackChipIEnumerator(GameObject chipDealer,List<Vector3> listPosDes , List<long> listMoney)
    {
        //clear chip on dealer.
        List<GameObject> listChipDealer = new List<GameObject>();
        for (int i = 0; i < chipDealer.transform.childCount; i++)
        {
            GameObject child = chipDealer.transform.GetChild(i).gameObject;
            ChipController chipController = child.GetComponent<ChipController>();
            long money = HiloUtils.listMoneyMusty[chipController.indexView];
            listChipDealer.Add(child);
        }

        for (int i = 0; i < listChipDealer.Count; i++)
        {
            Destroy(listChipDealer[i]);
        }
        listChipDealer.Clear();
        Destroy(chipBarDealer);
        
        //create chip on dealer.
        List<GameObject> listParentChip = new List<GameObject>();
        for (int i = 0; i < listMoney.Count; i++)
        {
            long money = listMoney[i];
            Vector3 posDeal = listPosDes[i];
            GameObject chipObj = onCreateAndChip(money,chipDealer.transform.position);
            Vector3 deltaCenter = (posDeal - chipDealer.transform.position);
            // For a dealer at (0,0,0) and a destination at (3,4,0), the normalized direction is
            // (0.6,0.8,0), so the first hop ends at (1.2,1.6,0).
            onMoveChip(chipObj,(deltaCenter.normalized*2f) + chipDealer.transform.position,listMoney[i]);
            listParentChip.Add(chipObj);
        }
        
        yield return new WaitForSeconds(0.3f);
        int countIndex = 0;
        foreach (var chip in listParentChip)
        {
            onMoveChip(chip, listPosDes[countIndex],listMoney[countIndex]);
            countIndex++;
        }
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < listParentChip.Count; i++)
        {
            ResetParent(listParentChip[i]);
        }
    }
    
    /// <summary>
    /// For example, dealer chips worth 100 and 50 plus result chips worth 200 give a total of 350.
    /// The old dealer chips are then replaced by a fresh set built from getListIndexMusty(350), and
    /// the result parents are destroyed 1 s later.
    /// </summary>
    private IEnumerator onMoveToDealerIEnumerator(GameObject chipDealer, List<GameObject> chipParentList)
    {
        //caculate money on dealer.
        long moneyDealer = 0;
        List<GameObject> listChipDealer = new List<GameObject>();
        for (int i = 0; i < chipDealer.transform.childCount; i++)
        {
            GameObject child = chipDealer.transform.GetChild(i).gameObject;
            ChipController chipController = child.GetComponent<ChipController>();
            long money = HiloUtils.listMoneyMusty[chipController.indexView];
            moneyDealer += money;
            listChipDealer.Add(child);
        }
        
        //caculate money on result panel.
        long moneyChipParent = 0;
        List<GameObject> listChipParent = new List<GameObject>();
        foreach (var chipParent in chipParentList)
        {
            for (int i = 0; i < chipParent.transform.childCount; i++)
            {
                GameObject child = chipParent.transform.GetChild(i).gameObject;
                ChipController chipController = child.GetComponent<ChipController>();
                long money = HiloUtils.listMoneyMusty[chipController.indexView];
                moneyChipParent += money;
                listChipParent.Add(child);
            }
        }
        // Cleared before the move starts so that a true left over from an earlier collection
        // cannot satisfy the WaitUntil below right away.
        isEndMoveToDealer = false;
        //move all coin result panel to dealer
        StartCoroutine(moveListChipAndRemove(listChipParent,chipParentList, chipDealer.transform.position));

        yield return new WaitUntil(() =>
        {
            return isEndMoveToDealer;
        });
        
     
        for (int i = 0; i < listChipDealer.Count; i++)
        {
            Destroy(listChipDealer[i]);
        }
        listChipDealer.Clear();
        //create chip on dealer
        long totalMoney = moneyChipParent + moneyDealer;
        // Amounts of zero or less give an empty list, so the dealer is left with no chips.
        List<int> listIndexMusty = getListIndexMusty(totalMoney);
        int countChip = 0;
        foreach (var indexMusty in listIndexMusty)
        {
            GameObject chipObj = Instantiate(chipPrefab);
            ChipController chipController = chipObj.GetComponent<ChipController>();
            chipController.indexView = indexMusty;
            chipController.ToggleFace();
            
            Vector3 posStartMove = chipDealer.transform.position;
            // Each new chip is placed countChip * deltaChip higher and gets sortingOrder
            // countChip, so upper chips are drawn over lower ones.
            posStartMove.y += countChip * deltaChip;
            chipObj.transform.position = posStartMove;
            //set order index
            chipObj.GetComponent<SpriteRenderer>().sortingOrder = countChip;
            // Parented to the dealer so that later collections, payouts and ResetDealer find these
            // chips as its children.
            chipObj.transform.parent = chipDealer.transform;
            
            countChip++;
        }

        yield return new WaitForSeconds(1f);
        for (int i = 0; i < chipParentList.Count; i++)
        {
            Destroy(chipParentList[i]);

        }
        chipParentList.Clear();
    }
    
    /// <summary>
    /// Starts one chip per fixed update, each aimed countChip * deltaChip above posDes. It waits
    /// only on the first chip's isMove, then raises the flag and destroys the moved chips. An empty
    /// list sets the flag straight away.
    /// </summary>
    private IEnumerator moveListChipAndRemove(List<GameObject> listChip,List<GameObject> chipParentList, Vector3 posDes)
    {
        //move chip
        int count = 0;
        ChipController chipControllerFirst = null;
        foreach (var chipObj in listChip)
        {
            //parse
            var chipController = chipObj.GetComponent<ChipController>();
            if (chipControllerFirst == null)
            {
                chipControllerFirst = chipController;
            }
            Vector3 posDesDelta = posDes;
            posDesDelta.y += count * deltaChip;
            chipController.moveToDesNotDelta(posDesDelta);
            count ++;
            yield return new WaitForFixedUpdate();
        }
        //fix parent chip
        foreach (var chipParent in chipParentList)
        {
            processLocalPosChip(chipParent);
        }
        
        //wait until move finish
        if (chipControllerFirst != null)
        {
            yield return new WaitUntil(() => chipControllerFirst.isMove == false);
        }
        isEndMoveToDealer = true;  
        //clear
        for (int i = 0; i < listChip.Count; i++)
        {
            Destroy(listChip[i]);
        }
        listChip.Clear();
    }
    
    /// <summary>
    /// Unlike moveListChip, this starts every chip in the same frame with no stagger and does not
    /// clear the earlier bars first.
    /// </summary>
    private IEnumerator moveListChipRaise(List<GameObject> listChip,ParentChip chipParent, Vector3 posDes, long money )
    {
        if (chipParent.money > 0)
        {
            game9KSound.startSoundMoveChipOne();   
        }
        //move chip
        int count = 0;
        foreach (var chipObj in listChip)
        {
            //parse
            var chipController = chipObj.GetComponent<ChipController>();
            // Once a chip reports MoveChipDone, every bar in chipBarObjects is destroyed.
            chipController.MoveChipDone += ChipController_MoveChipDone;
            Vector3 posDesDelta = posDes;
            posDesDelta.y += count * deltaChip;
            chipController.moveToDesRaiseNotDelta(posDesDelta);
            count ++;
        }
        
        //bar chip
        processLocalPosChip(chipParent.gameObject);
        if (chipParent.money > 0)
        {
            var chipBar = Instantiate(chipBarPrefab);
            // The bar sits 0.8 units below the destination of the stack.
            chipBar.transform.position = posDes - new Vector3(0, 0.8f, 0);
            var text = chipBar.GetComponentInChildren<Text>();
            text.text = TextUtils.FormatMoney(chipParent.money);
            chipBarObjects.Add(chipBar);
        }
        yield return new WaitForFixedUpdate();
    }

    
    /// <summary>
    /// The null check skips chips destroyed after the snapshot; count rises only for live chips, so
    /// the stack leaves no gaps.
    /// </summary>
    private IEnumerator moveListChip(List<GameObject> listChip,GameObject chipParent, Vector3 posDes, long money )
    {
        if (money > 0)
        {
            game9KSound.startSoundMoveChipOne();
        }
        //the bars of the earlier moves go as this one starts
        ChipController_MoveChipDone(this, System.EventArgs.Empty);
        //move chip
        int count = 0;
        foreach (var chipCopy in listChip)
        {
            if (chipCopy != null)
            {
                //parse
                var chipController = chipCopy.GetComponent<ChipController>();
                chipController.MoveChipDone += ChipController_MoveChipDone;
                Vector3 posDesDelta = posDes;
                posDesDelta.y += count * deltaChip;
                chipController.moveToDesNotDelta(posDesDelta);
                count++;
                yield return new WaitForFixedUpdate();
            }
        }
        
        //bar chip
        processLocalPosChip(chipParent);
        if (money > 0)
        {
            var chipBar = Instantiate(chipBarPrefab);
            chipBar.transform.position = posDes - new Vector3(0, 0.8f, 0);
            var text = chipBar.GetComponentInChildren<Text>();
            text.text = TextUtils.FormatMoney(money);
            chipBarObjects.Add(chipBar);
        }
    }

    /// <summary>
    /// Handles MoveChipDone from chips and is also called directly at the start of moveListChip.
    /// </summary>
    private void ChipController_MoveChipDone(object sender, System.EventArgs e)
    {
        foreach (var chipBarObject in chipBarObjects)
        {
            Destroy(chipBarObject);
        }
    }

    /// <summary>
    /// Returns a new empty GameObject holding the chips for money, all placed at posCreate and then
    /// spread upward. The caller owns it, and ResetParent destroys it.
    /// </summary>
    public GameObject onCreateAndChip(long money, Vector3 posCreate)
    {
        GameObject parentChip = new GameObject();
        
        List<int> listIndexMusty = getListIndexMusty(money);
        //create chip
        foreach (var indexMusty in listIndexMusty)
        {
            GameObject chipObj = Instantiate(chipPrefab);
            ChipController chipController = chipObj.GetComponent<ChipController>();
            chipController.indexView = indexMusty;
            chipController.ToggleFace();
            chipObj.transform.position = posCreate;
            chipObj.transform.parent = parentChip.transform;
        }
        //set layout
        processLocalPosChip(parentChip);
        return parentChip;
    }
    /// <summary>
    /// Adds the new chips to an existing parent; the layout pass then runs over all of its
    /// children, including ones that were already there.
    /// </summary>
    public GameObject onCreateAndChip(long money, Vector3 posCreate,GameObject chipParent)
    {
        List<int> listIndexMusty = getListIndexMusty(money);
        //create chip
        foreach (var indexMusty in listIndexMusty)
        {
            GameObject chipObj = Instantiate(chipPrefab);
            ChipController chipController = chipObj.GetComponent<ChipController>();
            chipController.indexView = indexMusty;
            chipController.ToggleFace();
            chipObj.transform.position = posCreate;
            chipObj.transform.parent = chipParent.transform;
        }
        //set layout
        processLocalPosChip(chipParent);
        return chipParent;
    }

    /// <summary>
    /// Offsets are added to each child's current position, not set outright, so every call raises
    /// child i by another i * deltaChip. For example, child 2 goes from y=0 to 0.6, and a second
    /// call takes it to 1.2.
    /// </summary>
    public void processLocalPosChip(GameObject chipParent)
    {
        if (chipParent == null)
        {
            return;
        }
        //resizeParent
        int count = chipParent.transform.childCount;
        for (var i = 0; i < count; i++)
        {
            var child = chipParent.transform.GetChild(i);
            Vector3 posStartMove = child.position;
            posStartMove.y += i * deltaChip;
            child.position = posStartMove;
            //set sorting order
            child.GetComponent<SpriteRenderer>().sortingOrder = i;
        }
    }
    
    /// <summary>
    /// Each pass adds the index returned by CommonUtils.getIndexMustyMax and subtracts that entry's
    /// value in HiloUtils.listMoneyMusty, stopping once money reaches zero or below.
    /// </summary>
    private List<int> getListIndexMusty(long money)
    {
        List<int> listIndexMusty = new List<int>();
        while (money > 0)
        {
            var indexMustyMax = CommonUtils.getIndexMustyMax(money);
            var valueMax = HiloUtils.listMoneyMusty[indexMustyMax];
            listIndexMusty.Add(indexMustyMax);
            money -= valueMax;
        }
        return listIndexMusty;
    }
    
    /// <summary>
    /// Destroys only the dealer's children; the dealer object itself stays.
    /// </summary>
    public void ResetDealer(GameObject chipDealer)
    {
        List<GameObject> listChipDealer = new List<GameObject>();
        for (int i = 0; i < chipDealer.transform.childCount; i++)
        {
            GameObject child = chipDealer.transform.GetChild(i).gameObject;
            listChipDealer.Add(child);
        }

        for (int i = 0; i < listChipDealer.Count; i++)
        {
            Destroy(listChipDealer[i]);
        }
        listChipDealer.Clear();
    }
    public void ResetParent(GameObject parentChip)
    {
        Destroy(parentChip);
    }
}
