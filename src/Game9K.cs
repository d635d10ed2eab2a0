/*
 * Drives the client view of a betting card table: it seats players, animates antes, raises, folds
 * and payouts, and keeps the raise slider and action buttons in step with the server's turn
 * events. Server player ids are turned into local seat indexes by changePlayerIdToSeatIndex, with
 * the local user at seat 0, and the per-player position lookups go through that map. A hand runs
 * startGame, then beginStep plus follow, raiseMoney or cancel for each action, endCircle after
 * each betting round, and finishGame at the end. Raises build up in dicChipRaise, maxRaise and
 * totalRaiseMoney until endCircle moves them into pot.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Match;
using Sfs2X.Entities.Variables;
using Util = Sfs2X.Util;

[RequireComponent(typeof(DistributeCard))]
public class Game9K : MonoBehaviour
{
    public int betMoneyRoom;
    public GameObject Player;
    public GameObject playerPrefab;
    public GameObject iconWinner;
    public Slider SliderMoneyRaise;
    public Text TypeCards;
    public GameObject panelCardStack;
    public GameObject panelTypeCards;
    public GameObject panelSeat;
    public GameObject panelSeat5;
    public GameObject panelButtonLeft;
    public GameObject panelToggleButtonLeft;
    public GameObject panelButtonRight;
    public GameObject panelPot;
    public List<Transform> listTransformSeat;
    public List<Transform> listTransformChip;
    public List<Transform> listTransformCard;
    public List<Transform> listTransformSeat5;
    public List<Transform> listTransformChip5;
    public List<Transform> listTransformCard5;
    public ChatController chatController;
    public float iconWinnerSpeed = 0.5f;

    public Game9KSound game9KSound;

    private int myPlayerId;
    private int myUserId;
    private long myMoney;
    private bool isMePlay;
    private bool isMyTurn;
    //disable cả 3 để hiển thị hai nút Fold,Call,Raise
    private int myAuto;

    /// <summary>
    /// Starts at betMoneyRoom in startReset and grows by betMoneyRoom for each other seated player
    /// in startRator.
    /// </summary>
    private int totalBetChip;
    /// <summary>
    /// Largest total any single player has put in during the current betting round; beginStep uses
    /// it to work out the amount needed to call, and endCircleRator sets it back to 0.
    /// </summary>
    private long maxRaise;
    /// <summary>
    /// Sum of every follow and raise in the current betting round, added to pot and the pot display
    /// only when the round ends.
    /// </summary>
    private long totalRaiseMoney;
    /// <summary>
    /// Money already in the middle: antes plus completed betting rounds, but not raises from the
    /// round still in progress. RaisePot reads it.
    /// </summary>
    private long pot;
    /// <summary>
    /// Server player id to local seat index, with 0 always being the local user; filled by
    /// changePlayerIdToSeatIndex.
    /// </summary>
    private Dictionary<int, int> playerIdMapSeatIndex;
    private Dictionary<int, int> playerIdMapUserId;
    private Dictionary<int, GameObject> mapUserOther;
    private Dictionary<int, PlayerPositionEntity> dicPlayerIdPosition;

    private List<Vector3> listPosOther;
    /// <summary>
    /// Where the dealer icon was last placed, so the next hand can animate it from there; starts at
    /// the origin.
    /// </summary>
    private Vector3 lastPosD;
    /// <summary>
    /// Ids that ante and get cards this hand, with the others in listPlayer order followed by the
    /// local player last.
    /// </summary>
    private List<int> listPlayerIdChipMove;

    /// <summary>
    /// Empty object whose position is the point that chips fly to and are paid back from.
    /// </summary>
    private GameObject chipDealer;
    /// <summary>
    /// Chips each player has put out in the current betting round, keyed by player id; cleared in
    /// endCircleRator.
    /// </summary>
    private Dictionary<int, ParentChip> dicChipRaise;

    private DistributeCard distributeCard;
    private Chip9kManager chip9KManager;
    private Game9KAnimation game9KAnimation;

    private const int TABLE_5_SEAT = 5;
    private const int TABLE_9_SEAT = 9;
    /// <summary>
    /// Chooses between the 5-seat and 9-seat panels and transform lists in every seat, chip and
    /// card lookup.
    /// </summary>
    public int TotalSeat = TABLE_9_SEAT;
    public Vector3 PosChipDealer = new Vector3(0, 3, 0);
    public Vector3 PosTipDealer = new Vector3(0, 4.5f, 0);
    public Vector3 DeltaPosCardMe = new Vector3(-1, 1, 0);
    public Vector3 DeltaPosCardOther = new Vector3(-1, 1, 0);
    public Vector3 DeltaPosWinner = new Vector3(-1, 1, 0);
    public Vector3 DeltaPosIconD = new Vector3(1, -2, 0);
    /// <summary>
    /// Left at its default of 0, meaning no auto action, so beginStep shows the action buttons.
    /// </summary>
    public int AUTO_NOT;
    public int AUTO_FOLD = 1;
    public int AUTO_CALL = 2;
    public int AUTO_ALL_IN = 3;

    public Dictionary<int, GameObject> MapUserOther
    {
        get { return this.mapUserOther; }
        set { this.mapUserOther = value; }
    }
    public Dictionary<int, int> PlayerIdMapUserId
    {
        get { return this.playerIdMapUserId; }
        set { this.playerIdMapUserId = value; }
    }
    public int MyPlayerId
    {
        get { return this.myPlayerId; }
    }
    public bool IsMePlay
    {
        get { return this.isMePlay; }
        set { isMePlay = value; }
    }
    public long MyMoney
    {
        get { return this.myMoney; }
    }
    public int MyAuto
    {
        get { return this.myAuto; }
    }
    public bool IsMyTurn
    {
        get { return this.isMyTurn; }
        set { this.isMyTurn = value; }
    }
    public long MaxRaiseMoney
    {
        get { return this.maxRaise; }
    }

    /// <summary>
    /// Builds the maps before any other method uses them, and caches the sibling components;
    /// DistributeCard is required on the same object, while the other two are fetched without that
    /// guarantee.
    /// </summary>
    void Awake()
    {
        this.playerIdMapSeatIndex = new Dictionary<int, int>();
        this.playerIdMapUserId = new Dictionary<int, int>();
        this.mapUserOther = new Dictionary<int, GameObject>();
        this.listPosOther = new List<Vector3>();
        lastPosD = new Vector3();
        this.listPlayerIdChipMove = new List<int>();
        this.dicChipRaise = new Dictionary<int, ParentChip>();
        this.dicPlayerIdPosition = new Dictionary<int, PlayerPositionEntity>();
        this.distributeCard = this.GetComponent<DistributeCard>();
        this.chip9KManager = this.GetComponent<Chip9kManager>();
        this.game9KAnimation = this.GetComponent<Game9KAnimation>();
        this.panelTypeCards.SetActive(false);
        // The card-type panel stays hidden from startReset until DistributeCard raises its
        // Distributed event after the dealing animation.
        this.distributeCard.Distributed += new CardEventHandler(this.DistributeCard_Distributed);
    }

    private void DistributeCard_Distributed(object sender, CardEventArgs e)
    {
        this.panelTypeCards.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {
        // Created in Start and not Awake, so it exists before startGame first resets it through
        // ResetDealer.
        chipDealer = new GameObject();
        chipDealer.transform.position = PosChipDealer;
        // isMyTurn is still false here, so the toggle panel is shown and the action buttons are
        // hidden.
        switchPanelButtonLeft();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// playerIdD is the player who gets the dealer icon; myCardIndex and typeCard describe the
    /// local player's hand.
    /// </summary>
    public void startGame(int playerIdD,List<int> myCardIndex, List<User> listPlayer, string typeCard)
    {
        StartCoroutine(startRator(playerIdD,myCardIndex,listPlayer, typeCard));
    }

    public void receiveCard()
    {
        
    }

    /// <summary>
    /// Puts per-hand state back to its starting values and undims every player before the ante and
    /// deal animations start.
    /// </summary>
    private void startReset()
    {
        this.distributeCard.Reset();
        this.panelTypeCards.SetActive(false);
        this.game9KAnimation.showStart(Vector3.zero);
        this.isMePlay = true;
        this.totalRaiseMoney = 0;
        SliderMoneyRaise.value = 0;
        ToggleButtonLeftOff();
        this.chip9KManager.ResetDealer(chipDealer);
        this.totalBetChip = this.betMoneyRoom;
        // pot holds one ante here for the local player; startRator adds one ante for each other
        // seated player. Example: with an ante of 100 and 3 others, pot ends at 400.
        this.pot = this.betMoneyRoom;
        this.listPosOther.Clear();
        this.listPlayerIdChipMove.Clear();

        //undim color
        PlayerController pc = this.Player.GetComponent<PlayerController>();
        pc.onUnDimPlayer();
        foreach (KeyValuePair<int, GameObject> playerItem in this.mapUserOther)
        {
            GameObject playerClone = playerItem.Value;
            PlayerController otherPc = playerClone.GetComponent<PlayerController>();
            otherPc.onUnDimPlayer();
        }
    }

    /// <summary>
    /// Moves the dealer icon first, waits one second, then collects the other players who take part
    /// and starts the ante-and-deal coroutine.
    /// </summary>
    private IEnumerator startRator(int playerIdD,List<int> myCardIndex, List<User> listPlayer, string typeCard)
    {
        startReset();

        // Throws if playerIdD has no entry, so viewUserOnDeck must have run
        // changePlayerIdToSeatIndex first.
        Vector3 posWinnerD = this.dicPlayerIdPosition[playerIdD].posSeat;
        posWinnerD += this.DeltaPosIconD;
        //Player Me
        if (myPlayerId == playerIdD)
        {
            // Extra offset applied when the local player holds the dealer icon.
            posWinnerD += new Vector3(0.3f, 0.2f, 0);
        }
        StartCoroutine(this.moveIconD(this.lastPosD,posWinnerD));
        this.lastPosD = posWinnerD;
        yield return new WaitForSecondsRealtime(1f);
        
        // Only players whose id has a seat mapping and who are not the local user ante here; the
        // local player is added after the loop.
        for (int i = 0; i < listPlayer.Count; i++)
        {
            User player = listPlayer[i];
            if (!player.IsItMe && playerIdMapSeatIndex.ContainsKey(player.PlayerId))
            {
                Vector3 posPlayer = this.getPosPlayerByPlayerId(player.PlayerId);
                this.listPosOther.Add(posPlayer + this.DeltaPosCardOther);
                listPlayerIdChipMove.Add(player.PlayerId);
                totalBetChip += betMoneyRoom;
                pot += betMoneyRoom;
            }
        }
        //Add me Player Id
        listPlayerIdChipMove.Add(myPlayerId);
        // Started and not awaited, so startRator's own half-second wait does not hold up the chip
        // animation.
        StartCoroutine(this.MoveChipToDealerAndDistributeCard(listPlayerIdChipMove, myCardIndex, listPlayer, typeCard));
        yield return new WaitForSecondsRealtime(0.5f);
    }
    /// <summary>
    /// Tung chip
    /// </summary>
    /// <returns></returns>
    private IEnumerator MoveChipToDealerAndDistributeCard(List<int> listPlayerIdChipMove,List<int> myCardIndex, List<User> listPlayer, string typeCard)
    {
        List<GameObject> chips = new List<GameObject>();
        long totalBetMoney = 0;
        // Each participant gets a chip stack of betMoneyRoom at their avatar, which then moves to
        // their chip spot; totalBetMoney ends as ante times player count, which matches pot from
        // startRator.
        foreach (int playerId in listPlayerIdChipMove)
        {
            Vector3 posPlayer = this.getPosPlayerByPlayerId(playerId);
            GameObject chipParent = chip9KManager.onCreateAndChip(betMoneyRoom, posPlayer);
            totalBetMoney+=betMoneyRoom;
            chipParent.name = "ChipNear" + playerId;
            chips.Add(chipParent);
            Vector3 posChip = this.getPosChipByPlayerId(playerId);
            chip9KManager.onMoveChip(chipParent, posChip,betMoneyRoom);
        }
        // Balances are refreshed while the chips are still in flight, after the server has already
        // deducted the antes.
        updateMoneyUserOndeck(listPlayer);
        yield return new WaitForSecondsRealtime(1.0f);
        
        // After one second every ante stack moves to chipDealer together and the pot display is
        // set to the same sum.
        chip9KManager.onMoveToDealerList(chipDealer, chips);
        SlidingNumber slidingNumber = this.panelPot.GetComponent<SlidingNumber>();
        slidingNumber.SetNumber(totalBetMoney);
        yield return new WaitForSecondsRealtime(2f);
        this.game9KAnimation.runDealer();

        // Cards are dealt to the same list of ids that anted, in that order; the Distributed event
        // that follows shows the card-type panel.
        this.distributeCard.animationDistributeCard(myCardIndex, this.listPlayerIdChipMove, this.panelCardStack);
        this.TypeCards.text = typeCard;
    }

    /// <summary>
    /// Starts a turn countdown for playerId; for the local player it also sets the call amount as
    /// the slider minimum and shows the action buttons unless an auto action is on.
    /// </summary>
    public void beginStep(User playerSmartFox, int playerId, int time)
    {
        if (myPlayerId == playerId)
        {
            SFSObject mySFSObject = (SFSObject)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
            long myMoney = mySFSObject.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
            // Local variable that hides the myMoney field; it reads the balance straight from the
            // user variable.
            long moneyChip = MaxRaiseMoney;
            //đã raise
            if (dicChipRaise.ContainsKey(playerId))
            {
                //số tiền sẽ là max - số tiền đã raise được
                moneyChip = MaxRaiseMoney - dicChipRaise[playerId].money;
            }
            // Clamped to the range 0 to the player's money. Example: maxRaise 500, already put in
            // 200, balance 250 gives 300, which is then lowered to 250.
            if (moneyChip < 0)
            {
                moneyChip = 0;
            }
            //không đủ tiền
            else if (moneyChip > myMoney)
            {
                moneyChip = myMoney;
            }

            this.SliderMoneyRaise.minValue = moneyChip;
            this.isMyTurn = true;

            // With an auto toggle on, the toggle panel stays visible and the buttons stay hidden.
            if (this.myAuto == AUTO_NOT)
            {
                switchPanelButtonLeft();
            }
            //Player Me
            PlayerController pc = this.Player.GetComponent<PlayerController>();
            // The countdown runs two seconds shorter than the server's turn time.
            pc.loadCountDown(time - 2);
            pc.RotateAvatar();
        }
        else
        {
            // When the turn passes to someone else, the local action buttons are swapped back for
            // the toggles.
            if (isMyTurn)
            {
                isMyTurn = false;
                this.switchPanelButtonLeft();
            }
            GameObject playerClone = null;
            if (mapUserOther.TryGetValue(playerId, out playerClone))
            {
                PlayerController pc = playerClone.GetComponent<PlayerController>();
                pc.loadCountDown(time - 2);
                pc.RotateAvatar();
            }
        }
    }

    /// <summary>
    /// Turns off every Toggle under the panel; each child must carry a Toggle component.
    /// </summary>
    public void ToggleButtonLeftOff()
    {
        for (var i = 0; i < this.panelToggleButtonLeft.transform.childCount; i++)
        {
            Toggle child = this.panelToggleButtonLeft.transform.GetChild(i).GetComponent<Toggle>();
            child.isOn = false;
        }
    }

    /// <summary>
    /// Action buttons and auto toggles are shown in turn, never both at once.
    /// </summary>
    public void switchPanelButtonLeft()
    {
        this.panelButtonLeft.SetActive(isMyTurn);
        this.panelButtonRight.SetActive(IsMyTurn);
        this.panelToggleButtonLeft.SetActive(!isMyTurn);
    }

    /// <summary>
    /// Handles a call; it shares raiseMoneyRator with raiseMoney, so chips, maxRaise and balances
    /// are updated the same way.
    /// </summary>
    public void follow(int playerId, int userId,long raiseMoney, List<User> listPlayer)
    {
        this.totalRaiseMoney += raiseMoney;
        this.StartCoroutine(this.raiseMoneyRator(playerId, userId, raiseMoney, listPlayer));

        if (this.myPlayerId != playerId && this.mapUserOther.ContainsKey(playerId))
        {
            GameObject userOther = this.mapUserOther[playerId];
            PlayerController pc = userOther.GetComponent<PlayerController>();
            pc.stopCountDown(0);
        }
    }

    /// <summary>
    /// Dims the folding player and lays down their cards; for other players it also stops their
    /// countdown.
    /// </summary>
    public void cancel(int playerId, int userId)
    {
        if (this.myPlayerId != playerId && this.mapUserOther.ContainsKey(playerId))
        {
            GameObject userOther = this.mapUserOther[playerId];
            PlayerController pc = userOther.GetComponent<PlayerController>();
            pc.stopCountDown(0);
            pc.onDimPlayer();
        }
        else if (myPlayerId == playerId)
        {
            PlayerController pc = this.Player.GetComponent<PlayerController>();
            pc.onDimPlayer();
        }

        this.distributeCard.FoldCards(playerId);
    }

    public void raiseMoney(int playerId,int userId,long raiseMoney, List<User> listPlayer)
    {
        totalRaiseMoney += raiseMoney;
        this.StartCoroutine(this.raiseMoneyRator(playerId, userId, raiseMoney, listPlayer));
    }

    /// <summary>
    /// Adds raiseMoney to the player's stack for this round, creating the stack on their first bet,
    /// moves it to their chip spot, and flags an all-in when the server balance reaches zero.
    /// </summary>
    private IEnumerator raiseMoneyRator(int playerId, int userId, long raiseMoney, List<User> listPlayer)
    {
        Vector3 posPlayer = this.getPosPlayerByPlayerId(playerId);
        ParentChip parentChip = new ParentChip();
        GameObject parentObject = new GameObject();
        // An existing stack gets new chips added to its own object; the entry is removed here and
        // added again below so that Add does not throw on a duplicate key.
        if (dicChipRaise.ContainsKey(playerId))
        {
            parentChip = dicChipRaise[playerId];
            parentObject = parentChip.gameObject;
            parentObject = chip9KManager.onCreateAndChip(raiseMoney,posPlayer,parentObject);
            //remove old Id
            dicChipRaise.Remove(playerId);
            parentChip.money += raiseMoney;
        }
        else
        {
            parentObject.name = "ChipParent" + playerId;
            parentObject = chip9KManager.onCreateAndChip(raiseMoney, posPlayer);
            parentChip.money = raiseMoney;
        }
        //so sánh max
        if (maxRaise < parentChip.money)
        {
            maxRaise = parentChip.money;
        }
        
        parentChip.gameObject = parentObject;
        // parentChip.money now holds the player's total for the round, which is the value compared
        // with maxRaise above.
        dicChipRaise.Add(playerId, parentChip);

        Vector3 posChip = this.getPosChipByPlayerId(playerId);
        chip9KManager.onMoveChipRaise(parentChip, posChip, raiseMoney);

        // A positive raise that leaves the server balance at exactly 0 counts as all-in and plays
        // the all-in effect at the player's seat.
        foreach (User user in listPlayer)
        {
            if (user.PlayerId == playerId)
            {
                SFSObject playerInfo = (SFSObject)user.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
                long userMoney = playerInfo.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);
                //All in
                if (raiseMoney > 0 && userMoney == 0)
                {
                    PlayerPositionEntity posPlayerAllIn = this.dicPlayerIdPosition[playerId];
                    this.game9KAnimation.ShowAllIn(posPlayerAllIn.posSeat);
                }
            }
        }
        if (this.myPlayerId != playerId && this.mapUserOther.ContainsKey(playerId))
        {
            GameObject userOther = this.mapUserOther[playerId];
            PlayerController pc = userOther.GetComponent<PlayerController>();
            pc.stopCountDown(0);
        }
        //Update money
        updateMoneyUserOndeck(listPlayer);
        yield return new WaitForSecondsRealtime(1f);
    }

    public void endCircle()
    {
        this.StartCoroutine(this.endCircleRator());
    }

    /// <summary>
    /// Gathers every stack from this betting round onto chipDealer, then moves the round total into
    /// pot and clears the round state.
    /// </summary>
    private IEnumerator endCircleRator()
    {
        //list đang raise chip
        if (dicChipRaise.Count > 0)
        {
            List<GameObject> chips = new List<GameObject>();
            foreach (int playerId in dicChipRaise.Keys)
            {
                chips.Add(dicChipRaise[playerId].gameObject);    
            }
            chip9KManager.onMoveToDealerList(chipDealer, chips);
            yield return new WaitForSecondsRealtime(1f);
        }
        // Cleared after the move, so the next round starts with no stacks and each first bet
        // creates a new one.
        dicChipRaise.Clear();
        //Slidding Pot
        SlidingNumber slidingNumber = this.panelPot.GetComponent<SlidingNumber>();
        // The display is increased by the round total while pot gets the same amount, keeping the
        // two in step.
        slidingNumber.AddToNumber(totalRaiseMoney);
        this.pot += totalRaiseMoney;
        // With maxRaise at 0 the next beginStep works out a call of 0.
        maxRaise = 0;
        this.totalRaiseMoney = 0;

        this.SliderMoneyRaise.minValue = 0;
    }

    public void finishGame(int winner, long winMoney, SFSArray cardsForUser, SFSArray moneyRefund, List<User> listPlayer)
    {
        this.StartCoroutine(this.finishRator(winner, winMoney, cardsForUser, moneyRefund, listPlayer));
    }

    /// <summary>
    /// Shows other players' cards, pays the pot to the winner and any refunds, updates balances and
    /// plays the win or lose effect for the local player.
    /// </summary>
    private IEnumerator finishRator(int winner, long winMoney, SFSArray cardsForUser, SFSArray moneyRefund, List<User> listPlayer)
    {
        //Xoe cards
        for (int i = 0; i < cardsForUser.Size(); i++)
        {
            SFSObject itemCards = (SFSObject)cardsForUser.GetSFSObject(i);
            int playerId = itemCards.GetInt("playerId");
            int userId = itemCards.GetInt("userId");
            int[] cards = CommonUtils.getIntArray((SFSArray)itemCards.GetSFSArray("cards"));
            // The local player's own cards are skipped here.
            if (playerId == myPlayerId)
            {
                continue;
            }
            this.distributeCard.xoeBaiCardOther(playerId,new List<int>(cards),true);
        }
        //Chip move to Winner and refund
        List<Vector3> listPosDes = new List<Vector3>();
        List<long> listMoney = new List<long>();

        // winner arrives as a user id; an unknown id gives -1, which has no seat mapping and so
        // falls back to the seat 0 position.
        int winnerPlayerId = getPlayerIdByUserId(winner);
        Vector3 posWinner = getPosPlayerByPlayerId(winnerPlayerId);
        listPosDes.Add(posWinner);
        listMoney.Add(winMoney);
        // listPosDes and listMoney are parallel: index 0 is the winner and winMoney, and each
        // refund follows in array order.
        for (int i = 0; i < moneyRefund.Size(); i++)
        {
            SFSObject itemCards = (SFSObject)moneyRefund.GetSFSObject(i);
            int playerId = itemCards.GetInt("playerId");
            int userId = itemCards.GetInt("userId");
            long money = itemCards.GetLong("money");
            listPosDes.Add(getPosPlayerByPlayerId(playerId));
            listMoney.Add(money);
        }
        chip9KManager.onPayBackChip(chipDealer, listPosDes, listMoney);

        //Update money
        updateMoneyUserOndeck(listPlayer);

        int playerIdWinner = getPlayerIdByUserId(winner);
        Vector3 posPlayerWin = posWinner+DeltaPosWinner;
        
        // Win and lose effects play only when the local user took part in the hand; the winner
        // marker at the winner's seat plays either way.
        if (myPlayerId == playerIdWinner)
        {
            if (isMePlay)
            {
                this.game9KAnimation.ShowChipFall(Vector3.zero);
                this.game9KAnimation.showWin(Vector3.zero);
            }
        }
        else
        {
            if (isMePlay)
            {
                this.game9KAnimation.showLose(Vector3.zero);
            }
        }
        this.game9KAnimation.showWinner(posPlayerWin);
        
        //Slide Pot = 0
        SlidingNumber slidingNumber = this.panelPot.GetComponent<SlidingNumber>();
        // Only the display goes back to 0; the pot field is reset by startReset at the next hand.
        slidingNumber.SetNumber(0);

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Preset raise buttons set the slider value to a fixed amount, capped at the local balance;
    /// the slider's own min and max still bound the result.
    /// </summary>
    public void RaiseMin()
    {
        float sliderValue = betMoneyRoom;
        if(sliderValue > MyMoney)
        {
            sliderValue = MyMoney;
        }
        this.SliderMoneyRaise.value = sliderValue;
    }

    public void RaiseDouble()
    {
        float sliderValue = betMoneyRoom * 2;
        if (sliderValue > MyMoney)
        {
            sliderValue = MyMoney;
        }
        this.SliderMoneyRaise.value = sliderValue;
    }

    /// <summary>
    /// Uses pot, which leaves out raises from the current betting round.
    /// </summary>
    public void RaisePot()
    {
        float sliderValue = pot;
        if (sliderValue > MyMoney)
        {
            sliderValue = MyMoney;
        }
        this.SliderMoneyRaise.value = sliderValue;
    }

    public void RaiseAllIn()
    {
        float sliderValue = MyMoney;
        this.SliderMoneyRaise.value = sliderValue;
    }

    /// <summary>
    /// Each auto toggle reads its own named child; turning any one off sets myAuto back to
    /// AUTO_NOT, even if another toggle is still on.
    /// </summary>
    public void AutoFold(bool valueChange)
    {
        Toggle toggleObject = this.panelToggleButtonLeft.transform.Find("ToggleFold").gameObject.GetComponent<Toggle>();
        if (toggleObject.isOn)
        {
            myAuto = AUTO_FOLD;
        }
        else
        {
            myAuto = AUTO_NOT;
        }
    }

    public void AutoCall(bool valueChange)
    {
        Toggle toggleObject = this.panelToggleButtonLeft.transform.Find("ToggleCall").gameObject.GetComponent<Toggle>();
        if (toggleObject.isOn)
        {
            myAuto = AUTO_CALL;
        }
        else
        {
            myAuto = AUTO_NOT;
        }
    }

    public void AutoAllIn(bool valueChange)
    {
        Toggle toggleObject = this.panelToggleButtonLeft.transform.Find("ToggleAllIn").gameObject.GetComponent<Toggle>();
        if (toggleObject.isOn)
        {
            myAuto = AUTO_ALL_IN;
        }
        else
        {
            myAuto = AUTO_NOT;
        }
    }

    /// <summary>
    /// The chip animation and the balance refresh run at the same time; the balance comes from the
    /// server user variable.
    /// </summary>
    public void sendTip(int playerId, long money, User me)
    {
        StartCoroutine(tip(playerId, money));

        this.updateMyMoney(me);
    }

    /// <summary>
    /// Plays the chip-move sound for half a second.
    /// </summary>
    private IEnumerator tipSound()
    {
        game9KSound.startSoundMoveChip();
        yield return new WaitForSecondsRealtime(0.5f);
        game9KSound.stopSoundAction();
    }

    /// <summary>
    /// Moves a chip stack of the tip amount from the player to PosTipDealer and destroys it after
    /// half a second.
    /// </summary>
    private IEnumerator tip(int playerId, long money)
    {
        Vector3 posPlayer = this.getPosPlayerByPlayerId(playerId);
        GameObject chipParent = chip9KManager.onCreateAndChip(money, posPlayer);
        chip9KManager.onMoveChip(chipParent,PosTipDealer,money);
        yield return new WaitForSecondsRealtime(0.5f);
        Destroy(chipParent);
    }

    //di chuyen icon winner
    private IEnumerator moveIconD(Vector3 from, Vector3 to)
    {
        // The icon is hidden until the first hand, so it is turned on here.
        if (!iconWinner.activeSelf)
        {
            iconWinner.SetActive(true);
        }
        // Runs for about three seconds of accumulated deltaTime, setting the position every fixed
        // update.
        var time = 0f;
        while (time <= 3f)
        {
            time += Time.deltaTime;
            // Overwrites the public iconWinnerSpeed field; on the first pass time equals one
            // deltaTime, so the value is 1, and it grows by about 1 each pass.
            this.iconWinnerSpeed = time / Time.deltaTime;
            // Measured from the fixed from point each pass, so the icon sits iconWinnerSpeed units
            // along the path and stops at to once that reaches the distance.
            var nextPosition = Vector3.MoveTowards(from, to, this.iconWinnerSpeed);
            iconWinner.transform.position = nextPosition;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Refreshes the local avatar balance and slider maximum, but leaves the myMoney field, which
    /// the Raise presets clamp against, to updateMoneyUserOndeck.
    /// </summary>
    public void updateMyMoney(User playerSmartFox)
    {
        SFSObject playerConfigIngame = (SFSObject)playerSmartFox.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
        long playerMoney = playerConfigIngame.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);

        PlayerController playerController = Player.GetComponent<PlayerController>();
        playerController.isMoneyInDeck = true;
        playerController.updateMoney(playerMoney);
        this.SliderMoneyRaise.maxValue = playerMoney;
    }

    /// <summary>
    /// Reads each user's in-game balance from their player info variable; other users without a
    /// created view are skipped.
    /// </summary>
    public void updateMoneyUserOndeck(List<User> listPlayer)
    {
        foreach (User user in listPlayer)
        {
            SFSObject playerConfigIngame = (SFSObject)user.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
            long playerMoney = playerConfigIngame.GetLong(ConstantData.USER_VARIABLE_PLAYER_INFO_MONEY_INGAME);

            // For the local user, the myMoney field and the slider maximum are updated as well as
            // the avatar.
            if (user.IsItMe)
            {
                myMoney = playerMoney;
                PlayerController pc = Player.GetComponent<PlayerController>();
                pc.isMoneyInDeck = true;
                pc.updateMoney(myMoney);
                this.SliderMoneyRaise.maxValue = myMoney;
            }
            else if (this.mapUserOther.ContainsKey(user.PlayerId))
            {
                GameObject clone = this.mapUserOther[user.PlayerId];
                PlayerController pc = clone.GetComponent<PlayerController>();
                pc.isMoneyInDeck = true;
                pc.updateMoney(playerMoney);
            }
        }
    }


    /// <summary>
    /// Chooses the seat panel, sets up the local player, maps seats around them, creates views for
    /// other seated users and records each user id.
    /// </summary>
    public void viewUserOnDeck(User me, List<User> listPlayer)
    {
        if (this.TotalSeat == TABLE_5_SEAT)
        {
            this.panelSeat5.SetActive(true);
            this.panelSeat.SetActive(false);
        }
            
        else if (this.TotalSeat == TABLE_9_SEAT)
        {
            this.panelSeat5.SetActive(false);
            this.panelSeat.SetActive(true);
        }
        
        // Stays false unless the local user is in the list and the server marks them as a player;
        // false leads to the waiting effect and the spectator card animation below.
        bool isPlayer = false;

        PlayerController pc;

        //view user me
        if (me.IsItMe)
        {
            //Player Me
            Player.GetComponent<PlayerController>().PlayerSmartFox = me;
            //cho biết lúc view là việc đang trong ván
            pc = Player.GetComponent<PlayerController>();
            pc.isMoneyInDeck = true;
            pc.viewInfo();
            Player.SetActive(true);

            this.myPlayerId = me.PlayerId;
            SFSObject configUserIngame = (SFSObject)me.GetVariable(ConstantData.USER_VARIABLE_PLAYER_INFO).Value;
            // Read from the player info object, while userId comes from a separate user variable.
            isPlayer = configUserIngame.GetBool("isPlayer");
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
                //Effect waitting
                this.game9KAnimation.startWaiting();
            }
            
            //Add chat name
            this.chatController.addUserToDeck(me.Id, Player);
        }
        //change playerId -> to seatIndex
        changePlayerIdToSeatIndex(myPlayerId);

        // Keyed by card position, so each seat adds one entry; every entry holds the same three
        // card slots.
        Dictionary<Vector3,List<int>> dicDealerXoeBai = new Dictionary<Vector3, List<int>>();
        //OtherPlayer
        for (int i = 0; i < listPlayer.Count; i++)
        {
            User player = listPlayer[i];
            if (!player.IsItMe && playerIdMapSeatIndex.ContainsKey(player.PlayerId))
            {
                int seatIndex = 0;
                playerIdMapSeatIndex.TryGetValue(player.PlayerId, out seatIndex);
                this.cloneViewOtherPlayer(seatIndex, player);

                #region dealerXoeBaiChoPlayer
                Vector3 posPlayer = this.getPosCardByPlayerId(player.PlayerId);
                List<int> defaultCard = new List<int>() {0,1,2};
                dicDealerXoeBai.Add(posPlayer,defaultCard);
                #endregion

                int userId = player.GetVariable("userId").GetIntValue();
                if (playerIdMapUserId.ContainsKey(player.PlayerId))
                {
                    playerIdMapUserId[player.PlayerId] = userId;
                }
                else
                {
                    playerIdMapUserId.Add(player.PlayerId, userId);
                }
            }
        }
        // Only spectators see cards fanned at the other seats, and only when more than one other
        // player is seated.
        if (!isPlayer)
        {
            if (dicDealerXoeBai.Count > 1)
            {
                this.distributeCard.animationCardOther(dicDealerXoeBai, false);
            }
        }
    }

    /// <summary>
    /// Linear reverse lookup that returns the first player id mapped to userId, or -1 when none is.
    /// </summary>
    public int getPlayerIdByUserId(int userId)
    {
        foreach (int key in playerIdMapUserId.Keys)
        {
            if (playerIdMapUserId[key] == userId)
                return key;
        }
        return -1;
    }

    /// <summary>
    /// Unknown ids return 0, the local player's seat.
    /// </summary>
    public int getSeatIndexByPlayerId(int playerId)
    {
        int seatIndex = 0;
        playerIdMapSeatIndex.TryGetValue(playerId, out seatIndex);
        return seatIndex;
    }

    /// <summary>
    /// The local id gets seat 0 and the following ids get seats 1 and up, wrapping from TotalSeat
    /// back to 1. Example: with 9 seats and local id 7, ids 8 and 9 get seats 1 and 2, then ids 1
    /// to 6 get seats 3 to 8.
    /// </summary>
    private void changePlayerIdToSeatIndex(int playerId)
    {
        //Player Me
        playerIdMapSeatIndex[playerId] = 0;
        PlayerPositionEntity posObject = new PlayerPositionEntity();
        posObject.playerId = playerId;
        posObject.isItMe = true;
        posObject.posSeat = getPosPlayerByPlayerId(playerId);
        posObject.posCard = getPosCardByPlayerId(playerId);
        posObject.posChip = getPosChipByPlayerId(playerId);
        // Existing position entries are kept, so only the first mapping of each id fills
        // dicPlayerIdPosition.
        if (!dicPlayerIdPosition.ContainsKey(playerId))
        {
            dicPlayerIdPosition.Add(playerId, posObject);
        }
        //Player Other
        for (int i = 1; i < this.TotalSeat; i++)
        {
            // Wraps before the increment, so ids run from 1 to TotalSeat and never reach 0.
            if (playerId == this.TotalSeat)
            {
                playerId = 0;
            }
            playerIdMapSeatIndex[++playerId] = i;
            posObject = new PlayerPositionEntity();
            posObject.playerId = playerId;
            posObject.isItMe = false;
            posObject.posSeat = getPosPlayerByPlayerId(playerId);
            posObject.posCard = getPosCardByPlayerId(playerId);
            posObject.posChip = getPosChipByPlayerId(playerId);
            if (!dicPlayerIdPosition.ContainsKey(playerId))
            {
                dicPlayerIdPosition.Add(playerId, posObject);
            }
        }

        // Shares the same dictionary instance with DistributeCard for card placement.
        this.distributeCard.DicPlayerIdPosition = dicPlayerIdPosition;
    }

    /// <summary>
    /// Seat positions are lowered by the avatar offset and flattened to z 0; indexes outside 0 to 8
    /// give the origin.
    /// </summary>
    public Vector3 getPosPlayerBySeatIndex(int seatIndex)
    {
        Vector3 pos = Vector3.zero;
        if (seatIndex >= 0 && seatIndex <= 8)
        {
            pos = listTransformSeat[seatIndex].position;
            // The 9-seat list is read first even on 5-seat tables, so it must also contain that
            // index.
            if (this.TotalSeat == TABLE_5_SEAT)
            {
                pos = listTransformSeat5[seatIndex].position;
            }

            pos.y -= HiloUtils.Delta_Y_Avatar;
            pos.z = 0;
        }
        return pos;
    }

    /// <summary>
    /// Ids without a mapping fall back to seat 0, the local player's position.
    /// </summary>
    public Vector3 getPosPlayerByPlayerId(int playerId)
    {
        int seatIndex = 0;
        playerIdMapSeatIndex.TryGetValue(playerId, out seatIndex);
        Vector3 pos = getPosPlayerBySeatIndex(seatIndex);

        return pos;
    }
    
    /// <summary>
    /// Creates each other player's avatar once per player id, hiding the empty-seat marker at that
    /// index; repeat calls for a known id do nothing.
    /// </summary>
    public void cloneViewOtherPlayer(int indexSeat, User userOther)
    {
        if (!mapUserOther.ContainsKey(userOther.PlayerId))
        {
            GameObject clone = Instantiate(playerPrefab);
            clone.name = "player_other_" + userOther.Id;
            clone.transform.position = getPosPlayerBySeatIndex(indexSeat);
            clone.transform.localScale = HiloUtils.Scale_Player_Other;
            PlayerController pc = clone.GetComponent<PlayerController>();
            pc.IndexSeat = indexSeat;
            pc.PlayerSmartFox = userOther;
            pc.isMoneyInDeck = true;
            pc.viewInfo();

            mapUserOther.Add(userOther.PlayerId, clone);
            //Add chat name
            this.chatController.addUserToDeck(userOther.Id, clone);
            
            if (this.TotalSeat == TABLE_5_SEAT)
            {
                this.listTransformSeat5[indexSeat].gameObject.SetActive(false);
            }
            else if (this.TotalSeat == TABLE_9_SEAT)
            {
                this.listTransformSeat[indexSeat].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the empty-seat marker again for a mapped id; the avatar stored in mapUserOther is not
    /// touched here.
    /// </summary>
    public void UserExitRoom(int playerId)
    {
        if (this.playerIdMapSeatIndex.ContainsKey(playerId))
        {
            int seatIndex = playerIdMapSeatIndex[playerId];
            if (this.TotalSeat == TABLE_5_SEAT)
            {
                this.listTransformSeat5[seatIndex].gameObject.SetActive(true);
            }
            else if (this.TotalSeat == TABLE_9_SEAT)
            {
                this.listTransformSeat[seatIndex].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// As with seats, the 9-seat list is indexed first, then replaced on 5-seat tables.
    /// </summary>
    public Vector3 getPosChipBySeatIndex(int seatIndex)
    {
        Vector3 pos = listTransformChip[seatIndex].position;
        if (this.TotalSeat == TABLE_5_SEAT)
        {
            pos = listTransformChip5[seatIndex].position;
        }
        pos.z = 0;
        return pos;
    }

    /// <summary>
    /// Unmapped ids give the origin rather than seat 0's spot.
    /// </summary>
    public Vector3 getPosChipByPlayerId(int playerId)
    {
        Vector3 pos = Vector3.zero;
        if (playerIdMapSeatIndex.ContainsKey(playerId))
        {
            int seatIndex = playerIdMapSeatIndex[playerId];
            pos = getPosChipBySeatIndex(seatIndex);
        }

        return pos;
    }

    /// <summary>
    /// Card spots follow the same 9-seat then 5-seat lookup, flattened to z 0.
    /// </summary>
    public Vector3 getPosCardBySeatIndex(int seatIndex)
    {
        Vector3 pos = listTransformCard[seatIndex].position;
        if (this.TotalSeat == TABLE_5_SEAT)
        {
            pos = listTransformCard5[seatIndex].position;
        }

        pos.z = 0;
        return pos;
    }

    /// <summary>
    /// Unmapped ids give the origin.
    /// </summary>
    public Vector3 getPosCardByPlayerId(int playerId)
    {
        Vector3 pos = Vector3.zero;
        if (playerIdMapSeatIndex.ContainsKey(playerId))
        {
            int seatIndex = playerIdMapSeatIndex[playerId];
            pos = getPosCardBySeatIndex(seatIndex);
        }

        return pos;
    }
}
