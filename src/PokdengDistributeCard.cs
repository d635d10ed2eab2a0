/*
 * Drives the card-table visuals for a two-card dealing game from one scene component. It deals
 * animated cards from a fixed spawn point to the local player's stack and to each other seat, adds
 * a third card, reveals hands, and shows point, hand-type and result badges. Public entry methods
 * start coroutines that create stack prefabs under trash. Other seats' stacks are registered by
 * player id in mapPlayerIdCardStack, and later methods find stacks through that map or through
 * stackCardMe. Per-player card counts come in through setCountCardUser and decide where badges go
 * and what the two- and three-card checks return. Both deal entry methods call Reset first,
 * because the deal coroutines register stacks with Dictionary.Add and would throw on ids left from
 * the last hand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PokdengDistributeCard : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so other scripts reach the most recently awakened component through this
    /// field; nothing in this class clears it.
    /// </summary>
    public static PokdengDistributeCard Instance;
    /// <summary>
    /// Parent for every stack created here; Reset destroys all of its children, so anything
    /// parented under it lasts only until the next Reset.
    /// </summary>
    public GameObject trash;
    public GameObject cardPrefab;
    public AnimationCurve scaleCurve;
    public GameObject cardStackPrefab;
    public GameObject pointCardPrefab;
    public GameObject pok8Prefab;
    public GameObject pok9Prefab;
    public GameObject faceCardPrefab;
    public GameObject threeofakindPrefab;
    public GameObject straightflushPrefab;
    public GameObject xCountChipPrefab;
    public GameObject youWinPrefab;
    public GameObject youLosePrefab;
    public GameObject youDrawPrefab;
    /// <summary>
    /// Its startDistributeCard, stopDistributeCard and startDistributeCardOneShot calls bracket the
    /// deal animations in this class.
    /// </summary>
    public ShanCarderController shanCarderController;
    /// <summary>
    /// Has two meanings. In the MoveTowards flights it is the distance moved per physics step. In
    /// animationOneCardNew it scales the time parameter, so with 0.2 a curved flight lasts about
    /// five seconds of physics steps.
    /// </summary>
    public float speedMove = 0.2f;
    /// <summary>
    /// Distance per physics step when a whole stack is moved in the show-hand coroutines, and
    /// per-step scale change when the stack is only rescaled.
    /// </summary>
    public float speedMoveCardStack = 0.3f;
    /// <summary>
    /// Pause between consecutive dealt cards; the new deal also waits it once more after the last
    /// card before revealing.
    /// </summary>
    public float timedeltaCard = 0.05f;
    /// <summary>
    /// World scale of the local player's stack; local child scales are divided by it, as in the
    /// card scale set during the new deal.
    /// </summary>
    public Vector3 scaleCardMe = new Vector3(2, 2, 1);
    public Vector3 scaleOtherFaceUp = new Vector3(1, 1, 1);
    /// <summary>
    /// Scale of an opponent's face-down stack, and the starting world size of every dealt card in
    /// the new deal flow.
    /// </summary>
    public Vector3 scaleOtherFaceDown = new Vector3(0.7f, 0.7f, 1);
    /// <summary>
    /// Badge scale for the local player's point or hand-type view, larger than the 1.5 used for
    /// other seats.
    /// </summary>
    Vector3 scalePointMe = new Vector3(2.5f, 2.5f, 1);
    /// <summary>
    /// Cards dealt to each seat in the opening deal; with 3 other seats the deal loops (3 + 1) * 2
    /// = 8 times.
    /// </summary>
    private int cardPerUser = 2;
    /// <summary>
    /// Holds the opening-deal coroutine; animationDistributeCard only starts a deal while it is
    /// null, and only Reset sets it back to null.
    /// </summary>
    IEnumerator ienumeratorDistributeCard;

    /// <summary>
    /// Flying card copies, destroyed by clearCardTrash and Reset. animationOneCardNew adds the card
    /// it moves, so in the new flow this list also holds children of the dealt stacks.
    /// </summary>
    private List<GameObject> listCardTrash;
    /// <summary>
    /// The local player's stack, created by the deal coroutines or by onDrawShowCardMe; the
    /// third-card methods read it directly, so they need it to exist.
    /// </summary>
    private GameObject stackCardMe;
    private List<GameObject> listStackCardOther;
    /// <summary>
    /// Other seats' stacks by player id. A deal fills this with Add, so ids must be unique per
    /// hand, and only Reset clears it.
    /// </summary>
    private Dictionary<int, GameObject> mapPlayerIdCardStack;
    /// <summary>
    /// Card count per player as last passed to setCountCardUser; the animations here never change
    /// it.
    /// </summary>
    private Dictionary<int, int> mapUserCountCard;
    /// <summary>
    /// Win, lose, draw and multiplier objects, kept only so Reset can destroy them.
    /// </summary>
    private List<GameObject> listAnimaWinLose = new List<GameObject>();
    /// <summary>
    /// At most one point or hand-type badge per player id; viewPointCard creates it only when
    /// absent, and updatePointCard replaces or refreshes it.
    /// </summary>
    private Dictionary<int, GameObject> mapPlayerPointView = new Dictionary<int, GameObject>();
    /// <summary>
    /// Seconds waited after a reveal before a coroutine goes on to mark the deal done or update the
    /// point badge.
    /// </summary>
    private float timeAnimaShowCard = 1;
    /// <summary>
    /// Spawn point of every flying card, and the origin that flight progress is measured from.
    /// </summary>
    private Vector3 posCreateCard = new Vector3(0, 5f, 0);
    /// <summary>
    /// False while a deal coroutine runs; it becomes true only after the reveal wait at the end of
    /// a deal.
    /// </summary>
    private bool isDistributeDone = false;
    // Start is called before the first frame update
    void Start() {
        // The collections are created here, not in Awake, so public methods that use them, Reset
        // included, expect Start to have run.
        listCardTrash = new List<GameObject>();
        listStackCardOther = new List<GameObject>();
        mapPlayerIdCardStack = new Dictionary<int, GameObject>();
        mapUserCountCard = new Dictionary<int, int>();
    }

    // Update is called once per frame
    void Update() {
    }

    public float TimeAnimaShowCard {
        get {
            return timeAnimaShowCard;
        }

        set {
            timeAnimaShowCard = value;
        }
    }

    public bool IsDistributeDone {
        get {
            return isDistributeDone;
        }

        set {
            isDistributeDone = value;
        }
    }

    public GameObject StackCardMe {
        get {
            return stackCardMe;
        }

        set {
            stackCardMe = value;
        }
    }

    public List<GameObject> ListStackCardOther {
        get {
            return listStackCardOther;
        }

        set {
            listStackCardOther = value;
        }
    }

    private void Awake() {
        Instance = this;
    }

    /// <summary>
    /// True when no registered player has more than two cards; an empty map also gives true.
    /// Example: counts {1:2, 2:3} give false because player 2 has 3.
    /// </summary>
    public bool isAllUser2Card() {
        foreach(int keyMap in mapUserCountCard.Keys) {
            if(mapUserCountCard[keyMap] > 2) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True unless some non-dealer has exactly two cards; the dealer's own count is ignored.
    /// Example with dealer 1: {1:2, 2:3, 3:3} gives true and {1:3, 2:2} gives false, while a count
    /// of 0 or 1 does not block it.
    /// </summary>
    public bool isAllUser3Card(int playerIdDealer) {
        foreach (int keyMap in mapUserCountCard.Keys) {
            if(keyMap != playerIdDealer) {
                if(mapUserCountCard[keyMap] == 2) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// chia moi
    /// </summary>
    /// <param name="listIndexCardMe"></param>
    /// <param name="posMe"></param>
    /// <param name="listPosOther"></param>
    /// <param name="listPlayerId"></param>
    public void animationDistributeCard(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId) {
        Debug.Log("call chia bai");
        // A call made while a deal is recorded does nothing. The field stays set after the
        // coroutine ends, so the next deal through this method only starts after Reset has run.
        if (ienumeratorDistributeCard == null) {
            // Clears the previous hand before the coroutine registers new stacks, so the Add calls
            // do not meet old ids.
            Reset();
            ienumeratorDistributeCard = animationStackCard(listIndexCardMe, posMe, listPosOther, listPlayerId);
            StartCoroutine(ienumeratorDistributeCard);
        }
    }

    public void animationDistributeCardNew(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId) {
        // Unlike animationDistributeCard, this always resets and starts a deal; it replaces the
        // recorded coroutine without stopping one that is already running.
        Reset();
        ienumeratorDistributeCard = animationStackCardNew(listIndexCardMe, posMe, listPosOther, listPlayerId);
        StartCoroutine(ienumeratorDistributeCard);
    }

    /// <summary>
    /// xem ai thang ai thua
    /// </summary>
    /// <param name="posView"></param>
    /// <param name="isMe"></param>
    public void viewYouWin(Vector3 posView, bool isMe) {
        GameObject objYouWin = Instantiate(youWinPrefab);
        listAnimaWinLose.Add(objYouWin);
        // The badge sits 2 units above the given seat position; Vector3 is a struct, so the
        // caller's vector is unchanged.
        posView.y += 2;
        objYouWin.transform.position = posView;
        objYouWin.transform.localScale = new Vector3(2, 2, 1);
    }

    public void viewYouLose(Vector3 posView, int playerId, bool isMe) {
        GameObject objYouLose = Instantiate(youLosePrefab);
        listAnimaWinLose.Add(objYouLose);
        posView.y += 2;
        objYouLose.transform.position = posView;
        objYouLose.transform.localScale = new Vector3(2, 2, 1);
        // Only another seat's registered stack is dimmed here; the local stack is dimmed by
        // viewMeLose.
        if (mapPlayerIdCardStack.ContainsKey(playerId)) {
            GameObject cardStack = mapPlayerIdCardStack[playerId];
            for (int i = 0; i < cardStack.transform.childCount; i++) {
                CardModel cardModel = cardStack.transform.GetChild(i).GetComponent<CardModel>();
                // Each child card is passed true; a stack with no children is left as it is.
                cardModel.changeColorCard(true);
            }
        }
    }

    public void viewYouDraw(Vector3 posView, bool isMe) {
        Debug.Log(posView);
        GameObject objYouDraw = Instantiate(youDrawPrefab);
        listAnimaWinLose.Add(objYouDraw);
        posView.y += 2;
        objYouDraw.transform.position = posView;
        objYouDraw.transform.localScale = new Vector3(2, 2, 1);
    }

    public void viewMeLose() {
        if(stackCardMe != null) {
            for (int i = 0; i < stackCardMe.transform.childCount; i++) {
                CardModel cardModel = stackCardMe.transform.GetChild(i).GetComponent<CardModel>();
                cardModel.changeColorCard(true);
            }
        }
    }

    /// <summary>
    /// xem tien thang x2 x3 ...
    /// </summary>
    /// <param name="posView"></param>
    /// <param name="isMe"></param>
    /// <param name="xCount"></param>
    public void viewXCountChip(Vector3 posView, bool isMe, int xCount) {
        // A multiplier of 1 or less shows nothing. For example, xCount 3 creates one chip placed 2
        // right and 2 up from posView.
        if (xCount > 1) {
            GameObject xCountChip = Instantiate(xCountChipPrefab);
            listAnimaWinLose.Add(xCountChip);
            ShanXCountChip shanXCountChip = xCountChip.GetComponent<ShanXCountChip>();
            shanXCountChip.setXCountChipView(xCount);
            posView.x += 2;
            posView.y += 2;
            xCountChip.transform.position = posView;
        }
    }

    /// <summary>
    /// xem diem
    /// </summary>
    /// <param name="posView"></param>
    /// <param name="pointCard"></param>
    /// <param name="isMe"></param>
    public void viewPointCard(Vector3 posView, int pointCard, bool isMe, int playerId, string typeCard) {
        // Runs once per player per hand: an existing badge, or a position at the world origin,
        // makes the call do nothing. Later changes go through updatePointCard.
        if (!mapPlayerPointView.ContainsKey(playerId) && posView != Vector3.zero) {
            Vector3 scaleView = new Vector3(1.5f, 1.5f, 1);
            // No badge is made unless the seat has a stack: stackCardMe for the local player, a
            // registered stack for anyone else.
            if (isMe) {
                if (stackCardMe == null) {
                    return;
                }
            } else {
                if(!mapPlayerIdCardStack.ContainsKey(playerId)) {
                    return;
                }
            }
            bool isPointCard = false;
            GameObject objPoint = null;
           
            // The type string picks the prefab. Any other string, null included, falls back to the
            // numeric point prefab, and only that prefab gets its number set.
            if(typeCard == "POK8") {
                objPoint = Instantiate(pok8Prefab);
                objPoint.name = "pok8";
            }else if (typeCard == "POK9") {
                objPoint = Instantiate(pok9Prefab);
                objPoint.name = "pok9";
            } else if (typeCard == "TRIBLE_ROYAL") {
                objPoint = Instantiate(faceCardPrefab);
                objPoint.name = "facecard";
            } else if (typeCard == "TRIBLE") {
                objPoint = Instantiate(threeofakindPrefab);
                objPoint.name = "threeofakind";
            } else if (typeCard == "STRAGIHT_FLUSH") {
                objPoint = Instantiate(straightflushPrefab);
                objPoint.name = "straightflush";
            } else {
                objPoint = Instantiate(pointCardPrefab);
                objPoint.name = "point";
                isPointCard = true;
            }
            // The local badge is moved below the hand according to its card count and uses the
            // larger scale; other seats keep posView and scale 1.5.
            if (isMe) {
                posView = getPosViewPointMe(posView, playerId);
                scaleView = scalePointMe;
            } 
            objPoint.transform.position = posView;
            objPoint.transform.localScale = scaleView;
            if (isPointCard) {
                PokdengPointCardController pokdengPointCardController = objPoint.GetComponent<PokdengPointCardController>();
                pokdengPointCardController.viewPointCard(pointCard);
            }
            // Registered only after every check has passed, so a call that was skipped can be made
            // again later.
            mapPlayerPointView.Add(playerId, objPoint);
        }
    }

    /// <summary>
    /// Moves the local badge 2 down, then right by an amount set by the player's recorded card
    /// count: 2 cards +0.5, 3 cards none, 4 cards +2.9, 5 cards +3.4. Example: (1, 0, 0) with 4
    /// cards becomes (3.9, -2, 0). With no recorded count, the position comes back unchanged.
    /// </summary>
    private Vector3 getPosViewPointMe(Vector3 posView, int playerId) {
        if (mapUserCountCard.ContainsKey(playerId)) {
            posView.y -= 2;
            int countCard = mapUserCountCard[playerId];
            if(countCard == 2) {
                posView.x += 0.5f;
            }else if(countCard == 3) {

            }else if(countCard == 4) {
                posView.x += 2.9f;
            }else if(countCard == 5) {
                posView.x += 3.4f;
            }
        }

        return posView;
    }

    /// <summary>
    /// Only rewrites the number on an existing badge; if there is no badge, the call is ignored.
    /// </summary>
    public void updatePointCard(int playerId, int pointCard) {
        if (mapPlayerPointView.ContainsKey(playerId)) {
            GameObject objPoint = mapPlayerPointView[playerId];
            PokdengPointCardController pokdengPointCardController = objPoint.GetComponent<PokdengPointCardController>();
            pokdengPointCardController.viewPointCard(pointCard);
        }
    }

    /// <summary>
    /// Acts only when a badge already exists. For a hand type it destroys the old badge and builds
    /// the matching prefab, always at the local player's scale and offset from getPosViewPointMe.
    /// For any other type it keeps the object, moves it and sets the number.
    /// </summary>
    public void updatePointCard(int playerId, int pointCard, Vector3 posViewPoint, string typeCard) {
        if (mapPlayerPointView.ContainsKey(playerId)) {
            if (typeCard == "POK8") {
                GameObject objPoint = mapPlayerPointView[playerId];
                // The old entry is removed before Add, so the id can be registered again without a
                // duplicate-key exception.
                Destroy(objPoint);
                mapPlayerPointView.Remove(playerId);
                objPoint = Instantiate(pok8Prefab);
                objPoint.name = "pok8";
                Vector3 scaleView = scalePointMe;
                posViewPoint = getPosViewPointMe(posViewPoint, playerId);
                objPoint.transform.position = posViewPoint;
                objPoint.transform.localScale = scaleView;
                mapPlayerPointView.Add(playerId, objPoint);
            } else if (typeCard == "POK9") {
                GameObject objPoint = mapPlayerPointView[playerId];
                Destroy(objPoint);
                mapPlayerPointView.Remove(playerId);
                objPoint = Instantiate(pok9Prefab);
                objPoint.name = "pok9";
                Vector3 scaleView = scalePointMe;
                posViewPoint = getPosViewPointMe(posViewPoint, playerId);
                objPoint.transform.position = posViewPoint;
                objPoint.transform.localScale = scaleView;
                mapPlayerPointView.Add(playerId, objPoint);
            } else if (typeCard == "TRIBLE_ROYAL") {
                GameObject objPoint = mapPlayerPointView[playerId];
                Destroy(objPoint);
                mapPlayerPointView.Remove(playerId);
                objPoint = Instantiate(faceCardPrefab);
                objPoint.name = "facecard";
                Vector3 scaleView = scalePointMe;
                posViewPoint = getPosViewPointMe(posViewPoint, playerId);
                objPoint.transform.position = posViewPoint;
                objPoint.transform.localScale = scaleView;
                mapPlayerPointView.Add(playerId, objPoint);
            } else if (typeCard == "TRIBLE") {
                GameObject objPoint = mapPlayerPointView[playerId];
                Destroy(objPoint);
                mapPlayerPointView.Remove(playerId);
                objPoint = Instantiate(threeofakindPrefab);
                objPoint.name = "threeofakind";
                Vector3 scaleView = scalePointMe;
                posViewPoint = getPosViewPointMe(posViewPoint, playerId);
                objPoint.transform.position = posViewPoint;
                objPoint.transform.localScale = scaleView;
                mapPlayerPointView.Add(playerId, objPoint);
            } else if (typeCard == "STRAGIHT_FLUSH") {
                GameObject objPoint = mapPlayerPointView[playerId];
                Destroy(objPoint);
                mapPlayerPointView.Remove(playerId);
                objPoint = Instantiate(straightflushPrefab);
                objPoint.name = "straightflush";
                Vector3 scaleView = scalePointMe;
                posViewPoint = getPosViewPointMe(posViewPoint, playerId);
                objPoint.transform.position = posViewPoint;
                objPoint.transform.localScale = scaleView;
                mapPlayerPointView.Add(playerId, objPoint);
            } else {
                // Numeric case: it reads PokdengPointCardController, so the stored badge has to be
                // the point prefab.
                GameObject objPoint = mapPlayerPointView[playerId];
                posViewPoint = getPosViewPointMe(posViewPoint, playerId);
                objPoint.transform.position = posViewPoint;
                PokdengPointCardController pokdengPointCardController = objPoint.GetComponent<PokdengPointCardController>();
                pokdengPointCardController.viewPointCard(pointCard);
            }
        }
    }

    //chia xoe bai vao
    //thay doi chia bai
    IEnumerator animationStackCardNew(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId) {
        ShanAudioManager.Instance.startSoundActionDisCards();
        isDistributeDone = false;
        // The local stack gets its card indices face up before any card flies; the prefab needs at
        // least as many children as listIndexCardMe has entries.
        stackCardMe = Instantiate(cardStackPrefab);
        stackCardMe.transform.parent = trash.transform;
        stackCardMe.transform.position = posMe;
        stackCardMe.transform.localScale = scaleCardMe;
        stackCardMe.GetComponent<Animator>().enabled = false;
        int count = 0;
        foreach (int cardIndex in listIndexCardMe) {
            CardModel cardModel = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModel.cardIndex = cardIndex;
            cardModel.isFaceUp = true;
            count++;
        }

        int countIndex = 0;
        foreach (Vector3 posOther in listPosOther) {
            GameObject stackOther = Instantiate(cardStackPrefab);
            stackOther.transform.parent = trash.transform;
            stackOther.transform.position = posOther;
            stackOther.transform.localScale = scaleOtherFaceDown;
            // The Animator stays off during the deal; animaOneMoreCardOtherNew or animaShowCardNew
            // enable it on this stack later.
            stackOther.GetComponent<Animator>().enabled = false;
            listStackCardOther.Add(stackOther);
            // listPlayerId is read in step with listPosOther, so it needs at least as many
            // entries, and a repeated id makes Add throw.
            mapPlayerIdCardStack.Add(listPlayerId[countIndex], stackOther);
            countIndex++;
        }
        // Waits for the end of the frame after creating the stacks, then reads their child
        // positions as flight targets.
        yield return new WaitForEndOfFrame();
        int totalUser = listPosOther.Count + 1;
        int totalCard = totalUser * cardPerUser;

        shanCarderController.startDistributeCard();
        // Round-robin deal: card2Player picks the seat and cardCount picks the card slot. With 3
        // other seats, i 0-2 give each other seat slot 0, i 3 gives the local player slot 0, i 4-6
        // give the others slot 1, and i 7 gives the local slot 1. The local player always comes
        // last in a round.
        for (int i = 0; i < totalCard; i++) {
            int card2Player = i % totalUser;
            int cardCount = (i / totalUser);
            Vector3 posDes = posMe;
            Vector3 scaleDes = scaleCardMe;
            if (card2Player < listPosOther.Count) {
                posDes = listPosOther[card2Player];
                scaleDes = new Vector3(1, 1, 1);
                GameObject objStackOther = listStackCardOther[card2Player];
                GameObject cardChildStack = objStackOther.transform.GetChild(cardCount).gameObject;
                posDes = cardChildStack.transform.position;//vi kia no di chuyen nen phai lay vi tri the do
                // Slot 0 tilts to -10 degrees and later slots to +10; animationOneCardNew applies
                // the tilt gradually.
                float angle = -10;
                if (cardCount > 0) {
                    angle *= -1;
                }
                // The card goes to the spawn point only after its resting position is saved in
                // posDes. Its renderer is switched on so it shows in flight.
                cardChildStack.transform.position = posCreateCard;
                cardChildStack.GetComponent<SpriteRenderer>().enabled = true;
                cardChildStack.transform.localScale = scaleOtherFaceDown;
                // A stack placed exactly at the world origin gets no flight, so its card stays at
                // the spawn point.
                if (objStackOther.transform.position != Vector3.zero) {
                    StartCoroutine(animationOneCardNew(cardChildStack, posDes, scaleDes, angle));
                }
            } else {
                GameObject cardChildStack = stackCardMe.transform.GetChild(cardCount).gameObject;
                posDes = cardChildStack.transform.position;
                scaleDes = new Vector3(1, 1, 1);
                float angle = -10;
                if (cardCount > 0) {
                    angle *= -1;
                }
                cardChildStack.transform.position = posCreateCard;
                cardChildStack.GetComponent<SpriteRenderer>().enabled = true;
                // The local card scale is divided by the stack's scale so the card starts at the
                // same world size as an opponent's card. With scaleCardMe (2,2,1) this is (0.35,
                // 0.35, 1); the card then grows to local (1,1,1), which is world size 2.
                cardChildStack.transform.localScale = new Vector3( scaleOtherFaceDown.x / stackCardMe.transform.localScale.x, scaleOtherFaceDown.y / stackCardMe.transform.localScale.y, 1);
                if (stackCardMe.transform.position != Vector3.zero) {
                    StartCoroutine(animationOneCardNew(cardChildStack, posDes, scaleDes, angle));
                }
            }
            // Flights run in parallel; this wait only staggers their starts.
            yield return new WaitForSeconds(timedeltaCard);
        }
        yield return new WaitForSeconds(timedeltaCard);
        shanCarderController.stopDistributeCard();
        ShanAudioManager.Instance.stopSoundAction();

        // The reveal comes one delay after the last flight is launched; it does not wait for the
        // flights to land.
        stackCardMe.GetComponent<Animator>().enabled = true;
        ShanStackCardNewController shanStackCardNewController = stackCardMe.GetComponent<ShanStackCardNewController>();
        shanStackCardNewController.onShow2Card();
        yield return new WaitForSeconds(timeAnimaShowCard);
        // Set only after waiting timeAnimaShowCard from the reveal, so anything polling
        // IsDistributeDone waits through it.
        isDistributeDone = true;
    }

    /// <summary>
    /// Older deal: plain copies fly to each seat, then every copy is destroyed and real stacks are
    /// created at the seats, each starting its own animation.
    /// </summary>
    IEnumerator animationStackCard(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId) {
        ShanAudioManager.Instance.startSoundActionDisCards();
        isDistributeDone = false;
        int totalUser = listPosOther.Count + 1;
        int totalCard = totalUser * cardPerUser;
        int countUserMe = 0;

        shanCarderController.startDistributeCard();
        for (int i = 0; i < totalCard; i++) {
            Vector3 posDes = posMe;
            Vector3 scaleDes = scaleCardMe;
            int card2Player = i % totalUser;
            int cardIndex = -1;
            if (card2Player < listPosOther.Count) {
                posDes = listPosOther[card2Player];
                scaleDes = scaleOtherFaceDown;
                // Nothing waits for this flight; the copy is listed in listCardTrash so
                // clearCardTrash below removes it.
                StartCoroutine(animationOneCard(posDes, scaleDes, false));
            } else {
                // countUserMe moves through listIndexCardMe once per local round, so that list
                // needs at least cardPerUser entries.
                cardIndex = listIndexCardMe[countUserMe];
                countUserMe++;
                StartCoroutine(animationOneCard(posDes, scaleDes, true));
            }
            yield return new WaitForSeconds(timedeltaCard);
        }
        shanCarderController.stopDistributeCard();
        ShanAudioManager.Instance.stopSoundAction();

        // The copies are destroyed right after the last one is launched, not when their flights
        // end; the stacks created below take their place.
        clearCardTrash();
        //cho xoe 2 card dau
        stackCardMe = Instantiate(cardStackPrefab);
        stackCardMe.transform.parent = trash.transform;
        stackCardMe.transform.position = posMe;
        stackCardMe.transform.localScale = scaleCardMe;
        int count = 0;
        foreach (int cardIndex in listIndexCardMe) {
            CardModel cardModel = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModel.cardIndex = cardIndex;
            cardModel.isFaceUp = true;
            count++;
        }
        ShanStackCardController shanStackCardController = stackCardMe.GetComponent<ShanStackCardController>();
        // The local stack starts startXoeAndLat, while the other seats' stacks below start
        // startXoeBai.
        shanStackCardController.startXoeAndLat();

        int countIndex = 0;
        foreach (Vector3 posOther in listPosOther) {
            GameObject stackOther = Instantiate(cardStackPrefab);
            stackOther.transform.parent = trash.transform;
            stackOther.transform.position = posOther;
            stackOther.transform.localScale = scaleOtherFaceDown;
            shanStackCardController = stackOther.GetComponent<ShanStackCardController>();
            shanStackCardController.startXoeBai();
            listStackCardOther.Add(stackOther);
            mapPlayerIdCardStack.Add(listPlayerId[countIndex], stackOther);
            countIndex++;
        }
        yield return new WaitForSeconds(timeAnimaShowCard);
        isDistributeDone = true;
        yield return null;
    }

    /// <summary>
    /// Starts the new-flow third-card animation for the local player; stackCardMe must exist and
    /// have at least three children.
    /// </summary>
    public void animationOneMoreCardMeNew(List<int> listCard, int pointCard, int playerId, Vector3 posViewPoint, string typeCard) {
        StartCoroutine(animaOneMoreCardMeNew(listCard, pointCard, playerId, posViewPoint, typeCard));
    }

    IEnumerator animaOneMoreCardMeNew(List<int> listCard, int pointCard, int playerId, Vector3 posViewPoint, string typeCard) {
        ShanAudioManager.Instance.startSoundActionDisCardsOneShot();
        shanCarderController.startDistributeCardOneShot();
        Vector3 scaleDes = scaleCardMe;
        // The target is the third child's current position, and the copy flies toward scaleCardMe.
        Vector3 posDes = stackCardMe.transform.GetChild(2).position;
        GameObject cardCopy = Instantiate(cardPrefab);
        cardCopy.transform.position = posCreateCard;
        // Besides the explicit Destroy below, the copy is also set to be destroyed after 5
        // seconds.
        Destroy(cardCopy, 5);
        listCardTrash.Add(cardCopy);
        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        cardModel.setSortingOrder(5);

        StartCoroutine(animationOneCardNew(cardCopy, posDes, scaleDes, 10));
        // Resumes once animationOneCardNew sets isMoveDone, which happens when its time parameter
        // passes 1.
        yield return new WaitUntil(() => cardModel.isMoveDone == true);

        int count = 0;
        // listCard is the whole hand, so every slot, not only the new one, is rewritten face up.
        foreach (int cardIndex in listCard) {
            CardModel cardModelOld = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModelOld.cardIndex = cardIndex;
            cardModelOld.isFaceUp = true;
            count++;
        }
        yield return new WaitForEndOfFrame();

        //xoe bai them
        ShanStackCardNewController shanStackCardController = stackCardMe.GetComponent<ShanStackCardNewController>();
        shanStackCardController.onXoeAndLatOneMoreCard();
        yield return new WaitForEndOfFrame();

        // The flown copy is removed after the stack's own animation has been started.
        Destroy(cardCopy);

        yield return new WaitForSeconds(timeAnimaShowCard);
        // The badge update comes timeAnimaShowCard after the reveal.
        updatePointCard(playerId, pointCard, posViewPoint, typeCard);

        yield return null;
    }

    public void animationOneMoreCardMe(List<int> listCard, Vector3 posMe, int pointCard, int playerId) {
        StartCoroutine(animaOneMoreCardMe(listCard, posMe, pointCard, playerId));
    }

    /// <summary>
    /// Older local third card: a copy moves with MoveTowards for about one second toward a point
    /// 1.3 right of the second card. It tilts to -10 degrees once it arrives, then the stack's
    /// startXoeAndLatLa3 reveals the hand.
    /// </summary>
    IEnumerator animaOneMoreCardMe(List<int> listCard, Vector3 posMe, int pointCard, int playerId) {
        ShanAudioManager.Instance.startSoundActionDisCardsOneShot();
        shanCarderController.startDistributeCardOneShot();
        Vector3 scaleDes = scaleCardMe;
        posMe = stackCardMe.transform.GetChild(1).position;
        posMe.x += 1.3f;
        GameObject cardCopy = Instantiate(cardPrefab);
        Destroy(cardCopy, 5);
        listCardTrash.Add(cardCopy);
        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        cardModel.setSortingOrder(5);
        cardCopy.transform.position = posCreateCard;
        float time = 0;
        // time counts seconds, so the loop lasts about one second whatever the distance; whether
        // the target is reached depends on speedMove and the physics step rate.
        while (time <= 1) {
            float scale = scaleCurve.Evaluate(time);
            time += Time.deltaTime;
            if (cardCopy != null) {
                Vector3 nextPosition = Vector3.MoveTowards(cardCopy.transform.position, posMe, speedMove);
                cardCopy.transform.position = nextPosition;
                float scaleDeltaX = Mathf.Abs(scaleDes.x - 1);
                float scaleDeltaY = Mathf.Abs(scaleDes.y - 1);
                scaleDeltaX *= scale;
                scaleDeltaY *= scale;
                Vector3 scaleToUp = scaleDes;
                cardCopy.transform.localScale = scaleToUp;
                if (cardCopy.transform.position == posMe) {
                    cardCopy.transform.eulerAngles = new Vector3(0, 0, -10);
                }
            }
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForFixedUpdate();

        //show 2 card len
        int count = 0;
        foreach (int cardIndex in listCard) {
            CardModel cardModelMe = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModelMe.cardIndex = cardIndex;
            cardModelMe.isFaceUp = true;
            count++;
        }
        yield return new WaitForEndOfFrame();
        //xoe bai them
        ShanStackCardController shanStackCardController = stackCardMe.GetComponent<ShanStackCardController>();
        shanStackCardController.startXoeAndLatLa3();
        yield return new WaitForEndOfFrame();

        Destroy(cardCopy);

        yield return new WaitForSeconds(timeAnimaShowCard);
        // Uses the two-argument update, which only rewrites the number on an existing badge.
        updatePointCard(playerId, pointCard);
    }

    public void animationOneMoreCardOtherNew(int playerId) {
        StartCoroutine(animaOneMoreCardOtherNew(playerId));
    }

    /// <summary>
    /// Does nothing for an unknown player id. Otherwise a copy flies to the third child's position
    /// and scale, while that child is set face down and toggled. After the copy lands, the stack's
    /// Animator is enabled and onXoeBai3OneMoreCard runs.
    /// </summary>
    IEnumerator animaOneMoreCardOtherNew(int playerId) {
        if (mapPlayerIdCardStack.ContainsKey(playerId)) {
            ShanAudioManager.Instance.startSoundActionDisCardsOneShot();
            shanCarderController.startDistributeCardOneShot();
            GameObject cardStack = mapPlayerIdCardStack[playerId];
            GameObject card3InStack = cardStack.transform.GetChild(2).gameObject;
            Vector3 scaleDes = card3InStack.transform.localScale;
            Vector3 posDes = card3InStack.transform.position;
            CardModel cardModelCard3 = card3InStack.GetComponent<CardModel>();
            cardModelCard3.isFaceUp = false;
            cardModelCard3.ToggleFace();

            GameObject cardCopy = Instantiate(cardPrefab);
            cardCopy.transform.position = posCreateCard;
            Destroy(cardCopy, 5);
            listCardTrash.Add(cardCopy);
            CardModel cardModel = cardCopy.GetComponent<CardModel>();
            cardModel.setSortingOrder(5);

            StartCoroutine(animationOneCardNew(cardCopy, posDes, scaleDes, 10));
            // As in the local variant, this waits on isMoveDone, which animationOneCardNew sets.
            yield return new WaitUntil(() => cardModel.isMoveDone == true);

            cardStack.GetComponent<Animator>().enabled = true;
            ShanStackCardNewController shanStackCardController = cardStack.GetComponent<ShanStackCardNewController>();
            shanStackCardController.onXoeBai3OneMoreCard();
            yield return new WaitForEndOfFrame();
            Destroy(cardCopy);
            yield return new WaitForSeconds(timeAnimaShowCard);
        }

        yield return null;
    }

    public void animationOneMoreCardOther(Vector3 posDes, int playerId) {
        StartCoroutine(animaOneMoreCardOther(posDes, playerId));
    }

    /// <summary>
    /// Older third card for another seat: one copy flies toward posDes, but clearCardTrash runs
    /// after only timedeltaCard and destroys it along with any other listed copies.
    /// </summary>
    IEnumerator animaOneMoreCardOther(Vector3 posDes, int playerId) {
        shanCarderController.startDistributeCardOneShot();
        Vector3 scaleDes = scaleOtherFaceDown;

        StartCoroutine(animationOneCard(posDes, scaleDes, false));
        yield return new WaitForSeconds(timedeltaCard);
        clearCardTrash();
        //lat bai mat qua
        GameObject cardStackOther = null;
        if (mapPlayerIdCardStack.ContainsKey(playerId)) {
            cardStackOther = mapPlayerIdCardStack[playerId];
        }
        // With no stack registered for the id, only the flight is shown. Otherwise the third child
        // is toggled with false and startXoeBai3La runs.
        if (cardStackOther != null) {
            CardModel cardModel = cardStackOther.transform.GetChild(2).GetComponent<CardModel>();
            cardModel.ToggleFace(false);
            ShanStackCardController shanStackCardController = cardStackOther.GetComponent<ShanStackCardController>();
            shanStackCardController.startXoeBai3La();
        }

    }

    /// <summary>
    /// xoe bai ai
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="listCardIndex"></param>
    /// <param name="posShowCard"></param>
    /// <param name="isMe"></param>
    public void animationShowCardNew(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMe) {
        // A position at the world origin means show in place: the stack is rescaled but not moved.
        // The 1.5 lift is added after this check, so in that case posShowCard becomes (0, 1.5, 0).
        bool isMove = true;
        if(posShowCard == Vector3.zero) {
            isMove = false;
        }
        posShowCard.y += 1.5f;
        // The local hand is drawn at once without a coroutine; another seat is animated only if
        // its stack is registered.
        if (isMe) {
            onDrawShowCardMe(listCardIndex, posShowCard);
        } else {
            if (mapPlayerIdCardStack.ContainsKey(playerId)) {
                StartCoroutine(animaShowCardNew(playerId, listCardIndex, posShowCard, isMove));
            }
        }
    }

    /// <summary>
    /// Shows the local hand face up. If no stack exists it builds one at posMe; otherwise it
    /// refreshes the stack only when the count of visible cards differs from the list. Example: 2
    /// visible cards and 3 indices rewrite all 3, while 3 and 3 leave it as is.
    /// </summary>
    private void onDrawShowCardMe(List<int> listCardIndex, Vector3 posMe) {
        if (stackCardMe == null) {
            stackCardMe = Instantiate(cardStackPrefab);
            stackCardMe.transform.parent = trash.transform;
            stackCardMe.transform.position = posMe;
            stackCardMe.transform.localScale = scaleCardMe;
            stackCardMe.GetComponent<Animator>().enabled = true;

            int count = 0;
            foreach (int cardIndex in listCardIndex) {
                CardModel cardModel = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
                cardModel.cardIndex = cardIndex;
                cardModel.ToggleFace(true);
                cardModel.hideShowSpriteRenderer(true);
                count++;
            }
        } else {
            int countCardView = 0;
            for (int i = 0; i < stackCardMe.transform.childCount; i++) {
                CardModel cardModel = stackCardMe.transform.GetChild(i).GetComponent<CardModel>();
                if (cardModel.getSpriteRenderer().enabled) {
                    countCardView++;
                }
            }
            if(countCardView != listCardIndex.Count) {
                int countCard = 0;
                foreach (int cardIndex in listCardIndex) {
                    CardModel cardModelMe = stackCardMe.transform.GetChild(countCard).GetComponent<CardModel>();
                    cardModelMe.cardIndex = cardIndex;
                    cardModelMe.ToggleFace(true);
                    cardModelMe.hideShowSpriteRenderer(true);
                    countCard++;
                }
            }
        }
    }

    /// <summary>
    /// Moves or rescales a seat's stack toward scale 1.5 at posShowCard, then fills its children
    /// face up and starts onShowCard with the Animator on.
    /// </summary>
    IEnumerator animaShowCardNew(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMove) {
        GameObject cardStack = mapPlayerIdCardStack[playerId];
        Vector3 localScaleStart = cardStack.transform.localScale;
        Vector3 scaleDes = new Vector3(1.5f, 1.5f, 1);

        // Skipped when the stack already sits exactly on the target. With isMove false the target
        // is (0, 1.5, 0), so unless the stack is there, the scale-only branch runs.
        if(posShowCard != cardStack.transform.position) {
            Vector3 posStartMove = cardStack.transform.position;
            Vector3 vectorKhoangCachTotal = posShowCard - posStartMove;
            float khoangCachTotal = Vector3.SqrMagnitude(vectorKhoangCachTotal);
            float time = 0;
            // Limited to about one second of time; each step moves speedMoveCardStack units.
            while (time <= 1) {
                time += Time.deltaTime;
                if (isMove) {//co di chuyen den vi tri
                    Vector3 nextPosition = Vector3.MoveTowards(cardStack.transform.position, posShowCard, speedMoveCardStack);
                    cardStack.transform.position = nextPosition;
                    Vector3 vectorKhoangCach = cardStack.transform.position - posStartMove;
                    float khoangCach = Vector3.SqrMagnitude(vectorKhoangCach);
                    // Progress is a ratio of squared distances, so the scale lags behind the
                    // position: at half the distance, percent is 0.25. For example, growing from
                    // 0.7 to 1.5, the scale at half way is 0.7 + 0.8 * 0.25 = 0.9.
                    float percent = khoangCach / khoangCachTotal;
                    float deltaX = Mathf.Abs(scaleDes.x - localScaleStart.x);
                    float deltaY = Mathf.Abs(scaleDes.y - localScaleStart.y);
                    deltaX *= percent;
                    deltaY *= percent;
                    Vector3 nextScale = Vector3.zero;
                    if (scaleDes.x > localScaleStart.x) {
                        nextScale = new Vector3(localScaleStart.x + deltaX, localScaleStart.y + deltaY, localScaleStart.z);
                    } else {
                        nextScale = new Vector3(localScaleStart.x - deltaX, localScaleStart.y - deltaY, localScaleStart.z);
                    }
                    cardStack.transform.localScale = nextScale;
                    // On arrival percent is 1, so the scale is at its target, and the position is
                    // snapped exactly.
                    if (percent >= 1) {
                        cardStack.transform.position = posShowCard;
                        break;
                    }
                } else {//ko di chuyen den vi tri
                    Vector3 nextScale = Vector3.MoveTowards(cardStack.transform.localScale, scaleDes, speedMoveCardStack);
                    cardStack.transform.localScale = nextScale;
                    Vector3 vectorKhoangXoe = scaleDes - cardStack.transform.localScale;
                    float khoangCachXoe = Vector3.SqrMagnitude(vectorKhoangXoe);
                    // Snaps the scale to 1.5 once the squared gap drops below 0.05.
                    if (khoangCachXoe < 0.05f) {
                        cardStack.transform.localScale = scaleDes;
                        break;
                    }
                }
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForFixedUpdate();
        }
        // Children are filled by index, so the stack needs at least as many children as
        // listCardIndex; each one is made visible before the Animator reveal.
        int count = 0;
        foreach (int cardIndex in listCardIndex) {
            GameObject cardObj = cardStack.transform.GetChild(count).gameObject;
            SpriteRenderer spriteRenderer = cardObj.GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = true;
            CardModel cardModel = cardObj.GetComponent<CardModel>();
            cardModel.cardIndex = cardIndex;
            cardModel.isFaceUp = true;
            count++;
        }
        cardStack.GetComponent<Animator>().enabled = true;
        ShanStackCardNewController shanStackCardController = cardStack.GetComponent<ShanStackCardNewController>();
        shanStackCardController.onShowCard();
        yield return null;
    }

    public void animationShowCard(int playerId, List<int> listCardIndex, Vector3 posShowCard) {
        bool isMove = true;
        if (posShowCard == Vector3.zero) {
            isMove = false;
        }
        posShowCard.y += 1.5f;
        if (mapPlayerIdCardStack.ContainsKey(playerId)) {
            StartCoroutine(animaShowCard(playerId, listCardIndex, posShowCard, isMove));
        }
    }

    /// <summary>
    /// Older reveal. With isMove it moves the stack, grows it by the curve value times the scale
    /// gap, and snaps the scale when the position is reached. Without isMove it goes straight to
    /// filling the cards and startLatBai.
    /// </summary>
    IEnumerator animaShowCard(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMove) {
        GameObject cardStack = mapPlayerIdCardStack[playerId];
        Vector3 scaleCurrent = cardStack.transform.localScale;
        Vector3 scaleDes = new Vector3(1.5f, 1.5f, 1);
        if (isMove) {
            float time = 0;
            while (time <= 1) {
                float scale = scaleCurve.Evaluate(time);
                time += Time.deltaTime;
                Vector3 nextPosition = Vector3.MoveTowards(cardStack.transform.position, posShowCard, speedMoveCardStack);
                cardStack.transform.position = nextPosition;

                float scaleDeltaX = Mathf.Abs(scaleDes.x - scaleCurrent.x);
                float scaleDeltaY = Mathf.Abs(scaleDes.y - scaleCurrent.y);
                scaleDeltaX *= scale;
                scaleDeltaY *= scale;
                // The gap is added whichever way it points, so a curve value of 0.5 from 0.7 gives
                // 0.7 + 0.8 * 0.5 = 1.1.
                Vector3 scaleToUp = new Vector3(scaleCurrent.x + scaleDeltaX, scaleCurrent.y + scaleDeltaY, 1);
                cardStack.transform.localScale = scaleToUp;
                yield return new WaitForFixedUpdate();
                if (cardStack.transform.position == posShowCard) {
                    cardStack.transform.localScale = scaleDes;
                    break;
                }
            }
            yield return new WaitForFixedUpdate();
        }
        int count = 0;
        foreach (int cardIndex in listCardIndex) {
            GameObject cardObj = cardStack.transform.GetChild(count).gameObject;
            SpriteRenderer spriteRenderer = cardObj.GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = true;
            CardModel cardModel = cardObj.GetComponent<CardModel>();
            cardModel.cardIndex = cardIndex;
            cardModel.isFaceUp = true;
            count++;
        }
        ShanStackCardController shanStackCardController = cardStack.GetComponent<ShanStackCardController>();
        shanStackCardController.startLatBai();
        yield return null;
    }

    /// <summary>
    /// Destroys every listed copy and empties the list; in the new flow the list also holds dealt
    /// stack children.
    /// </summary>
    private void clearCardTrash() {
        foreach (GameObject objCard in listCardTrash) {
            Destroy(objCard);
        }
        listCardTrash.Clear();
    }

    IEnumerator animationMoreCardMe(Vector3 posDes, Vector3 scaleDes, bool isToMe) {
        GameObject cardCopy = Instantiate(cardPrefab);
        cardCopy.transform.position = posCreateCard;
        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        cardModel.setSortingOrder(4);

        Vector3 scaleTo;
        if (isToMe) {
            scaleTo = scaleCardMe;
        } else {
            scaleTo = scaleOtherFaceDown;
        }
        float time = 0;
        while (time <= 1) {
            float scale = scaleCurve.Evaluate(time);
            time += Time.deltaTime;
            if (cardCopy != null) {
                Vector3 nextPosition = Vector3.MoveTowards(cardCopy.transform.position, posDes, speedMove);
                cardCopy.transform.position = nextPosition;
                float scaleDeltaX = Mathf.Abs(scaleDes.x - 1);
                float scaleDeltaY = Mathf.Abs(scaleDes.y - 1);
                scaleDeltaX *= scale;
                scaleDeltaY *= scale;
                Vector3 scaleToUp = scaleTo;
                cardCopy.transform.localScale = scaleToUp;
                if (cardCopy.transform.position == posDes) {
                    cardCopy.transform.eulerAngles = new Vector3(0, 0, -10);
                }
            }
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForFixedUpdate();
    }

    /// <summary>
    /// Creates a copy at the spawn point and lists it for clearCardTrash. It moves the copy
    /// speedMove per physics step for about one second of time and sets the seat's scale at once.
    /// It never signals that it has finished.
    /// </summary>
    IEnumerator animationOneCard(Vector3 posDes, Vector3 scaleDes, bool isToMe) {
        GameObject cardCopy = Instantiate(cardPrefab);
        cardCopy.transform.position = posCreateCard;
        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        listCardTrash.Add(cardCopy);
        Vector3 scaleTo;
        if (isToMe) {
            scaleTo = scaleCardMe;
        } else {
            scaleTo = scaleOtherFaceDown;
        }
        float time = 0;
        while (time <= 1) {
            float scale = scaleCurve.Evaluate(time);
            time += Time.deltaTime;
            if (cardCopy != null) {
                Vector3 nextPosition = Vector3.MoveTowards(cardCopy.transform.position, posDes, speedMove);
                cardCopy.transform.position = nextPosition;
                float scaleDeltaX = Mathf.Abs(scaleDes.x - 1);
                float scaleDeltaY = Mathf.Abs(scaleDes.y - 1);
                scaleDeltaX *= scale;
                scaleDeltaY *= scale;
                Vector3 scaleToUp = scaleTo;
                cardCopy.transform.localScale = scaleToUp;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Flies an existing card from posCreateCard to posDes along ShanUtils.Parabola with height 1,
    /// growing its scale and tilt as it goes. It flags isMoveDone on the CardModel so callers can
    /// wait on it. The start point is always posCreateCard, not the card's current position.
    /// </summary>
    IEnumerator animationOneCardNew(GameObject cardCopy, Vector3 posDes, Vector3 scaleDes, float angleRota) {
        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        cardModel.isMoveDone = false;
        Vector3 vectorKhoangCachTotal = posDes - posCreateCard;
        float khoangCachTotal = Vector3.SqrMagnitude(vectorKhoangCachTotal);
        listCardTrash.Add(cardCopy);
        Vector3 localScaleStart = cardCopy.transform.localScale;
        float time = 0;
        while (time <= 1) {
            // time advances by deltaTime * speedMove, so a flight takes about 1 / speedMove
            // seconds of physics steps, about 5 with 0.2.
            time += Time.deltaTime * speedMove;
            if (cardCopy != null) {
                Vector2 nextPosition = ShanUtils.Parabola(posCreateCard, posDes, 1, time);
                cardCopy.transform.position = nextPosition; 
                 
                Vector3 vectorKhoangCach = cardCopy.transform.position - posCreateCard;
                float khoangCach = Vector3.SqrMagnitude(vectorKhoangCach);
                // Same squared-distance progress as the stack move: at half the distance, a
                // quarter of the scale change and tilt is applied. For example, angleRota 10 gives
                // 2.5 degrees at the half-way point.
                float percent = khoangCach / khoangCachTotal;
                float deltaX = Mathf.Abs(scaleDes.x - localScaleStart.x);
                float deltaY = Mathf.Abs(scaleDes.y - localScaleStart.y);
                deltaX *= percent;
                deltaY *= percent;
                Vector3 nextScale = Vector3.zero;
                if (scaleDes.x > localScaleStart.x) {
                    nextScale = new Vector3(localScaleStart.x + deltaX, localScaleStart.y + deltaY, localScaleStart.z);
                } else {
                    nextScale = new Vector3(localScaleStart.x - deltaX, localScaleStart.y - deltaY, localScaleStart.z);
                }
                cardCopy.transform.localScale = nextScale;

                float tile = angleRota * percent;
                // The rotation is about Vector3.back, so a positive angle turns the card clockwise
                // as seen by a camera looking along +z.
                Quaternion newRotation = Quaternion.AngleAxis(tile, Vector3.back);
                cardCopy.transform.rotation = newRotation;
            }
            yield return new WaitForFixedUpdate();
        }
        // Set once time passes 1; the coroutines waiting with WaitUntil resume on it.
        cardModel.isMoveDone = true;
    }

    /// <summary>
    /// Returns 0 for a player with no recorded count.
    /// </summary>
    public int getCountCardCurrentUser(int playerId) {
        if (mapUserCountCard.ContainsKey(playerId)) {
            return mapUserCountCard[playerId];
        }
        return 0;
    }

    /// <summary>
    /// Overwrites any earlier count for the id. Reset clears all counts, so they must be set again
    /// each hand.
    /// </summary>
    public void setCountCardUser(int playerId, int countCard) {
        if (mapUserCountCard.ContainsKey(playerId)) {
            mapUserCountCard.Remove(playerId);
            mapUserCountCard.Add(playerId, countCard);
        } else {
            mapUserCountCard.Add(playerId, countCard);
        }
    }

    /// <summary>
    /// Clears a hand. It destroys everything under trash, the tracked other stacks, flying copies,
    /// badges, result objects and the local stack, then empties every map and list. It also lets
    /// animationDistributeCard start again. Coroutines already running are not stopped.
    /// </summary>
    public void Reset() {
        List<GameObject> listTrashObj = new List<GameObject>();
        // Children are gathered into a list first, then destroyed in a second pass.
        for (int i = 0; i < trash.transform.childCount; i++) {
            listTrashObj.Add(trash.transform.GetChild(i).gameObject);
        }
        foreach (GameObject obj in listTrashObj) {
            Destroy(obj);
        }
        foreach (GameObject objStack in listStackCardOther) {
            Destroy(objStack);
        }
        listStackCardOther.Clear();
        foreach (GameObject objCard in listCardTrash) {
            Destroy(objCard);
        }
        listCardTrash.Clear();
        foreach(GameObject objPoint in mapPlayerPointView.Values) {
            Destroy(objPoint);
        }
        mapPlayerPointView.Clear();
        foreach (GameObject objYouWinOrLose in listAnimaWinLose) {
            Destroy(objYouWinOrLose);
        }
        listAnimaWinLose.Clear();
        mapPlayerIdCardStack.Clear();
        // Destroyed but still referenced by the field. Once the destroy completes at the end of
        // the frame, Unity's == null check on it is true, so onDrawShowCardMe and viewMeLose treat
        // the stack as absent.
        Destroy(stackCardMe);
        mapUserCountCard.Clear();
        ienumeratorDistributeCard = null;
    }
}
