/*
 * Drives the card visuals of one table in a Unity scene: dealing animations, extra-card draws,
 * reveals, point badges and win, lose or draw markers. A deal entry point resets the table and
 * stores its coroutine in ienumeratorDistributeCard. It builds card-stack prefabs under the trash
 * object and registers other players' stacks in mapPlayerIdCardStack by player id, while single
 * cards fly from posCreateCard to each seat one timedeltaCard apart. Later calls for extra cards,
 * reveals, lose tinting and point views look stacks up in that map or use stackCardMe, and they
 * skip or return early for unknown players. Per-player card counts set through setCountCardUser
 * decide the 8/9 badge and the isAllUser checks; Start must run before any other call, and Reset
 * clears everything between rounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ShanDistributeCard : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake; with several instances, the last one awakened wins.
    /// </summary>
    public static ShanDistributeCard Instance;

    /// <summary>
    /// Parent of every card stack built here; Reset destroys all of its children, which covers
    /// stacks from every deal path.
    /// </summary>
    public GameObject trash;
    /// <summary>
    /// Prefab for the loose copy cards that fly to a seat; the copies are tracked in listCardTrash.
    /// </summary>
    public GameObject cardPrefab;
    /// <summary>
    /// Sampled with the elapsed time, from 0 to about 1, in the older MoveTowards-based loops.
    /// </summary>
    public AnimationCurve scaleCurve;
    /// <summary>
    /// Prefab holding a seat's card children; code here reads children 0 to 2, so it needs at least
    /// three, and any card list written into it must not be longer than its child count.
    /// </summary>
    public GameObject cardStackPrefab;
    public GameObject pointCardPrefab;
    /// <summary>
    /// Badges shown by viewPointCard instead of pointCardPrefab when a player recorded with exactly
    /// two cards has 8 or 9 points.
    /// </summary>
    public GameObject shan8Prefab;
    public GameObject shan9Prefab;
    /// <summary>
    /// Instantiated by viewXCountChip only for counts above 1.
    /// </summary>
    public GameObject xCountChipPrefab;

    public GameObject youWinPrefab;
    public GameObject youLosePrefab;
    public GameObject youDrawPrefab;

    public ShanCarderController shanCarderController; 

    /// <summary>
    /// Per-step distance in the MoveTowards loops, and in animationOneCardNew a multiplier on
    /// Time.deltaTime: at the default 0.2 the summed deltas must pass 5 before a flight ends.
    /// </summary>
    public float speedMove = 0.2f;
    /// <summary>
    /// Per-step move and scale distance when a revealed stack travels to or grows at its show
    /// position.
    /// </summary>
    public float speedMoveCardStack = 0.3f;
    /// <summary>
    /// Pause between consecutive dealt cards, so a deal of n cards spends at least n times this
    /// value in its loop.
    /// </summary>
    public float timedeltaCard = 0.05f;

    /// <summary>
    /// My stack is drawn at twice the face-up size of the others; other players' stacks stay at
    /// scaleOtherFaceDown until revealed.
    /// </summary>
    public Vector3 scaleCardMe = new Vector3(2f, 2f, 1f);
    public Vector3 scaleOtherFaceUp = new Vector3(1f, 1f, 1f);
    public Vector3 scaleOtherFaceDown = new Vector3(0.7f, 0.7f, 1f);

    /// <summary>
    /// Cards per player in a deal; every deal loop runs seats times this value.
    /// </summary>
    private int cardPerUser = 2;

    /// <summary>
    /// Running deal coroutine. The New and Sort entry points start a deal only while this is null,
    /// and only Reset sets it back to null, so a second deal without a Reset is ignored.
    /// </summary>
    private IEnumerator ienumeratorDistributeCard;

    /// <summary>
    /// Objects that were flown: throwaway copies, and in the new deal paths also the stack children
    /// themselves, since animationOneCardNew adds whatever it moves. clearCardTrash and Reset
    /// destroy everything listed.
    /// </summary>
    private List<GameObject> listCardTrash;

    private GameObject stackCardMe;
    private List<GameObject> listStackCardOther;
    /// <summary>
    /// Other players' stacks by player id. Entries go in with Dictionary.Add, which throws on a
    /// repeated id, so each deal needs distinct ids and a Reset before it.
    /// </summary>
    private Dictionary<int, GameObject> mapPlayerIdCardStack;

    /// <summary>
    /// Win, lose, draw and multiplier objects, destroyed together in Reset.
    /// </summary>
    private List<GameObject> listAnimaWinLose = new List<GameObject>();

    /// <summary>
    /// Card count per player, written only by setCountCardUser and emptied by Reset; missing
    /// players count as 0.
    /// </summary>
    private Dictionary<int, int> mapUserCountCard;

    /// <summary>
    /// One point view per player; viewPointCard will not create a second one for the same id.
    /// </summary>
    private Dictionary<int, GameObject> mapPlayerPointView = new Dictionary<int, GameObject>();

    /// <summary>
    /// Wait after a reveal animation starts before isDistributeDone is set or the point view is
    /// updated.
    /// </summary>
    private float timeAnimaShowCard = 1f;  
    public float TimeAnimaShowCard { get => timeAnimaShowCard; set => timeAnimaShowCard = value; }

    /// <summary>
    /// The deal coroutines set this false when they begin and true only after their final
    /// timeAnimaShowCard wait.
    /// </summary>
    private bool isDistributeDone;  
    public bool IsDistributeDone { get => isDistributeDone; set => isDistributeDone = value; }

    public GameObject StackCardMe { get => stackCardMe; set => stackCardMe = value; }
    public List<GameObject> ListStackCardOther { get => listStackCardOther; set => listStackCardOther = value; }

    /// <summary>
    /// World point every flying card starts from; stack children are moved here before they fly
    /// back to their slot.
    /// </summary>
    private Vector3 posCreateCard = new Vector3(0, 5, 0);

    private void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// Creates the collections that Reset and the deal coroutines use, so those must not be called
    /// before Start has run.
    /// </summary>
    void Start()
    {           
        listCardTrash = new List<GameObject>();
        listStackCardOther = new List<GameObject>();
        mapPlayerIdCardStack = new Dictionary<int, GameObject>();

        mapUserCountCard = new Dictionary<int, int>();        
    }


    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// True when no player holds more than two cards; an empty count map also gives true.
    /// </summary>
    public bool isAllUser2Card()
    {
        foreach(int key in mapUserCountCard.Keys)
        {
            if(mapUserCountCard[key] > 2)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when no player other than the dealer holds exactly two cards. Counts of 0, 1 or 3 all
    /// pass and an empty map gives true: {dealer:2, A:3, B:3} is true, {dealer:3, A:2} is false.
    /// </summary>
    public bool isAllUser3Card(int playerIdDealer)
    {
        foreach (int key in mapUserCountCard.Keys)
        {
            if (key != playerIdDealer && mapUserCountCard[key] == 2)
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Older deal path: resets the table and starts animationStackCard. It does not check
    /// ienumeratorDistributeCard, so it always starts, and it overwrites the stored handle without
    /// stopping a coroutine already running.
    /// </summary>
    public void animationDistributeCard(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId)
    {
        Reset();        
        ienumeratorDistributeCard = animationStackCard(listIndexCardMe, posMe, listPosOther, listPlayerId);
        StartCoroutine(ienumeratorDistributeCard);     
    }

    /// <summary>
    /// Starts animationStackCardNew only when no deal handle is stored; after one deal, further
    /// calls are ignored until Reset runs.
    /// </summary>
    public void animationDistributeCardNew(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId)
    {
        Debug.Log("call chia bai");
        if (ienumeratorDistributeCard == null)
        {
            Reset();
            ienumeratorDistributeCard = animationStackCardNew(listIndexCardMe, posMe, listPosOther, listPlayerId);
            StartCoroutine(ienumeratorDistributeCard);
        }
    }
    
    /// <summary>
    /// Places the win marker 2 units above posView at scale 2 and keeps it for Reset to destroy.
    /// </summary>
    public void viewYouWin(Vector3 posView, bool isMe)
    {
        GameObject youWinAnima = Instantiate(youWinPrefab);
        listAnimaWinLose.Add(youWinAnima);

        posView.y += 2f;

        youWinAnima.transform.position = posView;
        youWinAnima.transform.localScale = new Vector3(2f, 2f, 1f);
    }

    /// <summary>
    /// Besides the lose marker 2 units above posView, calls changeColorCard(true) on every child of
    /// that player's stack; a player without a stack only gets the marker.
    /// </summary>
    public void viewYouLose(Vector3 posView, int playerId, bool isMe)
    {
        GameObject youLoseAnima = Instantiate(youLosePrefab);
        listAnimaWinLose.Add(youLoseAnima);

        posView.y += 2f;

        youLoseAnima.transform.position = posView;
        youLoseAnima.transform.localScale = new Vector3(2f, 2f, 1f);

        if (mapPlayerIdCardStack.ContainsKey(playerId))
        {
            GameObject cardStack = mapPlayerIdCardStack[playerId];
            for(int i = 0; i < cardStack.transform.childCount; i++)
            {
                CardModel cardModel = cardStack.transform.GetChild(i).GetComponent<CardModel>();
                cardModel.changeColorCard(true);
            }
        }
    }

    public void viewYouDraw(Vector3 posView, bool isMe)
    {
        Debug.Log(posView);
        GameObject youDrawAnima = Instantiate(youDrawPrefab);
        listAnimaWinLose.Add(youDrawAnima);

        posView.y += 2f;

        youDrawAnima.transform.position = posView;
        youDrawAnima.transform.localScale = new Vector3(2f, 2f, 1f);
    }

    /// <summary>
    /// Applies the same changeColorCard(true) to each card in my stack; does nothing while my stack
    /// does not exist.
    /// </summary>
    public void viewMeLose()
    {
        if (stackCardMe != null)
        {            
            for (int i = 0; i < stackCardMe.transform.childCount; i++)
            {
                CardModel cardModel = stackCardMe.transform.GetChild(i).GetComponent<CardModel>();
                cardModel.changeColorCard(true);
            }
        }
    }

    /// <summary>
    /// Creates the multiplier chip only for xCount above 1, offset 2 right and 2 up from posView,
    /// so counts of 0 or 1 show nothing.
    /// </summary>
    public void viewXCountChip(Vector3 posView, bool isMe, int xCount)
    {
        if (xCount > 1)
        {
            GameObject xCountChip = Instantiate(xCountChipPrefab);
            listAnimaWinLose.Add(xCountChip);
            
            ShanXCountChip shanXCountChip = xCountChip.GetComponent<ShanXCountChip>();
            shanXCountChip.setXCountChipView(xCount);

            posView.x += 2f;
            posView.y += 2f;

            xCountChip.transform.position = posView;
        }
    }

    /// <summary>
    /// Creates one point view per player, skipping a player who already has one or a posView equal
    /// to the zero vector, and returning early while the matching stack, mine or theirs, does not
    /// exist yet. Base scale is 0.75 for others with x +0.2, and 1.2 for me with x +0.7 and y -1.8.
    /// </summary>
    public void viewPointCard(Vector3 posView, int pointCard, bool isMe, int playerId)
    {
        if (!mapPlayerPointView.ContainsKey(playerId) && posView != Vector3.zero)
        {
            Vector3 scaleOne = new Vector3(0.75f, 0.75f, 1);
            if (isMe)
            {
                if (stackCardMe == null)
                {
                    return;
                }                
                scaleOne = new Vector3(1.2f, 1.2f, 1);
                posView.y -= 1.8f;
                posView.x += 0.7f;                
            }
            else
            {
                if (!mapPlayerIdCardStack.ContainsKey(playerId))
                {
                    return;
                }
                posView.x += 0.2f;
            }
           
            bool isShanNew = false;
            GameObject pointCardObject = null;
            // Only a hand recorded through setCountCardUser as exactly two cards can get the
            // shan8/shan9 badge, so a player never given a count always gets the numbered view.
            if (mapUserCountCard.ContainsKey(playerId) && mapUserCountCard[playerId] == 2)
            {
                if (pointCard == 8)
                {
                    pointCardObject = Instantiate(shan8Prefab);
                    pointCardObject.name = "shan8";
                    isShanNew = true;
                }
                else if (pointCard == 9)
                {
                    pointCardObject = Instantiate(shan9Prefab);
                    pointCardObject.name = "shan9";
                    isShanNew = true;
                }
            }
            if (!isShanNew)
            {
                pointCardObject = Instantiate(pointCardPrefab);
            }
            else
            {
                // Badges are twice the numbered size with z kept at 1: my 9 on two cards ends at
                // scale (2.4, 2.4, 1) and x +1.2, y -1.8 from posView; another player's 8 ends at
                // (1.5, 1.5, 1) and x +0.7.
                scaleOne *= 2f;
                scaleOne.z = 1;
                posView.x += 0.5f;
            }

            pointCardObject.transform.position = posView;
            pointCardObject.transform.localScale = scaleOne;
            // Only the numbered prefab receives the point value here; badges are placed as they
            // are.
            if (!isShanNew)
            {
                PokdengPointCardController shanPointCard = pointCardObject.GetComponent<PokdengPointCardController>();
                shanPointCard.viewPointCard(pointCard);
            }
             
            mapPlayerPointView.Add(playerId, pointCardObject);
        }        
    }

    /// <summary>
    /// Changes the value on an existing point view through its PokdengPointCardController; players
    /// without a view are skipped, so this never creates one.
    /// </summary>
    public void updatePointCard(int playerId, int pointCard)
    {
        if (mapPlayerPointView.ContainsKey(playerId))
        {
            GameObject pointCardObject = mapPlayerPointView[playerId];
            PokdengPointCardController shanPointCard = pointCardObject.GetComponent<PokdengPointCardController>();
            shanPointCard.viewPointCard(pointCard);
        }
    }

    /// <summary>
    /// Deal coroutine behind animationDistributeCardNew. It builds every stack first with Animators
    /// off, then flies each stack child from posCreateCard back to its own slot, and only
    /// afterwards enables my stack's Animator and calls onShow2Card. listIndexCardMe fills my first
    /// children face up, and listPlayerId must be at least as long as listPosOther because both are
    /// read at the same index.
    /// </summary>
    private IEnumerator animationStackCardNew(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId)
    {
        ShanAudioManager.Instance.startSoundActionDisCards();
        isDistributeDone = false;
        // card me
        this.stackCardMe = Instantiate(cardStackPrefab);
        this.stackCardMe.transform.parent = trash.transform;
        this.stackCardMe.transform.position = posMe;
        this.stackCardMe.transform.localScale = scaleCardMe;
        // Kept off until the deal loop has finished; it is enabled right before onShow2Card.
        this.stackCardMe.GetComponent<Animator>().enabled = false;

        int count = 0;
        foreach (int cardIndex in listIndexCardMe)
        {
            CardModel cardModel = this.stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModel.cardIndex = cardIndex;
            cardModel.isFaceUp = true;

            count++;
        }

        // cardother
        int countIndex = 0;
        foreach (Vector3 posOther in listPosOther)
        {
            GameObject cardStack = Instantiate(cardStackPrefab);
            cardStack.transform.parent = trash.transform;

            cardStack.transform.position = posOther;
            cardStack.transform.localScale = scaleOtherFaceDown;
            cardStack.GetComponent<Animator>().enabled = false;

            this.listStackCardOther.Add(cardStack);
            this.mapPlayerIdCardStack.Add(listPlayerId[countIndex], cardStack);

            countIndex++;
        }

        // waitting
        yield return new WaitForEndOfFrame();

        // animation player distribute card
        int totalUser = listPosOther.Count + 1;
        int totalCard = totalUser * cardPerUser;
        
        shanCarderController.startDistributeCard();
        for (int i = 0; i < totalCard; i++)
        {
            int card2Player = i % totalUser;
            int cardCount = i / totalUser;

            Vector3 posDes = posMe;
            Vector3 scaleDes = scaleCardMe;
            if (card2Player < listPosOther.Count)
            {
                posDes = listPosOther[card2Player];
                scaleDes = new Vector3(1, 1, 1);

                // Card Stack Other                
                GameObject stackCardOther = listStackCardOther[card2Player];
                GameObject cardOne = stackCardOther.transform.GetChild(cardCount).gameObject;
                // The card's current position in its stack is its landing slot; it is saved before
                // the card is moved to posCreateCard, and the flight brings it back there.
                posDes = cardOne.transform.position;
                
                // update position and enable image
                float angleRota = -10;
                // The first card tilts by -10 degrees and the second by +10, fanning the pair.
                if(cardCount > 0)
                {
                    angleRota *= -1;
                }
                cardOne.transform.position = posCreateCard;
                cardOne.GetComponent<SpriteRenderer>().enabled = true;
                cardOne.transform.localScale = scaleOtherFaceDown;

                StartCoroutine(animationOneCardNew(cardOne, posDes, scaleDes, angleRota));                
            }
            else
            {
                GameObject cardMe = stackCardMe.transform.GetChild(cardCount).gameObject;
                posDes = cardMe.transform.position;

                scaleDes = new Vector3(1, 1, 1);
                float angleRota = -10;
                if (cardCount > 0)
                {
                    angleRota *= -1;
                }

                cardMe.transform.position = posCreateCard;
                cardMe.GetComponent<SpriteRenderer>().enabled = true;
                // Start size makes my card match a face-down card of another seat: 0.7 / 2 = 0.35
                // local inside my stack of scale 2, growing during the flight to local 1.
                cardMe.transform.localScale = new Vector3(scaleOtherFaceDown.x / stackCardMe.transform.localScale.x
                    , scaleOtherFaceDown.y / stackCardMe.transform.localScale.y, 1);
                StartCoroutine(animationOneCardNew(cardMe, posDes, scaleDes, angleRota));              
            }
                        
            // Each next card starts timedeltaCard later, so flights overlap.
            yield return new WaitForSeconds(timedeltaCard);
        }

        // Flights started in the loop run on their own coroutines; this pause is the only wait
        // before the dealer and sound stop.
        yield return new WaitForSeconds(timedeltaCard);

        shanCarderController.stopDistributeCard();
        ShanAudioManager.Instance.stopSoundAction();

        this.stackCardMe.GetComponent<Animator>().enabled = true;
        ShanStackCardNewController shanStackCardNewController = this.stackCardMe.GetComponent<ShanStackCardNewController>();
        shanStackCardNewController.onShow2Card();

        // isDistributeDone turns true only after this extra timeAnimaShowCard wait.
        yield return new WaitForSeconds(timeAnimaShowCard);

        isDistributeDone = true;
    }

    /// <summary>
    /// Same guard as animationDistributeCardNew, for a deal whose seats and positions come from a
    /// player-id map that must also contain playerIdMe.
    /// </summary>
    public void animationDistributeCardSort(List<int> listIndexCardMe, int playerIdMe, Dictionary<int, Vector3> mapSortedPlayerAndPos)
    {
        if (ienumeratorDistributeCard == null)
        {
            Reset();
            ienumeratorDistributeCard = animationStackCardSorted(listIndexCardMe, playerIdMe, mapSortedPlayerAndPos);
            StartCoroutine(ienumeratorDistributeCard);
        }
    }

    /// <summary>
    /// Like animationStackCardNew, but every seat, mine included, comes from mapSortedPlayerAndPos,
    /// so totalUser is the map's count and my turn in each round falls at my own index rather than
    /// last. A map without playerIdMe throws KeyNotFoundException at the position lookup.
    /// </summary>
    private IEnumerator animationStackCardSorted(List<int> listIndexCardMe, int playerIdMe, Dictionary<int, Vector3> mapSortedPlayerAndPos)
    {
        ShanAudioManager.Instance.startSoundActionDisCards();
        isDistributeDone = false;
        // card me
        this.stackCardMe = Instantiate(cardStackPrefab);
        this.stackCardMe.transform.parent = trash.transform;
        this.stackCardMe.transform.position = mapSortedPlayerAndPos[playerIdMe];
        this.stackCardMe.transform.localScale = scaleCardMe;
        this.stackCardMe.GetComponent<Animator>().enabled = false;

        int count = 0;
        foreach (int cardIndex in listIndexCardMe)
        {
            CardModel cardModel = this.stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModel.cardIndex = cardIndex;
            cardModel.isFaceUp = true;

            count++;
        }

        // cardother
        foreach (int playerId in mapSortedPlayerAndPos.Keys)
        {
            if (playerId != playerIdMe)
            {
                Vector3 posOther = mapSortedPlayerAndPos[playerId];

                GameObject cardStack = Instantiate(cardStackPrefab);
                cardStack.transform.parent = trash.transform;

                cardStack.transform.position = posOther;
                cardStack.transform.localScale = scaleOtherFaceDown;
                cardStack.GetComponent<Animator>().enabled = false;

                this.listStackCardOther.Add(cardStack);
                this.mapPlayerIdCardStack.Add(playerId, cardStack);
            }
        }
        
        // waitting
        yield return new WaitForEndOfFrame();

        // animation player distribute card
        int totalUser = mapSortedPlayerAndPos.Count;
        int totalCard = totalUser * cardPerUser;

        shanCarderController.startDistributeCard();
        for (int i = 0; i < totalCard; i++)
        {
            int card2Player = i % totalUser;
            int cardCount = i / totalUser;

            Vector3 scaleDes = scaleCardMe;
            if (card2Player < mapSortedPlayerAndPos.Count)
            {
                // The seat for this step is the key ShanUtils.getKeyByIndex returns for
                // card2Player; if it is mine, my stack child flies, otherwise that player's stack
                // child.
                int playerId = ShanUtils.getKeyByIndex(mapSortedPlayerAndPos, card2Player);
                if (playerId != playerIdMe)
                {
                    Vector3 posDes = mapSortedPlayerAndPos[playerId];
                    scaleDes = new Vector3(1, 1, 1);

                    // Card Stack Other                
                    GameObject stackCardOther = mapPlayerIdCardStack[playerId];
                    GameObject cardOne = stackCardOther.transform.GetChild(cardCount).gameObject;
                    posDes = cardOne.transform.position;

                    // update position and enable image
                    float angleRota = -10;
                    if (cardCount > 0)
                    {
                        angleRota *= -1;
                    }
                    cardOne.transform.position = posCreateCard;
                    cardOne.GetComponent<SpriteRenderer>().enabled = true;
                    cardOne.transform.localScale = scaleOtherFaceDown;

                    StartCoroutine(animationOneCardNew(cardOne, posDes, scaleDes, angleRota));
                }
                else
                {
                    GameObject cardMe = stackCardMe.transform.GetChild(cardCount).gameObject;
                    Vector3 posDes = cardMe.transform.position;
                    
                    scaleDes = new Vector3(1, 1, 1);
                    float angleRota = -10;
                    if (cardCount > 0)
                    {
                        angleRota *= -1;
                    }

                    cardMe.transform.position = posCreateCard;
                    cardMe.GetComponent<SpriteRenderer>().enabled = true;
                    cardMe.transform.localScale = new Vector3(scaleOtherFaceDown.x / stackCardMe.transform.localScale.x
                        , scaleOtherFaceDown.y / stackCardMe.transform.localScale.y, 1);
                    StartCoroutine(animationOneCardNew(cardMe, posDes, scaleDes, angleRota));
                }
            }
            
            yield return new WaitForSeconds(timedeltaCard);
        }

        yield return new WaitForSeconds(timedeltaCard);

        shanCarderController.stopDistributeCard();
        ShanAudioManager.Instance.stopSoundAction();

        this.stackCardMe.GetComponent<Animator>().enabled = true;
        ShanStackCardNewController shanStackCardNewController = this.stackCardMe.GetComponent<ShanStackCardNewController>();
        shanStackCardNewController.onShow2Card();

        yield return new WaitForSeconds(timeAnimaShowCard);

        isDistributeDone = true;
    }

    /// <summary>
    /// Older deal: flies throwaway copies to each seat in the same round-robin order, destroys them
    /// with clearCardTrash, and only then builds the real stacks and starts their controllers,
    /// startXoeAndLat for mine and startXoeBai for the others. listIndexCardMe needs at least
    /// cardPerUser entries, since one is read each time my turn comes.
    /// </summary>
    private IEnumerator animationStackCard(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId)
    {
        ShanAudioManager.Instance.startSoundActionDisCards();
        isDistributeDone = false;

        // animation player distribute card
        int totalUser = listPosOther.Count + 1;
        int totalCard = totalUser * cardPerUser;
        int countUserMe = 0;

        shanCarderController.startDistributeCard();
        for (int i = 0; i < totalCard; i++)
        {
            Vector3 posDes = posMe;
            Vector3 scaleDes = scaleCardMe;            
            int card2Player = i % totalUser;
            int cardIndex = -1;
            if(card2Player < listPosOther.Count)
            {
                posDes = listPosOther[card2Player];
                scaleDes = scaleOtherFaceDown;
                StartCoroutine(animationOneCard(posDes, scaleDes, false));
            }
            else
            {
                // countUserMe counts my turns, so with two cards each it reads entries 0 and 1.
                cardIndex = listIndexCardMe[countUserMe];
                countUserMe++;
                StartCoroutine(animationOneCard(posDes, scaleDes, true));
            }
            
            yield return new WaitForSeconds(timedeltaCard);
        }

        shanCarderController.stopDistributeCard();
        ShanAudioManager.Instance.stopSoundAction();

        // Copies still mid-flight are destroyed here too; the null check in animationOneCard lets
        // those loops run on without touching them.
        clearCardTrash();

        // card me
        this.stackCardMe = Instantiate(cardStackPrefab);
        this.stackCardMe.transform.parent = trash.transform;
        this.stackCardMe.transform.position = posMe;
        this.stackCardMe.transform.localScale = scaleCardMe;

        int count = 0;
        foreach (int cardIndex in listIndexCardMe)
        {
            CardModel cardModel = this.stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModel.cardIndex = cardIndex;
            cardModel.isFaceUp = true;

            count++;
        }

        ShanStackCardController shanStackCardController = this.stackCardMe.GetComponent<ShanStackCardController>();
        shanStackCardController.startXoeAndLat();

        // cardother
        int countIndex = 0;
        foreach (Vector3 posOther in listPosOther)
        {
            GameObject cardStack = Instantiate(cardStackPrefab);
            cardStack.transform.parent = trash.transform;

            cardStack.transform.position = posOther;
            cardStack.transform.localScale = scaleOtherFaceDown;
            shanStackCardController = cardStack.GetComponent<ShanStackCardController>();
            shanStackCardController.startXoeBai();

            this.listStackCardOther.Add(cardStack);
            this.mapPlayerIdCardStack.Add(listPlayerId[countIndex], cardStack);

            countIndex++;
        }

        // isDistributeDone is set after timeAnimaShowCard, counted from when the stacks were
        // built.
        yield return new WaitForSeconds(timeAnimaShowCard);

        isDistributeDone = true;

        yield return null;
    }

    public void animationOneMoreCardMeNew(List<int> listCard, int pointCard, int playerId)
    {
        StartCoroutine(animaOneMoreCardMeNew(listCard, pointCard, playerId));
    }

    /// <summary>
    /// Flies one copy card to my stack's third slot, child 2, then writes the whole hand in
    /// listCard onto my stack face up, calls onXoeAndLatOneMoreCard, removes the copy and after
    /// timeAnimaShowCard refreshes my point view.
    /// </summary>
    private IEnumerator animaOneMoreCardMeNew(List<int> listCard, int pointCard, int playerId)
    {
        ShanAudioManager.Instance.startSoundActionDisCardsOneShot();

        shanCarderController.startDistributeCardOneShot();

        // The copy has no parent; (2, 2, 1) equals my stack's scale times a landed card's local
        // scale of 1.
        Vector3 scaleDes = scaleCardMe;
        Vector3 posDes = stackCardMe.transform.GetChild(2).position;

        GameObject cardCopy = Instantiate(cardPrefab);
        cardCopy.transform.position = posCreateCard;        
        
        // Scheduled destroy after 5 seconds, independent of the explicit Destroy below; listing it
        // also lets Reset or clearCardTrash remove it sooner.
        Destroy(cardCopy, 5f);
        listCardTrash.Add(cardCopy);

        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        cardModel.setSortingOrder(5);

        StartCoroutine(animationOneCardNew(cardCopy, posDes, scaleDes, 10));
        // StartCoroutine runs animationOneCardNew up to its first yield at once, so isMoveDone is
        // already false when this check first runs; it turns true when the flight loop ends.
        yield return new WaitUntil(() => cardModel.isMoveDone);

        int count = 0;
        // listCard is the full hand, not only the new card, and is written from child 0.
        foreach (int cardIndex in listCard)
        {
            CardModel cardModelMe = this.stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModelMe.cardIndex = cardIndex;
            cardModelMe.isFaceUp = true;
            count++;
        }
        yield return new WaitForEndOfFrame();

        ShanStackCardNewController shanStackCardController = this.stackCardMe.GetComponent<ShanStackCardNewController>();
        shanStackCardController.onXoeAndLatOneMoreCard();

        yield return new WaitForEndOfFrame();

        Destroy(cardCopy);

        yield return new WaitForSeconds(timeAnimaShowCard);  
        updatePointCard(playerId, pointCard);

        yield return null;
    }

    public void animationOneMoreCardMe(List<int> listCard, Vector3 posMe, int pointCard, int playerId)
    {
        StartCoroutine(animaOneMoreCardMe(listCard, posMe, pointCard, playerId));
    }

    private IEnumerator animaOneMoreCardMe(List<int> listCard, Vector3 posMe, int pointCard, int playerId)
    {
        ShanAudioManager.Instance.startSoundActionDisCardsOneShot();

        shanCarderController.startDistributeCardOneShot();
        
        Vector3 scaleDes = scaleCardMe;        
        // Target is 1.3 units right of my second card. The loop moves the copy speedMove per fixed
        // step for about one second of summed deltaTime, pins its scale to scaleCardMe and tilts
        // it -10 degrees once it sits exactly on the target.
        posMe = stackCardMe.transform.GetChild(1).position;
        posMe.x += 1.3f;

        GameObject cardCopy = Instantiate(cardPrefab);        
        Destroy(cardCopy, 5f);
        listCardTrash.Add(cardCopy);

        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        cardModel.setSortingOrder(5);

        cardCopy.transform.position = posCreateCard;

        float time = 0;
        while (time <= 1)
        {
            float scale = scaleCurve.Evaluate(time);
            time += Time.deltaTime;
            if (cardCopy != null)
            {
                Vector3 nextPosition = Vector3.MoveTowards(cardCopy.transform.position, posMe, speedMove);
                cardCopy.transform.position = nextPosition;

                // update scale
                float scaleDeltaX = Mathf.Abs(scaleDes.x - 1);
                float scaleDeltaY = Mathf.Abs(scaleDes.y - 1);
                scaleDeltaX *= scale;
                scaleDeltaY *= scale;
                Vector3 scaleToUp = scaleDes;
                cardCopy.transform.localScale = scaleToUp;
                if(cardCopy.transform.position == posMe)
                {
                    cardCopy.transform.eulerAngles = new Vector3(0, 0, -10);
                }
            }
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForFixedUpdate();

        int count = 0;
        foreach(int cardIndex in listCard)
        {
            CardModel cardModelMe = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModelMe.cardIndex = cardIndex;
            cardModelMe.isFaceUp = true;
            count++;
        }
        yield return new WaitForEndOfFrame();

        ShanStackCardController shanStackCardController = this.stackCardMe.GetComponent<ShanStackCardController>();
        // This older path reveals the three cards through ShanStackCardController, where the new
        // path uses ShanStackCardNewController.
        shanStackCardController.startXoeAndLatLa3();


        yield return new WaitForEndOfFrame();
        Destroy(cardCopy);

        yield return new WaitForSeconds(timeAnimaShowCard);

        updatePointCard(playerId, pointCard);
    }

    public void animationOneMoreCardOtherNew(int playerId)
    {
        StartCoroutine(animaOneMoreCardOtherNew(playerId));
    }
    
    /// <summary>
    /// New extra card for another player; runs only for a player with a stack. Child 2's local
    /// scale and world position become the copy's target; after the copy lands, the stack Animator
    /// is enabled and onXoeBai3OneMoreCard is called, and the copy is destroyed after the next end
    /// of frame.
    /// </summary>
    private IEnumerator animaOneMoreCardOtherNew(int playerId)
    {
        if (mapPlayerIdCardStack.ContainsKey(playerId))
        {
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

            Destroy(cardCopy, 5f);
            listCardTrash.Add(cardCopy);

            CardModel cardModel = cardCopy.GetComponent<CardModel>();
            cardModel.setSortingOrder(5);

            StartCoroutine(animationOneCardNew(cardCopy, posDes, scaleDes, 10));

            yield return new WaitUntil(() => cardModel.isMoveDone);

            cardStack.GetComponent<Animator>().enabled = true;
            ShanStackCardNewController shanStackCardController = cardStack.GetComponent<ShanStackCardNewController>();
            shanStackCardController.onXoeBai3OneMoreCard();

            yield return new WaitForEndOfFrame();

            Destroy(cardCopy);

            yield return new WaitForSeconds(timeAnimaShowCard);
        }        

        yield return null;
    }

    public void animationOneMoreCardOther(Vector3 posDes, int playerId)
    {
        StartCoroutine(animaOneMoreCardOther(posDes, playerId));
    }

    /// <summary>
    /// Older extra card for another player: starts one copy towards posDes but waits only
    /// timedeltaCard, then clearCardTrash destroys that copy and any other listed ones. The third
    /// card of the player's stack then gets ToggleFace(false) and startXoeBai3La; a player without
    /// a stack only sees the short flight.
    /// </summary>
    private IEnumerator animaOneMoreCardOther(Vector3 posDes, int playerId)
    {
        shanCarderController.startDistributeCardOneShot();

        Vector3 scaleDes = scaleOtherFaceDown;
        StartCoroutine(animationOneCard(posDes, scaleDes, false));
        yield return new WaitForSeconds(timedeltaCard);

        clearCardTrash();
        GameObject cardStackOther = null;
        if (mapPlayerIdCardStack.ContainsKey(playerId))
        {
            cardStackOther = mapPlayerIdCardStack[playerId];
        }
        
        if (cardStackOther != null)
        {
            CardModel cardModelCard3 = cardStackOther.transform.GetChild(2).GetComponent<CardModel>();
            cardModelCard3.ToggleFace(false);

            ShanStackCardController shanStackCardController = cardStackOther.GetComponent<ShanStackCardController>();
            shanStackCardController.startXoeBai3La();
        }                
    }

    /// <summary>
    /// Reveals a hand: mine is redrawn at once by onDrawShowCardMe, while another player's stack is
    /// animated by animaShowCardNew only if it exists. A zero posShowCard turns off the move; the
    /// 1.5 lift comes after that test, so the coroutine still compares (0, 1.5, 0) against the
    /// stack position.
    /// </summary>
    public void animationShowCardNew(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMe)
    {
        if (isMe)
        {
            this.onDrawShowCardMe(listCardIndex, posShowCard);
        }
        else
        {
            bool isMove = true;
            if (posShowCard == Vector3.zero)
            {
                isMove = false;
            }
            posShowCard.y += 1.5f;
            if (mapPlayerIdCardStack.ContainsKey(playerId))
            {
                StartCoroutine(animaShowCardNew(playerId, listCardIndex, posShowCard, isMove));
            }
        }        
    }

    /// <summary>
    /// Builds my stack with its Animator on when no deal created one, writing each index face up
    /// and showing its sprite. Otherwise it counts children with an enabled SpriteRenderer and
    /// rewrites faces only when that count differs from listCardIndex.Count: 2 visible and a 3-card
    /// list rewrites all three, 3 visible and 3 listed changes nothing.
    /// </summary>
    private void onDrawShowCardMe(List<int> listCardIndex, Vector3 posMe)
    {
        if (this.stackCardMe == null)
        {
            this.stackCardMe = Instantiate(cardStackPrefab);
            this.stackCardMe.transform.parent = trash.transform;
            this.stackCardMe.transform.position = posMe;
            this.stackCardMe.transform.localScale = scaleCardMe;
            this.stackCardMe.GetComponent<Animator>().enabled = true;

            int count = 0;
            foreach (int cardIndex in listCardIndex)
            {
                CardModel cardModel = this.stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
                cardModel.cardIndex = cardIndex;
                cardModel.ToggleFace(true);
                cardModel.hideShowSpriteRenderer(true);

                count++;
            }
        }
        else
        {
            int countIndexShow = 0;
            for(int i = 0; i < stackCardMe.transform.childCount; i++)
            {
                CardModel cardModelCard = stackCardMe.transform.GetChild(i).GetComponent<CardModel>();
                if(cardModelCard.getSpriteRenderer().enabled)
                {
                    countIndexShow++;
                }
            }
            if (countIndexShow != listCardIndex.Count)
            {
                int count = 0;                
                foreach (int cardIndex in listCardIndex)
                {
                    CardModel cardModel = this.stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
                    cardModel.cardIndex = cardIndex;
                    cardModel.ToggleFace(true);
                    cardModel.hideShowSpriteRenderer(true);

                    count++;
                }
            }
        }
    }

    /// <summary>
    /// Moves or scales another player's stack into its show state, then writes the revealed
    /// indices, enables the Animator and calls onShowCard. The size animation is skipped when the
    /// stack already sits at posShowCard, which also keeps khoangCachTotal from being zero in the
    /// division below. The loop ends on a snap or once summed deltaTime passes 1.
    /// </summary>
    private IEnumerator animaShowCardNew(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMove)
    {

        GameObject cardStack = mapPlayerIdCardStack[playerId];
        Vector3 localScaleStart = cardStack.transform.localScale;

        Vector3 scaleDes = new Vector3(1.5f, 1.5f, 1);
        if(posShowCard != cardStack.transform.position)
        {
            Vector3 posStartMove = cardStack.transform.position;
            Vector3 vectorKhoangCachTotal = posShowCard - posStartMove;
            float khoangCachTotal = Vector3.SqrMagnitude(vectorKhoangCachTotal);

            float time = 0;
            while (time <= 1)
            {
                time += Time.deltaTime;
                if (isMove)
                {
                    Vector3 nextPosition = Vector3.MoveTowards(cardStack.transform.position, posShowCard, speedMoveCardStack);
                    cardStack.transform.position = nextPosition;

                    Vector3 vectorKhoangCachMove = cardStack.transform.position - posStartMove;
                    float khoangCachMove = Vector3.SqrMagnitude(vectorKhoangCachMove);
                    // Scale follows the ratio of squared distances, so it lags the position:
                    // halfway along the ratio is 0.25, and a stack going from 0.7 to 1.5 is at 0.7
                    // + 0.8 × 0.25 = 0.9.
                    float valueRatioDistance = khoangCachMove / khoangCachTotal;

                    // update scale
                    float scaleDeltaX = Mathf.Abs(scaleDes.x - localScaleStart.x);
                    float scaleDeltaY = Mathf.Abs(scaleDes.y - localScaleStart.y);
                    scaleDeltaX *= valueRatioDistance;
                    scaleDeltaY *= valueRatioDistance;
                    Vector3 scaleToUp = Vector3.zero;

                    // Covers both growing and shrinking towards scaleDes by adding or subtracting
                    // the absolute gap.
                    if (scaleDes.x > localScaleStart.x)
                    {
                        scaleToUp = new Vector3(localScaleStart.x + scaleDeltaX, localScaleStart.y + scaleDeltaY, localScaleStart.z);
                    }
                    else
                    {
                        scaleToUp = new Vector3(localScaleStart.x - scaleDeltaX, localScaleStart.y - scaleDeltaY, localScaleStart.z);
                    }

                    cardStack.transform.localScale = scaleToUp;


                    if (valueRatioDistance >= 1)
                    {
                        cardStack.transform.position = posShowCard;
                        break;
                    }
                }
                else
                {
                    // Without a move, only the scale vector steps by speedMoveCardStack towards
                    // (1.5, 1.5, 1) and snaps once the squared gap falls below 0.05; from (0.7,
                    // 0.7, 1) the gap is about 1.13, so at the default 0.3 it takes four steps.
                    Vector3 scaleUpTo = Vector3.MoveTowards(cardStack.transform.localScale, scaleDes, speedMoveCardStack);
                    cardStack.transform.localScale = scaleUpTo;
                    Vector3 vectorKhoangCachScale = scaleDes - cardStack.transform.localScale;
                    float khoangCachMove = Vector3.SqrMagnitude(vectorKhoangCachScale);
                    if (khoangCachMove < 0.05f)
                    {
                        cardStack.transform.localScale = scaleDes;
                        break;
                    }
                }
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForFixedUpdate();
        }

        // Each listed index goes to the matching child, which is made visible and face up;
        // listCardIndex must not be longer than the stack's child count.
        int count = 0;
        foreach (int cardIndex in listCardIndex)
        {
            GameObject cardModelOtherObject = cardStack.transform.GetChild(count).gameObject;
            SpriteRenderer spriteRenderer = cardModelOtherObject.GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = true;
            CardModel cardModelOther = cardModelOtherObject.GetComponent<CardModel>();            
            cardModelOther.cardIndex = cardIndex;
            cardModelOther.isFaceUp = true;
            count++;
        }

        cardStack.GetComponent<Animator>().enabled = true;
        ShanStackCardNewController shanStackCardController = cardStack.GetComponent<ShanStackCardNewController>();
        shanStackCardController.onShowCard();

        yield return null;
    }

    /// <summary>
    /// Older reveal: same zero test and 1.5 lift as animationShowCardNew, starting animaShowCard
    /// only for a player with a stack.
    /// </summary>
    public void animationShowCard(int playerId, List<int> listCardIndex, Vector3 posShowCard)
    {
        bool isMove = true;
        if (posShowCard == Vector3.zero)
        {
            isMove = false;
        }
        posShowCard.y += 1.5f;
        if (mapPlayerIdCardStack.ContainsKey(playerId))
        {
            StartCoroutine(animaShowCard(playerId, listCardIndex, posShowCard, isMove));
        }
    }

    /// <summary>
    /// Older reveal coroutine. When moving, the stack steps speedMoveCardStack towards the target
    /// each fixed update while its scale is the start plus the absolute gap times scaleCurve at the
    /// current time, snapping to 1.5 on arrival; without a move the scale is left as it is. Then
    /// the faces are written and startLatBai runs.
    /// </summary>
    private IEnumerator animaShowCard(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMove)
    {

        GameObject cardStack = mapPlayerIdCardStack[playerId];
        Vector3 scaleCurrent = cardStack.transform.localScale;
        Vector3 scaleDes = new Vector3(1.5f, 1.5f, 1);
        if(isMove)
        {
            float time = 0;
            while (time <= 1)
            {
                float scale = scaleCurve.Evaluate(time);
                time += Time.deltaTime;

                Vector3 nextPosition = Vector3.MoveTowards(cardStack.transform.position, posShowCard, speedMoveCardStack);
                cardStack.transform.position = nextPosition;

                // update scale
                float scaleDeltaX = Mathf.Abs(scaleDes.x - scaleCurrent.x);
                float scaleDeltaY = Mathf.Abs(scaleDes.y - scaleCurrent.y);
                scaleDeltaX *= scale;
                scaleDeltaY *= scale;
                Vector3 scaleToUp = new Vector3(scaleCurrent.x + scaleDeltaX, scaleCurrent.y + scaleDeltaY, 1);
                cardStack.transform.localScale = scaleToUp;
                yield return new WaitForFixedUpdate();
                if (cardStack.transform.position == posShowCard)
                {
                    cardStack.transform.localScale = scaleDes;
                    break;
                }
            }
            yield return new WaitForFixedUpdate();
        }
            
        int count = 0;
        foreach (int cardIndex in listCardIndex)
        {
            GameObject cardModelOtherObject = cardStack.transform.GetChild(count).gameObject;
            SpriteRenderer spriteRenderer = cardModelOtherObject.GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = true;
            CardModel cardModelOther = cardModelOtherObject.GetComponent<CardModel>();
            cardModelOther.cardIndex = cardIndex;
            cardModelOther.isFaceUp = true;
            count++;
        }

        ShanStackCardController shanStackCardController = cardStack.GetComponent<ShanStackCardController>();
        shanStackCardController.startLatBai();

        yield return null;
    }

    /// <summary>
    /// Destroys every object in listCardTrash, including stack children that animationOneCardNew
    /// added, and empties the list.
    /// </summary>
    private void clearCardTrash()
    {
        foreach (GameObject obj in listCardTrash)
        {
            Destroy(obj);
        }
        listCardTrash.Clear();
    }

    /// <summary>
    /// Flies a new copy from posCreateCard towards posDes for about one second of summed deltaTime,
    /// sizing it to scaleCardMe or scaleOtherFaceDown by isToMe and tilting it -10 degrees on
    /// arrival. The copy is not added to listCardTrash.
    /// </summary>
    private IEnumerator animationMoreCardMe(Vector3 posDes, Vector3 scaleDes, bool isToMe)
    {
        GameObject cardCopy = Instantiate(cardPrefab);
        cardCopy.transform.position = posCreateCard;

        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        cardModel.setSortingOrder(4);

        Vector3 scaleTo = new Vector3();
        if (isToMe)
        {
            scaleTo = scaleCardMe;
        }
        else
        {
            scaleTo = scaleOtherFaceDown;
        }

        float time = 0;
        while (time <= 1)
        {
            float scale = scaleCurve.Evaluate(time);
            time += Time.deltaTime;
            if (cardCopy != null)
            {
                Vector3 nextPosition = Vector3.MoveTowards(cardCopy.transform.position, posDes, speedMove);
                cardCopy.transform.position = nextPosition;

                // update scale
                float scaleDeltaX = Mathf.Abs(scaleDes.x - 1);
                float scaleDeltaY = Mathf.Abs(scaleDes.y - 1);
                scaleDeltaX *= scale;
                scaleDeltaY *= scale;
                Vector3 scaleToUp = scaleTo;
                cardCopy.transform.localScale = scaleToUp;
                if (cardCopy.transform.position == posDes)
                {
                    cardCopy.transform.eulerAngles = new Vector3(0, 0, -10);
                }
            }
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForFixedUpdate();        
    }

    /// <summary>
    /// Moves a new copy towards posDes by speedMove per fixed step until summed deltaTime passes 1,
    /// keeping its scale at scaleCardMe for me or scaleOtherFaceDown otherwise. The copy is only
    /// registered in listCardTrash; the caller destroys it through clearCardTrash or Reset.
    /// </summary>
    private IEnumerator animationOneCard(Vector3 posDes, Vector3 scaleDes, bool isToMe)
    {
        GameObject cardCopy = Instantiate(cardPrefab);
        cardCopy.transform.position = posCreateCard;

        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        listCardTrash.Add(cardCopy);

        Vector3 scaleTo = new Vector3();
        if (isToMe)
        {
            scaleTo = scaleCardMe;
        }
        else
        {
            scaleTo = scaleOtherFaceDown;
        }

        float time = 0;
        while (time <= 1)
        {
            float scale = scaleCurve.Evaluate(time);
            time += Time.deltaTime;
            // A copy destroyed by clearCardTrash compares equal to null under Unity's object
            // equality, so the loop just idles until its time runs out.
            if (cardCopy != null)
            {
                Vector3 nextPosition = Vector3.MoveTowards(cardCopy.transform.position, posDes, speedMove);
                cardCopy.transform.position = nextPosition;

                // update scale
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
    /// Flies an existing object from posCreateCard to posDes along the path given by
    /// ShanUtils.Parabola, scaling it towards scaleDes and rotating it towards angleRota in step
    /// with the distance covered. Its CardModel's isMoveDone is false during the flight and true
    /// after, which the extra-card coroutines wait on.
    /// </summary>
    private IEnumerator animationOneCardNew(GameObject cardCopy, Vector3 posDes, Vector3 scaleDes, float angleRota)
    {
        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        cardModel.isMoveDone = false;

        Vector3 vectorKhoangCachTotal = posDes - posCreateCard;
        float khoangCachTotal = Vector3.SqrMagnitude(vectorKhoangCachTotal);

        listCardTrash.Add(cardCopy);

        Vector3 localScaleStart = cardCopy.transform.localScale;

        float time = 0;
        while (time <= 1)
        {
            // time is the parabola parameter, so the last step uses a value just above 1.
            time += Time.deltaTime * speedMove;
            if (cardCopy != null)
            {                
                Vector2 nextPosition = ShanUtils.Parabola(posCreateCard, posDes, 1, time);
                // Parabola returns a Vector2, so this assignment sets z to 0.
                cardCopy.transform.position = nextPosition;

                Vector3 vectorKhoangCachMove = cardCopy.transform.position - posCreateCard;
                float khoangCachMove = Vector3.SqrMagnitude(vectorKhoangCachMove);
                // Ratio of squared distances from the spawn point, driving scale and rotation. For
                // my dealt card going from local 0.35 to 1, a ratio of 0.5 gives 0.35 + 0.65 × 0.5
                // = 0.675 and half of angleRota.
                float valueRatioDistance = khoangCachMove / khoangCachTotal;

                // update scale
                float scaleDeltaX = Mathf.Abs(scaleDes.x - localScaleStart.x);
                float scaleDeltaY = Mathf.Abs(scaleDes.y - localScaleStart.y);
                scaleDeltaX *= valueRatioDistance;
                scaleDeltaY *= valueRatioDistance;
                Vector3 scaleToUp = Vector3.zero;
                if(scaleDes.x > localScaleStart.x)
                {
                    scaleToUp = new Vector3(localScaleStart.x + scaleDeltaX, localScaleStart.y + scaleDeltaY, localScaleStart.z);
                }
                else
                {
                    scaleToUp = new Vector3(localScaleStart.x - scaleDeltaX, localScaleStart.y - scaleDeltaY, localScaleStart.z);
                }

                cardCopy.transform.localScale = scaleToUp;

                float valueRotaDe = angleRota * valueRatioDistance;
                // An angle about Vector3.back equals the negated angle about the z axis.
                Quaternion rota = Quaternion.AngleAxis(valueRotaDe, Vector3.back);
                cardCopy.transform.rotation = rota;
            }

            yield return new WaitForFixedUpdate();
        }

        cardModel.isMoveDone = true;
    }

    /// <summary>
    /// Returns 0 for a player never given a count.
    /// </summary>
    public int getCountCardCurrentUser(int playerId)
    {
        if (mapUserCountCard.ContainsKey(playerId))
        {
            return mapUserCountCard[playerId];
        }
        return 0;
    }
    
    /// <summary>
    /// Overwrites any earlier count for the player; Remove before Add avoids the duplicate-key
    /// exception of Dictionary.Add.
    /// </summary>
    public void setCountCardUser(int playerId, int countCard)
    {
        if (mapUserCountCard.ContainsKey(playerId))
        {
            mapUserCountCard.Remove(playerId);
        }
        mapUserCountCard.Add(playerId, countCard);
    }


    /// <summary>
    /// Tears down a round: destroys the trash children (all stacks built here), other stacks,
    /// flying cards, point views and result markers, empties every map and list, and clears the
    /// deal handle so the next New or Sort deal can start. Coroutines already running are not
    /// stopped.
    /// </summary>
    public void Reset()
    {
        List<GameObject> listTrash = new List<GameObject>();

        for (int i = 0; i < trash.transform.childCount; i++)
        {
            listTrash.Add(trash.transform.GetChild(i).gameObject);
        }

        foreach (GameObject obj in listTrash)
        {            
            Destroy(obj);
        }

        foreach (GameObject card in listStackCardOther)
        {
            Destroy(card);
        }
        listStackCardOther.Clear();

        foreach (GameObject card in listCardTrash)
        {
            Destroy(card);
        }
        listCardTrash.Clear();

        foreach (GameObject obj in mapPlayerPointView.Values)
        {
            Destroy(obj);
        }
        mapPlayerPointView.Clear();


        foreach (GameObject obj in listAnimaWinLose)
        {
            Destroy(obj);
        }
        listAnimaWinLose.Clear();

        mapPlayerIdCardStack.Clear();

        // stackCardMe keeps its reference, but once destruction completes Unity's equality treats
        // it as null, which is what the stackCardMe == null checks in viewPointCard and
        // onDrawShowCardMe see.
        Destroy(stackCardMe);
        // After this, both isAllUser checks return true and every count reads 0 until
        // setCountCardUser runs again.
        mapUserCountCard.Clear();

        ienumeratorDistributeCard = null;
    }
}
