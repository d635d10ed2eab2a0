/*
 * Totals the current player's bets for each betting spot ("door") and shows each total on that
 * spot's view. updateMoneyBet reads the "bettingInfo" user variable, an array of bet records, and
 * adds money times count into a per-door dictionary. It then pushes each total to the view at the
 * same index in listMoneyBetView. hideAllBetView and Reset clear every view.
 */
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;

public class HiloMoneyBetManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts reach whichever instance woke last.
    /// </summary>
    public static HiloMoneyBetManager Instance;
    public List<GameObject> listMoneyBetView;
    private Dictionary<int, BetViewMoneyController> mapMoneyView = new Dictionary<int, BetViewMoneyController>();

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
    }

    public void updateMoneyBet(User userMe)
    {
        // The variable must exist and hold an SFSArray of SFSObjects, or the casts and calls fail.
        SFSArray bettingInfo = (SFSArray)userMe.GetVariable("bettingInfo").Value;
        Dictionary<int, long> mapDoorUpdate = new Dictionary<int, long>();
        for (int i = 0; i < bettingInfo.Size(); i++)
        {
            SFSObject betObject = (SFSObject)bettingInfo.GetElementAt(i);
            BettingInfoEntity betInfo = new BettingInfoEntity();
            betInfo.userId = betObject.GetInt("userId");
            betInfo.door = betObject.GetInt("door");
            betInfo.money = betObject.GetLong("money");
            betInfo.count = betObject.GetInt("count");
            // Records for the same door add up: door 1 with entries of 100×3 and 500×2 shows 1300.
            if (mapDoorUpdate.ContainsKey(betInfo.door))
            {
                mapDoorUpdate[betInfo.door] = mapDoorUpdate[betInfo.door] + betInfo.money * betInfo.count;
            }
            else
            {
                long moneyDoor = betInfo.money * betInfo.count;
                mapDoorUpdate.Add(betInfo.door, moneyDoor);
            }
        }

        foreach (int door in mapDoorUpdate.Keys)
        {
            // Door numbers are used directly as list indexes, and out-of-range doors are skipped.
            // Doors missing from this update keep whatever their view last showed, so
            // hideAllBetView is the only way to clear them.
            if (door >= 0 && door < listMoneyBetView.Count)
            {
                GameObject go = listMoneyBetView[door];
                BetViewMoneyController betView = go.GetComponent<BetViewMoneyController>();
                betView.showMoney(mapDoorUpdate[door]);
            }
        }
    }


    public void hideAllBetView()
    {
        foreach (GameObject go in listMoneyBetView)
        {
            BetViewMoneyController betView = go.GetComponent<BetViewMoneyController>();
            betView.hideMoney();
        }
    }

    public void Reset()
    {
        hideAllBetView();
    }
}
