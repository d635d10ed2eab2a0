/*
 * Draws chip stacks for bets, the dealer's bank and payouts, and animates them between player
 * positions and a dealer stack. An amount is split into chip indexes by getListIndexMusty. Chips
 * are created under a fresh container object and stacked by processLocalPosChip, then coroutines
 * move them one after another. The dealer's chips are the children of chipDealer, and that stack
 * is destroyed and redrawn from a summed amount rather than edited chip by chip. Per-player
 * dictionaries keep each player's latest chip container, text view and running bet total, and
 * listChipTrash keeps containers until Reset destroys them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PokdengChipManager : MonoBehaviour {
    public GameObject chipPrefab;
    public GameObject txMoneyViewPrefab;
    /// <summary>
    /// Running total of what each player has bet this round, keyed by player id. It is created in
    /// Start, so onDrawMoneyBet and Reset need Start to have run first.
    /// </summary>
    public Dictionary<int, long> mapPlayerMoneyBetDrawed;
    public GameObject panelTextMoneyParent;
    /// <summary>
    /// Latest chip container drawn for each player. A new bet replaces the entry; the older
    /// container stays reachable only through listChipTrash.
    /// </summary>
    public Dictionary<int, GameObject> mapPlayerChipBet = new Dictionary<int, GameObject>();
    /// <summary>
    /// Text view that shows each player's bet, parented under panelTextMoneyParent.
    /// </summary>
    public Dictionary<int, GameObject> mapPlayerViewBet = new Dictionary<int, GameObject>();
    /// <summary>
    /// Holds the dealer's stack as its children; each dealer method reads its child chips to learn
    /// the bank's value. It must be set through ChipDealer before any of those methods run.
    /// </summary>
    private GameObject chipDealer;
    /// <summary>
    /// Containers and old text views kept here so that Reset can destroy them together at the end
    /// of a round.
    /// </summary>
    private List<GameObject> listChipTrash = new List<GameObject>();

    /// <summary>
    /// Vertical gap between stacked chips in world units. With 0.3, chips 0, 1 and 2 sit 0, 0.3 and
    /// 0.6 above the base.
    /// </summary>
    public float deltaPosChip = 0.3F;
    /// <summary>
    /// Seconds between the start of one chip's move and the next, which makes chips leave in
    /// sequence.
    /// </summary>
    public float deltaTimeChip = 0.1F;
    /// <summary>
    /// Speed handed to ChipController.moveToDesNotDelta for every moving chip.
    /// </summary>
    public float speedChip = 2;

    public GameObject ChipDealer
    {
        get { return chipDealer; }
        set { chipDealer = value; }
    }

    // Use this for initialization
    void Start () {
        mapPlayerMoneyBetDrawed = new Dictionary<int, long>();
    }

    /// <summary>
    /// Paybackmoney the chip bank back to dealer
    /// </summary>
    /// <param name="money">Money.</param>
    /// <param name="posDealer">Position dealer</param>
    public void onDrawMoneyBankBackToDealer(long money, Vector3 posDealer)
    {
        // The coroutine runs synchronously up to its only yield at the end, so the dealer stack is
        // already rebuilt when this call returns.
        StartCoroutine(onPayBackChipOneChipIEnumerator(posDealer, money));
    }

    /// <summary>
    /// Move Chip Dealer when bet something
    /// </summary>
    /// <param name="moneyBet">Money bet.</param>
    /// <param name="posCreate">Position the character bet.</param>
    public void onDrawMoneyDealerBet(long moneyBet, Vector3 posCreate)
    {
        // The new container is added to the trash list before it moves, so Reset can still destroy
        // it if the round ends mid-move.
        GameObject chipParent = onCreateAndChip(moneyBet, posCreate);
        listChipTrash.Add(chipParent);
        List<GameObject> listChipParent = new List<GameObject>();
        listChipParent.Add(chipParent);
        onMoveToDealerList(listChipParent);
    }

    /// <summary>
    /// Pay back the specified posPlayer and moneyPayback.
    /// </summary>
    /// <param name="posPlayer">Position player.</param>
    /// <param name="moneyPayback">Money payback.</param>
    public void onPayBackToUser(Vector3 posPlayer, long moneyPayback)
    {
        onPayBackChipOneUser(posPlayer, moneyPayback);
    }

    public void onDrawChipBetBackToUser(int playerId, Vector3 posPlayer)
    {
        // The player's entry in mapPlayerChipBet is kept after the move; only the text view is
        // removed.
        if (mapPlayerChipBet.ContainsKey(playerId))
        {
            GameObject chipParent = mapPlayerChipBet[playerId];
            onMoveChip(chipParent, posPlayer);
        }
        if (mapPlayerViewBet.ContainsKey(playerId))
        {
            GameObject bggImageGameObject = mapPlayerViewBet[playerId];
            Destroy(bggImageGameObject);
            mapPlayerViewBet.Remove(playerId);
        }
    }

    public void onDrawChipBetToDealer(int playerId)
    {
        if (mapPlayerChipBet.ContainsKey(playerId))
        {
            GameObject chipParent = mapPlayerChipBet[playerId];
            // The one-item list is passed to the coroutine, which clears it when done, so a fresh
            // list is built for each call.
            listChipTrash.Add(chipParent);
            List<GameObject> listChipParent = new List<GameObject>();
            listChipParent.Add(chipParent);
            onMoveToDealerList(listChipParent);
        }
        if (mapPlayerViewBet.ContainsKey(playerId))
        {
            GameObject bggImageGameObject = mapPlayerViewBet[playerId];
            Destroy(bggImageGameObject);
            mapPlayerViewBet.Remove(playerId);
        }
    }

    /// <summary>
    /// Draw money bet.
    /// </summary>
    /// <param name="money">Money.</param>
    /// <param name="posCreate">Position of chip is created.</param>
    /// <param name="posDes">Position destination.</param>
    public void onDrawMoneyBet(int playerId, long moneyBet, Vector3 posCreate, Vector3 posDes)
    {
        // Chips are created at posCreate, stacked, then sent one by one to posDes.
        GameObject chipParent = onCreateAndChip(moneyBet, posCreate);
        onMoveChip(chipParent, posDes);
        listChipTrash.Add(chipParent);
        // Only the newest container is tracked per player, so a later onDrawChipBetToDealer moves
        // just the latest bet's chips.
        mapPlayerChipBet[playerId] = chipParent;
        // Adds to the player's running total. Bets of 100 then 50 leave 150 stored for that
        // player.
        if (!mapPlayerMoneyBetDrawed.ContainsKey(playerId))
        {
            mapPlayerMoneyBetDrawed.Add(playerId, moneyBet);
        }
        else
        {
            long moneyBetOfPlayer = mapPlayerMoneyBetDrawed[playerId];
            long moneyBetPlus = moneyBetOfPlayer + moneyBet;
            mapPlayerMoneyBetDrawed.Remove(playerId);
            mapPlayerMoneyBetDrawed.Add(playerId, moneyBetPlus);
        }
        GameObject txMoney = Instantiate(txMoneyViewPrefab);
        txMoney.transform.parent = panelTextMoneyParent.transform;
        txMoney.transform.localScale = new Vector3(1.0F, 1.0F, 1.0F);
        // The text sits 1.5 units to the right of where the chips land.
        Vector3 posBggMoney = posDes;
        posBggMoney.x = posBggMoney.x + 1.5F;
        txMoney.transform.position = posBggMoney;
        ShanMoneyBetViewController shanMoneyBetViewController =
        txMoney.GetComponent<ShanMoneyBetViewController>();
        shanMoneyBetViewController.onViewMoneyBet(moneyBet);
        // A previous text view for this player is not destroyed here; it goes to the trash list
        // and is destroyed on Reset.
        if (mapPlayerViewBet.ContainsKey(playerId))
        {
            listChipTrash.Add(mapPlayerViewBet[playerId]);
            mapPlayerViewBet.Remove(playerId);
        }
        mapPlayerViewBet.Add(playerId, txMoney);
    }

    /// <summary>
    /// Replaces the dealer stack with a fresh one worth moneyBank. With 0, getListIndexMusty gives
    /// an empty list, so the stack is simply cleared.
    /// </summary>
    public void onDrawMoneyBank(long moneyBank)
    {
        List<GameObject> listGameObjectDelete = new List<GameObject>();
        for (int i = 0; i < chipDealer.transform.childCount; i++)
        {
            GameObject child = chipDealer.transform.GetChild(i).gameObject;
            ChipController chipController = child.GetComponent<ChipController>();
            long moneyChipAt = HiloUtils.listMoneyMusty[chipController.indexView];
            listGameObjectDelete.Add(child);
        }
        // Children are first collected into a list and then destroyed, so the loop over childCount
        // is not run while the hierarchy is being changed.
        for (int i = 0; i < listGameObjectDelete.Count; i++)
        {
            Destroy(listGameObjectDelete[i]);
        }
        listGameObjectDelete.Clear();
        List<int> listIndexMustyMoneyBank = getListIndexMusty(moneyBank);
        int countChip = 0;
        foreach (int indexMusty in listIndexMustyMoneyBank)
        {
            GameObject chipNew = Instantiate(chipPrefab);
            ChipController chipController = chipNew.GetComponent<ChipController>();
            chipController.indexView = indexMusty;
            chipController.ToggleFace();
            Vector3 posCreateNew = chipDealer.transform.position;
            // Each new chip goes one deltaPosChip higher and one sorting order later, so later
            // chips are drawn over earlier ones.
            posCreateNew.y = posCreateNew.y + countChip * deltaPosChip;
            chipNew.transform.position = posCreateNew;
            chipNew.GetComponent<SpriteRenderer>().sortingOrder = countChip;
            chipNew.transform.parent = chipDealer.transform;
            countChip++;
        }
    }

    /// <summary>
    /// Moves Chip to posDes.
    /// </summary>
    /// <param name="chip">Chip.</param>
    /// <param name="posDes">Position destination.</param>
    public void onMoveChip(GameObject chipParent, Vector3 posDes)
    {
        // Children are copied into a list first because the moving chips are read later by a
        // coroutine.
        List<GameObject> listChipMove = new List<GameObject>();
        for (int i = 0; i < chipParent.transform.childCount; i++)
        {
            GameObject child = chipParent.transform.GetChild(i).gameObject;
            listChipMove.Add(child);
        }
        // The coroutine waits deltaTimeChip between chips, so a stack of n chips needs about n
        // times deltaTimeChip to be sent.
        StartCoroutine(moveListChip(listChipMove, chipParent, posDes));
        ShanAudioManager.Instance.startSoundMoveChipOne();
    }

    public void onMoveToDealerList(List<GameObject> chipParentList)
    {
        StartCoroutine(onMoveToDealerIEnumerator(chipParentList));
    }

    public void onPayBackChipOneUser(Vector3 posDes, long money)
    {
        StartCoroutine(onPayBackChipOneChipIEnumerator(posDes, money));
    }

    /// <summary>
    /// Pays back chip  the dealer
    /// </summary>
    /// <param name="posUser">Position user.</param>
    /// <param name="moneyToUser">Money to user.</param>
    IEnumerator onPayBackChipOneChipIEnumerator(Vector3 posUser, long moneyToUser)
    {
        List<GameObject> listChipDealer = new List<GameObject>();
        //list gameObject cua dealer
        long moneyDealer = 0;
        //Lay ra so tien cua dealer
        for (int i = 0; i < chipDealer.transform.childCount; i++)
        {
            GameObject child = chipDealer.transform.GetChild(i).gameObject;
            ChipController chipController = child.GetComponent<ChipController>();
            // Each chip's value is read from HiloUtils.listMoneyMusty at the chip's indexView.
            long moneyChipAt = HiloUtils.listMoneyMusty[chipController.indexView];
            moneyDealer = moneyDealer + moneyChipAt;
            listChipDealer.Add(child);
        }
        //Xoa di cac va chip
        for (int i = 0; i < listChipDealer.Count; i++)
        {
            Destroy(listChipDealer[i]);
        }
        listChipDealer.Clear();

        // The bank is redrawn only when the dealer holds more than the payout. With 500 held and
        // 200 paid, the bank becomes 300 and a 200 stack flies to the user.
        if (moneyDealer > moneyToUser)
        {
            long moneyCreate = moneyDealer - moneyToUser;
            if (moneyCreate > 0)
            {
                onDrawMoneyBank(moneyCreate);
            }
        }
        //Hiển thị chip phía dealer
        GameObject chipParent = onCreateAndChip(moneyToUser, chipDealer.transform.position);
        listChipTrash.Add(chipParent);
        onMoveChip(chipParent, posUser);
        yield return null;
    }

    /// <summary>
    /// Moves the given containers' chips onto the dealer, then redraws the dealer stack from the
    /// combined value. With 300 in the containers and 500 already held, the dealer is redrawn as
    /// 800.
    /// </summary>
    IEnumerator onMoveToDealerIEnumerator(List<GameObject> chipParentList)
    {
        long moneyChipParent = 0;
        List<GameObject> listChipParent = new List<GameObject>();
        foreach (GameObject chipParent in chipParentList)
        {
            for (int i = 0; i < chipParent.transform.childCount; i++)
            {
                GameObject child = chipParent.transform.GetChild(i).gameObject;
                ChipController chipController = child.GetComponent<ChipController>();
                long moneyChipAt = HiloUtils.listMoneyMusty[chipController.indexView];
                moneyChipParent = moneyChipParent + moneyChipAt;
                listChipParent.Add(child);
            }
        }
        //move chip muoi
        yield return StartCoroutine(moveListChipAndRemove(listChipParent, chipParentList, chipDealer.transform.position));
        long moneyDealer = 0;
        List<GameObject> listChipDealer = new List<GameObject>();
        for (int i = 0; i < chipDealer.transform.childCount; i++)
        {
            GameObject child = chipDealer.transform.GetChild(i).gameObject;
            ChipController chipController = child.GetComponent<ChipController>();
            long moneyChipAt = HiloUtils.listMoneyMusty[chipController.indexView];
            moneyDealer = moneyDealer + moneyChipAt;
            listChipDealer.Add(child);
        }
        //Xoa tất cả chip của dealer
        for (int i = 0; i < listChipDealer.Count; i++)
        {
            // Detaching first takes the old chips out of chipDealer's children at once, because
            // Destroy only takes effect at the end of the frame. The new chips below then start at
            // index 0.
            listChipDealer[i].transform.parent = null;
            Destroy(listChipDealer[i]);
        }
        listChipDealer.Clear();
        //ve lai chip dealer
        long totalMoney = moneyChipParent + moneyDealer;
        List<int> listIndexMusty = getListIndexMusty(totalMoney);
        int countChip = 0;
        foreach (int indexMusty in listIndexMusty)
        {
            GameObject chipNew = Instantiate(chipPrefab);
            ChipController chipController = chipNew.GetComponent<ChipController>();
            chipController.indexView = indexMusty;
            chipController.ToggleFace();
            Vector3 posCreateNew = chipDealer.transform.position;
            posCreateNew.y = posCreateNew.y + countChip * deltaPosChip;
            chipNew.transform.position = posCreateNew;
            chipNew.GetComponent<SpriteRenderer>().sortingOrder = countChip;
            chipNew.transform.parent = chipDealer.transform;
            countChip++;
        }
        // The empty containers are destroyed one second after the redraw, and the caller's list is
        // then cleared.
        yield return new WaitForSeconds(1);
        for (int i = 0; i < chipParentList.Count; i++)
        {
            Destroy(chipParentList[i]);
        }
        chipParentList.Clear();
    }

    /// <summary>
    /// Sends each chip to its own slot in a stack at posDes, one every deltaTimeChip. It waits
    /// until the first chip reports it has stopped, then destroys all the moved chips.
    /// </summary>
    IEnumerator moveListChipAndRemove(List<GameObject> listChip, List<GameObject> chipParentList, Vector3 posDes)
    {
        int count = 0;
        ShanAudioManager.Instance.startSoundMoveChip();
        ChipController chipControllerFirst = null;
        foreach (GameObject child in listChip)
        {
            ChipController chipController = child.GetComponent<ChipController>();
            if (chipControllerFirst == null)
            {
                chipControllerFirst = chipController;
            }
            Vector3 posDesDelta = posDes;
            posDesDelta.y = posDesDelta.y + count * deltaPosChip;
            // Slot heights follow the order of listChip across all containers, so chips from
            // several containers form one continuous stack.
            chipController.moveToDesNotDelta(posDesDelta, speedChip);
            count++;
            yield return new WaitForSeconds(deltaTimeChip);
        }
        foreach (GameObject child in chipParentList)
        {
            processLocalPosChip(child);
        }
        if (chipControllerFirst != null)
        {
            // Only the first chip is watched, so the wait ends as soon as that chip reaches its
            // target.
            yield return new WaitUntil(() =>
            {
                return !chipControllerFirst.isMove;
            }
            );
        }
        ShanAudioManager.Instance.stopSoundAction();
        for (int i = 0; i < listChip.Count; i++)
        {
            Destroy(listChip[i]);
        }
        listChip.Clear();
    }

    IEnumerator moveListChip(List<GameObject> listChip, GameObject chipParent, Vector3 posDes)
    {
        int count = 0;
        foreach (GameObject child in listChip)
        {
            ChipController chipController = child.GetComponent<ChipController>();
            Vector3 posDesDelta = posDes;
            posDesDelta.y = posDesDelta.y + count * deltaPosChip;
            chipController.moveToDesNotDelta(posDesDelta, speedChip);
            count++;
            yield return new WaitForSeconds(deltaTimeChip);
        }
        // Runs after every chip has been told to move, and shifts the chips again by their
        // stacking offsets from wherever they are at that moment.
        processLocalPosChip(chipParent);
    }

    /// <summary>
    /// Creates an empty container and fills it with one chip per index for money, all placed at
    /// posCreate and then stacked upward. For money 0 the container has no chips.
    /// </summary>
    public GameObject onCreateAndChip(long money, Vector3 posCreate)
    {
        GameObject chipParent = new GameObject();
        List<int> listIndexMusty = getListIndexMusty(money);
        foreach (int indexMusty in listIndexMusty)
        {
            GameObject chipNew = Instantiate(chipPrefab);
            ChipController chipController = chipNew.GetComponent<ChipController>();
            chipController.indexView = indexMusty;
            chipController.ToggleFace();
            chipNew.transform.position = posCreate;
            chipNew.transform.parent = chipParent.transform;
        }
        processLocalPosChip(chipParent);
        return chipParent;
    }

    /// <summary>
    /// Appends chips for money to an existing container. The restack then shifts every child, the
    /// earlier ones too, by its index offset once more.
    /// </summary>
    public GameObject onCreateAndChip(long money, Vector3 posCreate, GameObject chipParent)
    {
        List<int> listIndexMusty = getListIndexMusty(money);
        foreach (int indexMusty in listIndexMusty)
        {
            GameObject chipNew = Instantiate(chipPrefab);
            ChipController chipController = chipNew.GetComponent<ChipController>();
            chipController.indexView = indexMusty;
            chipController.ToggleFace();
            chipNew.transform.position = posCreate;
            chipNew.transform.parent = chipParent.transform;
        }
        processLocalPosChip(chipParent);
        return chipParent;
    }

    /// <summary>
    /// The offset is added to each chip's current world position rather than to a fixed base. Three
    /// chips at y 2 become 2, 2.3 and 2.6, and a second call would move them to 2, 2.6 and 3.2.
    /// </summary>
    public void processLocalPosChip(GameObject chipParent)
    {
        int numChip = chipParent.transform.childCount;
        for (int i = 0; i < numChip; i++)
        {
            Transform chip = chipParent.transform.GetChild(i);
            Vector3 pos = chip.position;
            pos.y = pos.y + (i * deltaPosChip);
            chip.position = pos;
            // The sorting order follows the child index, so the chip higher in the stack is drawn
            // in front.
            chip.GetComponent<SpriteRenderer>().sortingOrder = i;
        }
    }

    /// <summary>
    /// Gets List indexMusty from money
    /// </summary>
    /// <returns>List index musty</returns>
    /// <param name="money">Money.</param>
    List<int> getListIndexMusty(long money)
    {
        // Each pass takes the index CommonUtils.getIndexMustyMax gives for the rest of the amount
        // and subtracts that chip's value from HiloUtils.listMoneyMusty. Zero or a negative amount
        // gives an empty list.
        var moneyRemind = money;

        List<int> listIndexMusty = new List<int>();
        while (moneyRemind > 0)
        {
            int indexMusty = CommonUtils.getIndexMustyMax(moneyRemind);
            long moneyMusty = HiloUtils.listMoneyMusty[indexMusty];
            listIndexMusty.Add(indexMusty);
            moneyRemind = moneyRemind - moneyMusty;
        }
        return listIndexMusty;
    }

    //Reset lai man hinh tiền
    public void Reset()
    {
        // Clears the tracking maps, destroys the containers and text views, and leaves the dealer
        // stack as it is; clearChipBank clears that stack.
        mapPlayerMoneyBetDrawed.Clear();
        mapPlayerChipBet.Clear();
        foreach (GameObject chip in listChipTrash)
        {
            Destroy(chip);
        }
        listChipTrash.Clear();
        // Text views still held in mapPlayerViewBet are destroyed here, while replaced ones were
        // already put into listChipTrash.
        foreach (GameObject chip in mapPlayerViewBet.Values)
        {
            Destroy(chip);
        }
        mapPlayerViewBet.Clear();
    }

    /// <summary>
    /// Clears the chip bank.
    /// </summary>
    public void clearChipBank()
    {
        // Redrawing the bank with 0 destroys the dealer's chips and creates none.
        onDrawMoneyBank(0);
    }
}
