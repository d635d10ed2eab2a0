/*
 * Drives the client-side view of a card table with a dealer, antes and betting rounds, turning
 * server events into chip, card and icon animations. viewUserOnDeck must run first: it records the
 * local player id and maps player ids to seat indexes, with the local player at 0. It also fills
 * the position table that DistributeCard2 shares by reference. A hand runs startGame (antes, then
 * deal), then repeated beginStep and follow/raiseMoney/cancel calls, with endCircle closing each
 * betting round, and finishGame paying out. Per-round bet state (dicChipRaise, maxRaise,
 * totalRaiseMoney) builds up until endCircle folds it into pot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System;

/// <summary>
/// Awake fetches DistributeCard2 and subscribes to it at once, so the attribute guarantees it
/// exists. Chip9kManager and Game9KAnimation are also fetched with GetComponent but are not
/// required here, so they must be added to the object by hand.
/// </summary>
[RequireComponent(typeof(DistributeCard2))]
public class Game9K2 : MonoBehaviour
{
    /// <summary>
    /// Seat counts compared with TotalSeat to pick the 5-seat or 9-seat panel and transform lists;
    /// any other TotalSeat value leaves both seat panels as they were.
    /// </summary>
    private const int TABLE_5_SEAT = 5;
    private const int TABLE_9_SEAT = 9;
    /// <summary>
    /// Values stored in myAuto by the auto toggles; beginStep only swaps to the action buttons when
    /// myAuto equals AUTO_NOT.
    /// </summary>
    public Int32 AUTO_NOT = 0;
    public Int32 AUTO_FOLD = 1;
    public Int32 AUTO_CALL = 2;
    public Int32 AUTO_ALL_IN = 3;
    /// <summary>
    /// Also the wrap-around bound for player ids in changePlayerIdToSeatIndex, so player ids are
    /// expected to run from 1 to TotalSeat.
    /// </summary>
    public Int32 TotalSeat = TABLE_9_SEAT;


    /// <summary>
    /// Ante each seated player posts at the start of a hand; also the base amount for RaiseMin and
    /// RaiseDouble and the starting value of pot.
    /// </summary>
    public Int32 betMoneyRoom;
    /// <summary>
    /// Avatar of the local player; its PlayerController receives money updates, dimming and the
    /// turn countdown.
    /// </summary>
    public GameObject Player;
    /// <summary>
    /// Cloned once per other player by cloneViewOtherPlayer.
    /// </summary>
    public GameObject playerPrefab;

    /// <summary>
    /// Marker moved between seats by moveIconD at the start of each hand; moveIconD overwrites
    /// iconWinnerSpeed on every step, so the value set here does not last.
    /// </summary>
    public GameObject iconWinner;
    public float iconWinnerSpeed = 0.5f;

    /// <summary>
    /// minValue is set by beginStep and reset by endCircle, maxValue follows the local money, and
    /// value is set by the Raise buttons.
    /// </summary>
    public Slider SliderMoneyRaise;
    public Text TypeCards;

    /// <summary>
    /// Start places the chipDealer object here; antes and closed betting rounds are swept to it and
    /// payouts start from it.
    /// </summary>
    public Vector3 PosChipDealer = new Vector3(0, 3, 0);


    public GameObject panelCardStack;
    public GameObject panelTypeCards;
    public GameObject panelSeat;
    public GameObject panelSeat5;
    public GameObject panelButtonLeft;
    public GameObject panelToggleButtonLeft;
    public GameObject panelButtonRight;
    public GameObject panelPot;

    // tip len banker
    public Vector3 PosTipDealer = new Vector3(0, 4.5f, 0);

    /// <summary>
    /// Indexed by seat index, where 0 is the local player; these lists serve the 9-seat table.
    /// </summary>
    public List<Transform> listTransformSeat;
    public List<Transform> listTransformChip;
    public List<Transform> listTransformCard;

    /// <summary>
    /// Read in place of the 9-seat lists when TotalSeat equals TABLE_5_SEAT.
    /// </summary>
    public List<Transform> listTransformSeat5;
    public List<Transform> listTransformChip5;
    public List<Transform> listTransformCard5;

    /// <summary>
    /// Set by viewUserOnDeck; until then it is 0.
    /// </summary>
    private Int32 myPlayerId;
    private Int32 myUserId;
    /// <summary>
    /// Refreshed only when updateMoneyUserOndeck sees the local user; the Raise buttons clamp to
    /// it.
    /// </summary>
    private Int64 myMoney;
    private Boolean isMePlay;
    private Boolean isMyTurn = false;
    private Int32 myAuto;
    /// <summary>
    /// Sum of antes for the current hand, reset in startReset and raised per other player in
    /// startRator.
    /// </summary>
    private Int32 totalBetChip;
    /// <summary>
    /// Largest chip stack any single player has put in during the current betting round; beginStep
    /// uses it to work out the local minimum raise.
    /// </summary>
    private Int64 maxRaise = 0;

    /// <summary>
    /// Sum of every raise or call in the current betting round, added to pot and to the pot display
    /// by endCircle.
    /// </summary>
    private Int64 totalRaiseMoney;
    /// <summary>
    /// Player id to seat index, filled by changePlayerIdToSeatIndex; lookups for unknown ids fall
    /// back to seat 0.
    /// </summary>
    private Dictionary<Int32, Int32> playerIdMapSeatIndex;
    /// <summary>
    /// Player id to user id, used in reverse by getPlayerIdByUserId when finishGame names the
    /// winner by user id.
    /// </summary>
    private Dictionary<Int32, Int32> playerIdMapUserId;
    /// <summary>
    /// Player id to the cloned avatar of each other player; the local player is never in it.
    /// </summary>
    private Dictionary<Int32, GameObject> mapUserOther;
    public Dictionary<Int32, GameObject> MapUserOther { get => mapUserOther; set => mapUserOther = value; }
    public Dictionary<Int32, Int32> PlayerIdMapUserId { get => playerIdMapUserId; set => playerIdMapUserId = value; }

    /// <summary>
    /// Seat, card and chip positions per player id; DistributeCard2 is given this same dictionary.
    /// </summary>
    private Dictionary<Int32, PlayerPositionEntity> dicPlayerIdPosition;
    /// <summary>
    /// Card positions of the other seated players for the current hand, rebuilt by startRator.
    /// </summary>
    private List<Vector3> listPosOther;

    public Vector3 DeltaPosCardMe = new Vector3(-1, 1, 0);
    public Vector3 DeltaPosCardOther = new Vector3(-1, 1, 0);
    public Vector3 DeltaPosWinner = new Vector3(-1, 1, 0);
    public Vector3 DeltaPosIconD = new Vector3(1, -2, 0);

    /// <summary>
    /// Where the dealer marker ended last hand; moveIconD starts from here, so the first hand
    /// starts it from the origin.
    /// </summary>
    private Vector3 lastPosD = new Vector3();
    /// <summary>
    /// Running pot: antes from startReset and startRator, plus each closed round from
    /// endCircleRator; RaisePot reads it.
    /// </summary>
    private Int64 pot;
    public ChatController chatController;

    /// <summary>
    /// Players who posted an ante this hand, with the local player appended last. The deal
    /// coroutines read it, so startGame2 relies on the list left by the last startGame.
    /// </summary>
    List<Int32> listPlayerIdChipMove;
    private GameObject chipDealer;
    /// <summary>
    /// One chip stack per player for the current betting round; raiseMoneyRator adds to it and
    /// endCircleRator empties it.
    /// </summary>
    private Dictionary<Int32, ParentChip> dicChipRaise;
    private DistributeCard2 distributeCard2;
    private Chip9kManager chip9KManager;
    private Game9KAnimation game9KAnimation;
    public Game9KSound game9KSound;

    public Int32 MyPlayerId
    {
        get
        {
            return myPlayerId;
        }
    }

    public Boolean IsMePlay { get => isMePlay; set => isMePlay = value; }
    public Int64 MyMoney { get => myMoney; }
    public Int32 MyAuto { get => myAuto; }
    public Boolean IsMyTurn { get => isMyTurn; set => isMyTurn = value; }
    public Int64 MaxRaiseMoney { get => maxRaise; }

    /// <summary>
    /// Creates every collection before any other callback can touch them, caches the sibling
    /// components and hooks the end-of-deal event.
    /// </summary>
    void Awake()
    {
        playerIdMapSeatIndex = new Dictionary<Int32, Int32>();
        playerIdMapUserId = new Dictionary<int, int>();
        mapUserOther = new Dictionary<Int32, GameObject>();
        listPosOther = new List<Vector3>();
        lastPosD = new Vector3();
        listPlayerIdChipMove = new List<Int32>();
        dicChipRaise = new Dictionary<Int32, ParentChip>();
        dicPlayerIdPosition = new Dictionary<Int32, PlayerPositionEntity>();
        distributeCard2 = GetComponent<DistributeCard2>();
        chip9KManager = GetComponent<Chip9kManager>();

        game9KAnimation = GetComponent<Game9KAnimation>();

        panelTypeCards.SetActive(false);

        // When DistributeCard2 finishes dealing, the hand-type panel hidden by startReset is shown
        // again.
        distributeCard2.Distributed += new CardEventHandler(this.DistributeCard_Distributed);
    }
    private void DistributeCard_Distributed(object sender, CardEventArgs e)
    {
        panelTypeCards.SetActive(true);
    }
    /// <summary>
    /// Start runs after Awake, so the dealer target exists before any chip animation; with isMyTurn
    /// still false, the toggles show and the action buttons stay hidden.
    /// </summary>
    void Start()
    {
        chipDealer = new GameObject();
        chipDealer.transform.position = PosChipDealer;
        switchPanelButtonLeft();
    }

    /// <summary>
    /// Debug keys: z plays the chip sound once; i and o do nothing.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown("z"))
        {
            StartCoroutine(tipSound());
        }
        if (Input.GetKeyDown("i"))
        {
        }
        if (Input.GetKeyDown("o"))
        {
        }
    }

    #region start ---------------------------------------------------------------
    /// <summary>
    /// Full hand start: reset, move the dealer marker, post antes, then deal.
    /// </summary>
    public void startGame(Int32 playerIdD, List<Int32> myCardIndex, List<User> listPlayer, String typeCard)
    {
        StartCoroutine(startRator(playerIdD, myCardIndex, listPlayer, typeCard));
    }
    /// <summary>
    /// Deal only, with no reset, no antes and no marker move; playerIdD is not used.
    /// </summary>
    public void startGame2(Int32 playerIdD, List<Int32> myCardIndex, List<User> listPlayer, String typeCard)
    {
        StartCoroutine(start2(myCardIndex, listPlayer, typeCard));
    }

    /// <summary>
    /// Clears per-hand state and UI before the antes are posted; it runs at the start of
    /// startRator, before any delay.
    /// </summary>
    private void startReset()
    {
        distributeCard2.Reset();

        panelTypeCards.SetActive(false);
        game9KAnimation.showStart(Vector3.zero);

        isMePlay = true;
        totalRaiseMoney = 0;
        SliderMoneyRaise.value = 0;
        ToggleButtonLeftOff();

        chip9KManager.ResetDealer(chipDealer);

        // pot starts with the local ante only; startRator adds one ante per other seated player.
        // With betMoneyRoom 100 and three others, pot ends at 400.
        totalBetChip = betMoneyRoom;
        pot = betMoneyRoom;
        listPosOther.Clear();
        listPlayerIdChipMove.Clear();

        var controller = Player.GetComponent<PlayerController>();
        controller.onUnDimPlayer();
        foreach (var entry in mapUserOther)
        {
            var otherPlayer = entry.Value;
            var controllerOther = otherPlayer.GetComponent<PlayerController>();
            controllerOther.onUnDimPlayer();
        }
    }
    /// <summary>
    /// Moves the marker, waits one second, collects the other seated players and their antes, then
    /// starts the ante-and-deal coroutine without waiting for it.
    /// </summary>
    IEnumerator startRator(Int32 playerIdD, List<Int32> myCardIndex, List<User> listPlayer, String typeCard)
    {
        startReset();
        //move icon D
        Vector3 posWinnerD = dicPlayerIdPosition[playerIdD].posSeat + DeltaPosIconD;

        // When the local player is dealer, the marker is shifted slightly off the local avatar.
        if (myPlayerId == playerIdD)
        {
            posWinnerD = posWinnerD + new Vector3(0.3f, 0.2f, 0);
        }
        StartCoroutine(moveIconD(lastPosD, posWinnerD));
        lastPosD = posWinnerD;

        yield return new WaitForSecondsRealtime(1f);

        for (Int32 i = 0; i < listPlayer.Count; i++)
        {
            User u = listPlayer[i];
            // Players without a seat mapping are skipped entirely: they post no ante and get no
            // card position.
            if (!u.IsItMe && playerIdMapSeatIndex.ContainsKey(u.PlayerId))
            {
                Vector3 posPlayer = getPosPlayerByPlayerId(u.PlayerId);
                listPosOther.Add(posPlayer + DeltaPosCardOther);

                listPlayerIdChipMove.Add(u.PlayerId);
                totalBetChip = totalBetChip + betMoneyRoom;
                pot = pot + betMoneyRoom;
            }
        }
        // The local player is appended after the loop, so the local ante chip is always created
        // last.
        listPlayerIdChipMove.Add(myPlayerId);

        StartCoroutine(MoveChipToDealerAndDistributeCard(listPlayerIdChipMove, myCardIndex, listPlayer, typeCard));

        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator start2(List<Int32> myCardIndex, List<User> listPlayer, String typeCard)
    {
        yield return new WaitForSecondsRealtime(1f);
        StartCoroutine(DistributeCard2(myCardIndex, listPlayer, typeCard));
        yield return new WaitForSecondsRealtime(0.5f);
    }

    /// <summary>
    /// Timeline: an ante chip appears at each listed seat and slides to that seat's chip spot;
    /// after one second all of them sweep to the dealer and the pot display updates; after two more
    /// seconds the cards are dealt.
    /// </summary>
    IEnumerator MoveChipToDealerAndDistributeCard(List<Int32> listPlayerIdChipMove, List<Int32> myCardIndex, List<User> listPlayer, String typeCard)
    {
        List<GameObject> chips = new List<GameObject>();
        Int64 totalBetMoney = 0;
        foreach (var playerId in listPlayerIdChipMove)
        {
            Vector3 posPlayer = getPosPlayerByPlayerId(playerId);
            var chip = chip9KManager.onCreateAndChip(betMoneyRoom, posPlayer);
            totalBetMoney += betMoneyRoom;
            chip.name = "ChipNear" + playerId;
            chips.Add(chip);

            Vector3 posChip = getPosChipByPlayerId(playerId);
            chip9KManager.onMoveChip(chip, posChip, betMoneyRoom);
        }
        // Refreshes the money shown for every listed user from their server variables, so the
        // antes show as soon as the chips move.
        updateMoneyUserOndeck(listPlayer);

        yield return new WaitForSecondsRealtime(1f);

        chip9KManager.onMoveToDealerList(chipDealer, chips);

        var slidingNumber = panelPot.GetComponent<SlidingNumber>();
        // Shows the sum of antes for the listed players; this matches pot, for example 400 for
        // four players at 100.
        slidingNumber.SetNumber(totalBetMoney);

        yield return new WaitForSecondsRealtime(2f);

        game9KAnimation.runDealer();
        distributeCard2.animationDistributeCard(myCardIndex, listPlayerIdChipMove, panelCardStack);
        TypeCards.text = typeCard;
    }
    /// <summary>
    /// Deals one card per user to the players in listPlayerIdChipMove, then sets the hand-type
    /// text.
    /// </summary>
    IEnumerator DistributeCard2(List<Int32> myCardIndex, List<User> listPlayer, String typeCard)
    {
        List<Vector3> posCardOthers = new List<Vector3>();
        foreach (var playerId in listPlayerIdChipMove)
        {
            if (myPlayerId != playerId)
            {
                Vector3 posCard = getPosCardByPlayerId(playerId);
                posCardOthers.Add(posCard);
            }
        }
        game9KAnimation.runDealer();
        // Forces one card per user before the deal call.
        distributeCard2.cardPerUser = 1;
        distributeCard2.animationDistributeCard2(myCardIndex, listPlayerIdChipMove, panelCardStack);
        TypeCards.text = typeCard;

        yield return new WaitForEndOfFrame();
    }

    #endregion start ---------------------------------------------------------------

    #region bet -----------------------------------------------------------

    /// <summary>
    /// Turn start. For the local player it computes the slider minimum as the call amount: maxRaise
    /// minus the local stack in this round, clamped to between 0 and the money in game. With
    /// maxRaise 500 and a local stack of 200 the minimum is 300; with only 250 left it becomes 250.
    /// </summary>
    public void beginStep(User playerSmartFox, Int32 playerId, Int32 time)
    {
        if (myPlayerId == playerId)
        {
            var playerInfo = (SFSObject)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
            Int64 myMoneyInGame = playerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
            Int64 minRaiseMoney = MaxRaiseMoney;
            if (dicChipRaise.ContainsKey(playerId))
            {
                minRaiseMoney = MaxRaiseMoney - dicChipRaise[playerId].money;
            }

            if (minRaiseMoney < 0)
            {
                minRaiseMoney = 0L;
            }
            else if (minRaiseMoney > myMoneyInGame)
            {
                minRaiseMoney = myMoneyInGame;
            }
            SliderMoneyRaise.minValue = minRaiseMoney;
            isMyTurn = true;
            // With an auto action chosen, the toggles stay up even on the local turn and the
            // buttons stay hidden.
            if (myAuto == AUTO_NOT)
            {
                switchPanelButtonLeft();
            }
            var playerController = Player.GetComponent<PlayerController>();
            playerController.loadCountDown(time - 2);
            playerController.RotateAvatar();
        }
        else
        {
            // Another player's turn ends the local turn if it was open and swaps the panels back.
            if (isMyTurn)
            {
                isMyTurn = false;
                switchPanelButtonLeft();
            }
            GameObject otherPlayer = null;
            if (mapUserOther.TryGetValue(playerId, out otherPlayer))
            {
                var playerController = otherPlayer.GetComponent<PlayerController>();
                playerController.loadCountDown(time - 2);
                playerController.RotateAvatar();
            }
        }
    }

    /// <summary>
    /// Turns off every child toggle, so every child of the toggle panel is expected to carry a
    /// Toggle; this also triggers their change callbacks.
    /// </summary>
    public void ToggleButtonLeftOff()
    {
        for (Int32 i = 0; i < panelToggleButtonLeft.transform.childCount; i++)
        {
            Toggle toggle = panelToggleButtonLeft.transform.GetChild(i).GetComponent<Toggle>();
            toggle.isOn = false;
        }
    }
    /// <summary>
    /// Action buttons show only on the local turn and auto toggles only otherwise; the two reads of
    /// isMyTurn (field and property) give the same value.
    /// </summary>
    public void switchPanelButtonLeft()
    {
        panelButtonLeft.SetActive(isMyTurn);
        panelButtonRight.SetActive(IsMyTurn);
        panelToggleButtonLeft.SetActive(!isMyTurn);
    }
    /// <summary>
    /// Call: counted into totalRaiseMoney like a raise and animated the same way.
    /// </summary>
    public void follow(Int32 playerId, Int32 userId, Int64 raiseMoney, List<User> listPlayer)
    {
        totalRaiseMoney += raiseMoney;
        StartCoroutine(raiseMoneyRator(playerId, userId, raiseMoney, listPlayer));
        if (myPlayerId != playerId && mapUserOther.ContainsKey(playerId))
        {
            GameObject otherPlayer = mapUserOther[playerId];
            var playerController = otherPlayer.GetComponent<PlayerController>();
            playerController.stopCountDown(0);
        }
    }
    /// <summary>
    /// Fold: dims the folding avatar, stops its countdown if it belongs to another player, and
    /// folds its cards; the card fold runs even for an unmapped id.
    /// </summary>
    public void cancel(Int32 playerId, Int32 userId)
    {
        if (myPlayerId != playerId && mapUserOther.ContainsKey(playerId))
        {

            GameObject otherPlayer = mapUserOther[playerId];
            var playerController = otherPlayer.GetComponent<PlayerController>();
            playerController.stopCountDown(0);
            playerController.onDimPlayer();
        }
        else if (myPlayerId == playerId)
        {
            var playerController = Player.GetComponent<PlayerController>();
            playerController.onDimPlayer();
        }
        distributeCard2.FoldCards(playerId);
    }
    /// <summary>
    /// Raise: counted into the round total; the coroutine builds the chip stack.
    /// </summary>
    public void raiseMoney(Int32 playerId, Int32 userId, Int64 raiseMoney, List<User> listPlayer)
    {
        totalRaiseMoney += raiseMoney;
        StartCoroutine(raiseMoneyRator(playerId, userId, raiseMoney, listPlayer));
    }

    /// <summary>
    /// Adds raiseMoney to the player's stack for this round and may raise maxRaise. Example: a
    /// raise of 100 then a call of 200 in one round leaves a stack of 300.
    /// </summary>
    IEnumerator raiseMoneyRator(Int32 playerId, Int32 userId, Int64 raiseMoney, List<User> listPlayer)
    {
        Vector3 posPlayer = getPosPlayerByPlayerId(playerId);
        ParentChip parentChip = new ParentChip();
        GameObject parentObject = new GameObject();
        // An existing stack gets the new chips added under its parent object. The entry is removed
        // here and added again below, so that Add does not throw on a duplicate key.
        if (dicChipRaise.ContainsKey(playerId))
        {
            parentChip = dicChipRaise[playerId];
            parentObject = parentChip.gameObject;
            parentObject = chip9KManager.onCreateAndChip(raiseMoney, posPlayer, parentObject);
            dicChipRaise.Remove(playerId);
            parentChip.money += raiseMoney;
        }
        else
        {
            parentObject.name = "ChipParent" + playerId;
            parentObject = chip9KManager.onCreateAndChip(raiseMoney, posPlayer);
            parentChip.money = raiseMoney;
        }

        // maxRaise only grows within a round; endCircleRator sets it back to 0.
        if (maxRaise < parentChip.money)
        {
            maxRaise = parentChip.money;
        }
        parentChip.gameObject = parentObject;
        dicChipRaise.Add(playerId, parentChip);
        Vector3 posChip = getPosChipByPlayerId(playerId);

        chip9KManager.onMoveChipRaise(parentChip, posChip, raiseMoney);

        //all in
        foreach (User user in listPlayer)
        {
            if (user.PlayerId == playerId)
            {
                SFSObject playerInfo = (SFSObject)user.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
                Int64 moneyInRoom = playerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
                if (raiseMoney > 0 && moneyInRoom == 0)
                {
                    // Indexer throws if the player has no position entry.
                    var playerPositionEntity = dicPlayerIdPosition[playerId];
                    game9KAnimation.ShowAllIn(playerPositionEntity.posSeat);
                }
            }
        }


        if (myPlayerId != playerId && mapUserOther.ContainsKey(playerId))
        {
            GameObject otherPlayer = mapUserOther[playerId];
            var playerController = otherPlayer.GetComponent<PlayerController>();
            playerController.stopCountDown(0);
        }

        // Refreshes money for every listed user, not only the bettor.
        updateMoneyUserOndeck(listPlayer);

        yield return new WaitForSecondsRealtime(1f);
    }

    public void endCircle()
    {
        StartCoroutine(endCircleRator());
    }

    /// <summary>
    /// Sweeps every round stack to the dealer and waits one second, but only if there were stacks.
    /// It then clears round state and adds the round total to the pot display and to pot. Example:
    /// pot 400 plus raises of 300 and 300 gives 1000.
    /// </summary>
    IEnumerator endCircleRator()
    {
        if (dicChipRaise.Count > 0)
        {
            List<GameObject> chips = new List<GameObject>();
            foreach (Int32 playerId in dicChipRaise.Keys)
            {
                chips.Add(dicChipRaise[playerId].gameObject);
            }
            chip9KManager.onMoveToDealerList(chipDealer, chips);
            yield return new WaitForSecondsRealtime(1f);
        }
        dicChipRaise.Clear();
        SlidingNumber slidingNumber = panelPot.GetComponent<SlidingNumber>();
        slidingNumber.AddToNumber(totalRaiseMoney);
        pot += totalRaiseMoney;

        maxRaise = 0;
        totalRaiseMoney = 0;
        // Resetting the minimum to 0 lets the next round's first raise start from zero.
        SliderMoneyRaise.minValue = 0;
    }
    #endregion bet -----------------------------------------------------------

    #region finish -----------------------------------------------------------
    public void finishGame(Int32 winner, Int64 winMoney, SFSArray cardsForUser, SFSArray moneyRefund, List<User> listPlayer)
    {
        StartCoroutine(finishRator(winner, winMoney, cardsForUser, moneyRefund, listPlayer));
    }

    /// <summary>
    /// Reveals the other players' cards, pays the winner and any refunds from the dealer, refreshes
    /// money, shows the win or lose effects, and zeroes the pot display.
    /// </summary>
    IEnumerator finishRator(Int32 winner, Int64 winMoney, SFSArray cardsForUser, SFSArray moneyRefund, List<User> listPlayer)
    {
        for (Int32 i = 0; i < cardsForUser.Size(); i++)
        {
            SFSObject data = (SFSObject)cardsForUser.GetSFSObject(i);
            Int32 playerId = data.GetInt("playerId");
            Int32 userId = data.GetInt("userId");
            SFSArray cards = (SFSArray)data.GetSFSArray("cards");
            Int32[] cardIndexes = CommonUtils.getIntArray(cards);
            // Own cards are already face up, so only other players' cards are revealed.
            if (playerId == myPlayerId)
            {
                continue;
            }

            Vector3 posCardOther = getPosCardByPlayerId(playerId);
            distributeCard2.xoeBaiCardOther(playerId, new List<Int32>(cardIndexes), true);

        }

        List<Vector3> listPosDes = new List<Vector3>();
        List<Int64> listMoney = new List<Int64>();

        // winner arrives as a user id. An unknown id gives -1, and the position lookup then falls
        // back to seat 0, the local seat.
        Int32 winnerPlayerId = getPlayerIdByUserId(winner);
        Vector3 posWinner = getPosPlayerByPlayerId(winnerPlayerId);
        listPosDes.Add(posWinner);
        listMoney.Add(winMoney);
        // Each refund adds one destination and one amount, keeping the two lists parallel, with
        // the winner at index 0.
        for (Int32 i = 0; i < moneyRefund.Size(); i++)
        {
            SFSObject data = (SFSObject)moneyRefund.GetSFSObject(i);
            Int32 playerId = data.GetInt("playerId");
            Int32 userId = data.GetInt("userId");
            Int64 money = data.GetLong("money");
            listPosDes.Add(getPosPlayerByPlayerId(playerId));
            listMoney.Add(money);
        }
        chip9KManager.onPayBackChip(chipDealer, listPosDes, listMoney);

        updateMoneyUserOndeck(listPlayer);

        Int32 playerIdWinner = getPlayerIdByUserId(winner);
        Vector3 posPlayerWin = posWinner + DeltaPosWinner;
        // The win or lose banner is only shown when the local player took part in the hand; the
        // winner marker shows either way.
        if (myPlayerId == playerIdWinner)
        {
            if (isMePlay)
            {
                game9KAnimation.ShowChipFall(Vector3.zero);
                game9KAnimation.showWin(Vector3.zero);
            }

        }
        else
        {
            if (isMePlay)
            {
                game9KAnimation.showLose(Vector3.zero);
            }
        }

        game9KAnimation.showWinner(posPlayerWin);

        SlidingNumber slidingNumber = panelPot.GetComponent<SlidingNumber>();
        // Only the display is zeroed here; the pot field is reset by the next startReset.
        slidingNumber.SetNumber(0f);

        yield return new WaitForEndOfFrame();

    }
    #endregion finish -----------------------------------------------------------

    #region betting -------------------------------------------------------------------
    /// <summary>
    /// Sets the slider to one ante, capped at MyMoney. With an ante of 100 and 60 left, it sets 60.
    /// Unity's Slider also clamps the value to its own min and max.
    /// </summary>
    public void RaiseMin()
    {
        float minMoneyRaise = betMoneyRoom;
        if (minMoneyRaise > MyMoney)
        {
            minMoneyRaise = MyMoney;
        }
        SliderMoneyRaise.value = minMoneyRaise;
    }
    /// <summary>
    /// Two antes, capped at MyMoney.
    /// </summary>
    public void RaiseDouble()
    {
        float minMoneyRaise = (float)betMoneyRoom * 2;
        if (minMoneyRaise > MyMoney)
        {
            minMoneyRaise = MyMoney;
        }
        SliderMoneyRaise.value = minMoneyRaise;
    }
    /// <summary>
    /// Uses pot, which holds antes and closed rounds but not the stacks of the round still open.
    /// </summary>
    public void RaisePot()
    {
        float minMoneyRaise = pot;
        if (minMoneyRaise > MyMoney)
        {
            minMoneyRaise = MyMoney;
        }
        SliderMoneyRaise.value = minMoneyRaise;
    }
    /// <summary>
    /// Puts the whole local money on the slider.
    /// </summary>
    public void RaiseAllIn()
    {
        float minMoneyRaise = MyMoney;
        SliderMoneyRaise.value = minMoneyRaise;
    }
    /// <summary>
    /// Reads the named toggle rather than the passed flag. Turning any auto toggle off sets myAuto
    /// back to AUTO_NOT, whatever another toggle shows.
    /// </summary>
    public void AutoFold(Boolean valueChange)
    {
        Toggle tAutoFold = panelToggleButtonLeft.transform.Find("ToggleFold").gameObject.GetComponent<Toggle>();
        if (tAutoFold.isOn)
        {
            myAuto = AUTO_FOLD;
        }
        else
        {
            myAuto = AUTO_NOT;
        }
    }
    public void AutoCall(Boolean valueChange)
    {
        Toggle tAutoCall = panelToggleButtonLeft.transform.Find("ToggleCall").gameObject.GetComponent<Toggle>();
        if (tAutoCall.isOn)
        {
            myAuto = AUTO_CALL;
        }
        else
        {
            myAuto = AUTO_NOT;
        }
    }
    public void AutoAllIn(Boolean valueChange)
    {
        Toggle tAutoAllIn = panelToggleButtonLeft.transform.Find("ToggleAllIn").gameObject.GetComponent<Toggle>();
        if (tAutoAllIn.isOn)
        {
            myAuto = AUTO_ALL_IN;
        }
        else
        {
            myAuto = AUTO_NOT;
        }
    }
    #endregion betting -------------------------------------------------------------------

    #region tip -------------------------------------------------------------------

    /// <summary>
    /// Animates a tip from the given player's seat and refreshes the local money from the passed
    /// user.
    /// </summary>
    public void sendTip(Int32 playerId, Int64 money, User me)
    {
        StartCoroutine(tip(playerId, money));
        updateMyMoney(me);
    }

    /// <summary>
    /// Plays the chip-move sound for half a second; also used by the debug key.
    /// </summary>
    IEnumerator tipSound()
    {
        game9KSound.startSoundMoveChip();
        yield return new WaitForSecondsRealtime(0.5f);
        game9KSound.stopSoundAction();
    }
    /// <summary>
    /// The tip chip is created at the tipper's seat, sent to PosTipDealer, and destroyed after half
    /// a second; the pot is not touched.
    /// </summary>
    IEnumerator tip(Int32 playerId, Int64 money)
    {
        Vector3 posPlayer = getPosPlayerByPlayerId(playerId);
        GameObject chipParent = chip9KManager.onCreateAndChip(money, posPlayer);

        chip9KManager.onMoveChip(chipParent, PosTipDealer, money);

        yield return new WaitForSecondsRealtime(0.5f);
        Destroy(chipParent);
    }
    #endregion tip -------------------------------------------------------------------

    #region player -------------------------------------------------------------------

    /// <summary>
    /// Runs while accumulated deltaTime stays at or below three seconds, one step per fixed update.
    /// Each step moves from the fixed start point by at most time divided by deltaTime toward the
    /// target, and MoveTowards never passes the target.
    /// </summary>
    IEnumerator moveIconD(Vector3 from, Vector3 to)
    {
        if (!iconWinner.activeSelf)
        {
            iconWinner.SetActive(true);
        }
        float time = 0;
        while (time <= 3f)
        {
            time = time + Time.deltaTime;
            iconWinnerSpeed = time / Time.deltaTime;
            Vector3 nextPosition = Vector3.MoveTowards(from, to, iconWinnerSpeed);
            iconWinner.transform.position = nextPosition;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Updates the local avatar and slider maximum from the user's money in game; myMoney itself is
    /// not changed here.
    /// </summary>
    public void updateMyMoney(User playerSmartFox)
    {
        SFSObject playerInfo = (SFSObject)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
        Int64 moneyInRoom = playerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);

        PlayerController playerController = this.Player.GetComponent<PlayerController>();
        playerController.isMoneyInDeck = true;
        playerController.updateMoney(moneyInRoom);

        SliderMoneyRaise.maxValue = moneyInRoom;
    }
    /// <summary>
    /// For each user, the money in game goes to myMoney, the local avatar and the slider maximum
    /// for the local user, or to the cloned avatar of any other mapped user; unmapped users are
    /// skipped.
    /// </summary>
    public void updateMoneyUserOndeck(List<User> listPlayer)
    {
        foreach (User playerSmartFox in listPlayer)
        {
            SFSObject playerInfo = (SFSObject)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
            Int64 moneyInRoom = playerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
            if (playerSmartFox.IsItMe)
            {
                this.myMoney = moneyInRoom;
                PlayerController playerController = this.Player.GetComponent<PlayerController>();
                playerController.isMoneyInDeck = true;
                playerController.updateMoney(this.myMoney);

                SliderMoneyRaise.maxValue = this.myMoney;
            }
            else
            {
                if (mapUserOther.ContainsKey(playerSmartFox.PlayerId))
                {
                    GameObject mapPlayer = mapUserOther[playerSmartFox.PlayerId];
                    PlayerController playerController = mapPlayer.GetComponent<PlayerController>();
                    playerController.isMoneyInDeck = true;
                    playerController.updateMoney(moneyInRoom);
                }
            }
        }
    }

    /// <summary>
    /// Table setup; it must run before the hand methods. It picks the seat panel, registers the
    /// local player and user ids, maps seats relative to the local player, and clones an avatar for
    /// each other seated user. If me is not the local user, myPlayerId keeps its earlier value.
    /// </summary>
    public void viewUserOnDeck(User me, List<User> listPlayer)
    {
        if (TotalSeat == TABLE_5_SEAT)
        {
            panelSeat5.SetActive(true);
            panelSeat.SetActive(false);
        }
        else if (TotalSeat == TABLE_9_SEAT)
        {
            panelSeat5.SetActive(false);
            panelSeat.SetActive(true);
        }

        Boolean isPlayer = false;
        PlayerController playerController;
        if (me.IsItMe)
        {
            playerController = this.Player.GetComponent<PlayerController>();
            playerController.PlayerSmartFox = me;
            playerController.isMoneyInDeck = true;
            playerController.viewInfo();
            Player.SetActive(true);
            this.myPlayerId = me.PlayerId;
            // isPlayer false means the local user is only watching: the waiting animation starts
            // and other players' cards may be drawn below.
            isPlayer = ((SFSObject)me.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value).GetBool("isPlayer");
            this.myUserId = me.GetVariable("userId").GetIntValue();
            if (playerIdMapUserId.ContainsKey(me.PlayerId))
            {
                playerIdMapUserId[myPlayerId] = myUserId;
            }
            else
            {
                playerIdMapUserId.Add(myPlayerId, myUserId);
            }
            if (!isPlayer)
            {
                game9KAnimation.startWaiting();
            }
            chatController.addUserToDeck(me.Id, Player);
        }
        // Runs even when me is not the local user, using the current myPlayerId.
        changePlayerIdToSeatIndex(myPlayerId);

        //thu tu bi doi
        Dictionary<Vector3, List<Int32>> mapPosCard = new Dictionary<Vector3, List<Int32>>();
        for (Int32 i = 0; i < listPlayer.Count; i++)
        {
            User u = listPlayer[i];
            if (!u.IsItMe && playerIdMapSeatIndex.ContainsKey(u.PlayerId))
            {
                Int32 seatIndex = 0;
                playerIdMapSeatIndex.TryGetValue(u.PlayerId, out seatIndex);
                cloneViewOtherPlayer(seatIndex, u);
                Vector3 pos = getPosCardByPlayerId(u.PlayerId);

                // Three placeholder card slots per other player; mapPosCard is keyed by card
                // position, so two players sharing a position would make Add throw.
                List<Int32> cardInHand = new List<Int32>() { 0, 1, 2 };
                mapPosCard.Add(pos, cardInHand);

                Int32 userId = u.GetVariable("userId").GetIntValue();
                if (playerIdMapUserId.ContainsKey(u.PlayerId))
                {
                    playerIdMapUserId[u.PlayerId] = userId;
                }
                else
                {
                    playerIdMapUserId.Add(u.PlayerId, userId);
                }
            }
        }

        // Face-down cards for others are only drawn for a watcher, and only when more than one
        // other player is shown.
        if (!isPlayer && mapPosCard.Count > 1)
        {
            distributeCard2.animationCardOther(mapPosCard, false);
        }
    }


    /// <summary>
    /// Linear search of the player-to-user map; returns the first match, or -1 if none.
    /// </summary>
    public Int32 getPlayerIdByUserId(Int32 userId)
    {
        foreach (var entry in playerIdMapUserId)
        {
            if (entry.Value == userId)
            {
                return entry.Key;
            }
        }
        return -1;
    }
    /// <summary>
    /// Unknown ids return 0, the local seat.
    /// </summary>
    public Int32 getSeatIndexByPlayerId(Int32 playerId)
    {
        Int32 seatIndex = 0;
        playerIdMapSeatIndex.TryGetValue(playerId, out seatIndex);
        return seatIndex;
    }

    /// <summary>
    /// The local id gets seat 0, then the ids that follow it get seats 1 to TotalSeat-1, wrapping
    /// after TotalSeat. Example with 9 seats and local id 7: 8 gets seat 1, 9 seat 2, 1 seat 3, and
    /// so on up to 6 at seat 8. Each id's seat is set before its positions are computed, so the
    /// lookups resolve.
    /// </summary>
    private void changePlayerIdToSeatIndex(Int32 playerId)
    {
        playerIdMapSeatIndex[playerId] = 0; //0 la vi tri cua minh
        PlayerPositionEntity playerPositionEntity = new PlayerPositionEntity();
        playerPositionEntity.playerId = playerId;
        playerPositionEntity.isItMe = true;
        playerPositionEntity.posSeat = getPosPlayerByPlayerId(playerId);
        playerPositionEntity.posCard = getPosCardByPlayerId(playerId);
        playerPositionEntity.posChip = getPosChipByPlayerId(playerId);
        // An id that already has a position entry keeps its first computed positions.
        if (!dicPlayerIdPosition.ContainsKey(playerId))
        {
            dicPlayerIdPosition.Add(playerId, playerPositionEntity);
        }
        for (Int32 i = 1; i < TotalSeat; i++)
        {
            // Once the counter reaches TotalSeat it is reset so the pre-increment below yields 1.
            if (playerId == TotalSeat)
            {
                playerId = 0;
            }
            playerIdMapSeatIndex[++playerId] = i;
            playerPositionEntity = new PlayerPositionEntity();
            playerPositionEntity.playerId = playerId;
            playerPositionEntity.isItMe = false;
            playerPositionEntity.posSeat = getPosPlayerByPlayerId(playerId);
            playerPositionEntity.posCard = getPosCardByPlayerId(playerId);
            playerPositionEntity.posChip = getPosChipByPlayerId(playerId);
            if (!dicPlayerIdPosition.ContainsKey(playerId))
            {
                dicPlayerIdPosition.Add(playerId, playerPositionEntity);
            }
        }
        // Hands over the same dictionary, so later additions are seen by DistributeCard2.
        distributeCard2.DicPlayerIdPosition = dicPlayerIdPosition;
    }
    /// <summary>
    /// Seat indexes outside 0 to 8 return the zero vector. The 9-seat list is read before the
    /// 5-seat override, so it must hold the index either way. The avatar offset is subtracted, and
    /// z is flattened to 0.
    /// </summary>
    public Vector3 getPosPlayerBySeatIndex(Int32 seatIndex)
    {
        Vector3 pos = Vector3.zero;
        if (seatIndex >= 0 && seatIndex <= 8)
        {
            pos = listTransformSeat[seatIndex].position;
            if (TotalSeat == TABLE_5_SEAT)
            {
                pos = listTransformSeat5[seatIndex].position;
            }
            pos.y = pos.y - HiloUtils.Delta_Y_Avatar;
            pos.z = 0;
        }
        return pos;
    }
    /// <summary>
    /// Unmapped ids resolve to seat 0.
    /// </summary>
    public Vector3 getPosPlayerByPlayerId(Int32 playerId)
    {
        Int32 seatIndex = 0;
        playerIdMapSeatIndex.TryGetValue(playerId, out seatIndex);
        Vector3 pos = getPosPlayerBySeatIndex(seatIndex);
        return pos;
    }

    /// <summary>
    /// Clones an avatar only once per player id, places it at the seat, fills its info, registers
    /// it with chat, and hides that seat's empty placeholder.
    /// </summary>
    public void cloneViewOtherPlayer(Int32 indexSeat, User userOther)
    {
        if (!mapUserOther.ContainsKey(userOther.PlayerId))
        {
            GameObject otherPlayer = Instantiate(playerPrefab);
            otherPlayer.name = "player_other_" + userOther.Id;
            otherPlayer.transform.position = getPosPlayerBySeatIndex(indexSeat);
            otherPlayer.transform.localScale = HiloUtils.Scale_Player_Other;

            PlayerController playerController = otherPlayer.GetComponent<PlayerController>();
            playerController.IndexSeat = indexSeat;
            playerController.PlayerSmartFox = userOther;
            playerController.isMoneyInDeck = true;
            playerController.viewInfo();

            mapUserOther.Add(userOther.PlayerId, otherPlayer);
            chatController.addUserToDeck(userOther.Id, otherPlayer);
            if (TotalSeat == TABLE_5_SEAT)
            {
                listTransformSeat5[indexSeat].gameObject.SetActive(false);
            }
            else if (TotalSeat == TABLE_9_SEAT)
            {
                listTransformSeat[indexSeat].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the empty-seat placeholder again; the seat mapping and the cloned avatar are left as
    /// they are.
    /// </summary>
    public void UserExitRoom(Int32 playerId)
    {
        if (playerIdMapSeatIndex.ContainsKey(playerId))
        {
            Int32 indexSeat = playerIdMapSeatIndex[playerId];
            if (TotalSeat == TABLE_5_SEAT)
            {
                listTransformSeat5[indexSeat].gameObject.SetActive(true);
            }
            else if (TotalSeat == TABLE_9_SEAT)
            {
                listTransformSeat[indexSeat].gameObject.SetActive(true);
            }
        }
    }

    #endregion player -------------------------------------------------------------------

    #region chip-------------------------------------------------
    /// <summary>
    /// No range check: the 9-seat chip list is indexed first, then the 5-seat list when that table
    /// is active.
    /// </summary>
    public Vector3 getPosChipBySeatIndex(Int32 seatIndex)
    {
        Vector3 pos = listTransformChip[seatIndex].position;
        if (TotalSeat == TABLE_5_SEAT)
        {
            pos = listTransformChip5[seatIndex].position;
        }
        pos.z = 0;
        return pos;
    }
    /// <summary>
    /// Unmapped ids give the zero vector rather than seat 0, unlike getPosPlayerByPlayerId.
    /// </summary>
    public Vector3 getPosChipByPlayerId(Int32 playerId)
    {
        Vector3 pos = Vector3.zero;
        if (playerIdMapSeatIndex.ContainsKey(playerId))
        {
            Int32 seatIndex = playerIdMapSeatIndex[playerId];
            pos = getPosChipBySeatIndex(seatIndex);
        }
        return pos;
    }
    #endregion chip-------------------------------------------------

    #region card --------------------------------------------------
    /// <summary>
    /// Same pattern as the chip lookup: the 9-seat list is read first, then the 5-seat override,
    /// with z flattened to 0.
    /// </summary>
    public Vector3 getPosCardBySeatIndex(Int32 seatIndex)
    {
        Vector3 pos = listTransformCard[seatIndex].position;
        if (TotalSeat == TABLE_5_SEAT)
        {
            pos = listTransformCard5[seatIndex].position;
        }
        pos.z = 0;
        return pos;
    }
    /// <summary>
    /// Unmapped ids give the zero vector.
    /// </summary>
    public Vector3 getPosCardByPlayerId(Int32 playerId)
    {
        Vector3 pos = Vector3.zero;
        if (playerIdMapSeatIndex.ContainsKey(playerId))
        {
            Int32 seatIndex = playerIdMapSeatIndex[playerId];
            pos = getPosCardBySeatIndex(seatIndex);
        }
        return pos;
    }
    #endregion card --------------------------------------------------
}
