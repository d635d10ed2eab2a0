/*
 * Deals cards and shows hands at the table. animationDistributeCard clears the table and runs a
 * coroutine that sends one temporary card per round to every known seat. It then swaps those cards
 * for stack prefabs: a large stack for the local player, filled and revealed, and small face-down
 * stacks for the others, keyed by seat card position in dicStackCardOther.
 * animationDistributeCard2 adds one more card to those same stacks, so the first deal must run
 * before it. DicPlayerIdPosition must be set before any deal, and Distributed fires when each deal
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DistributeCard2 : MonoBehaviour
{

    public GameObject cardPrefab;
    /// <summary>
    /// Most world units a flying card moves per MoveTowards step. At 0.2 a card going from (0,4,0)
    /// to the origin needs 20 steps.
    /// </summary>
    public float speedMove = 0.2f;
    /// <summary>
    /// Pause between card launches. With 4 players and 3 cards, 12 launches take about 0.6 s.
    /// </summary>
    public float timedeltaCard = 0.05f;

    public AnimationCurve scaleCurve;

    public Vector3 scaleCardMe = new Vector3(2, 2, 1);
    public Vector3 scaleOtherFaceUp = new Vector3(1, 1, 1);
    public Vector3 scaleOtherFaceDown = new Vector3(0.7f, 0.7f, 1);

    /// <summary>
    /// Offset added to a seat's posSeat when another player's hand is shown face up.
    /// </summary>
    public Vector3 deltaPosCardUp = new Vector3(0, 0.7f, 0);
    public GameObject stackCardPrefab;

    public Game9KSound game9KSound;
    public Game9KAnimation game9KAnimation;

    private Dictionary<int, GameObject> mapCards;
    /// <summary>
    /// Holds only the most recently started coroutine. Each call overwrites it, and earlier
    /// coroutines keep running.
    /// </summary>
    private IEnumerator ienumeratorDistributeCard;
    //Danh sách vật trổ rác
    private List<GameObject> listCardTrash;
    /// <summary>
    /// Every stack prefab instance made by a deal, so Reset can destroy it even if the instance
    /// never entered dicStackCardOther.
    /// </summary>
    private List<GameObject> listCardStackTrash;

    private GameObject stackCardMe;
    /// <summary>
    /// Keyed by exact Vector3 equality, so lookups must use the same posCard values that
    /// PlayerPositionEntity stores.
    /// </summary>
    private Dictionary<Vector3, GameObject> dicStackCardOther;
    /// <summary>
    /// Player ids that are missing from this map are skipped in every loop and add no delay.
    /// </summary>
    private Dictionary<int, PlayerPositionEntity> dicPlayerIdPosition;
    /// <summary>
    /// Number of deal rounds. Each round sends one flying card to each seat.
    /// </summary>
    public int cardPerUser = 3;

    //Get Set
    //============================
    public GameObject StackCardMe
    {
        get
        {
            return stackCardMe;
        }

        set
        {
            stackCardMe = value;
        }
    }

    public int CardPerUser
    {
        get
        {
            return cardPerUser;
        }

        set
        {
            cardPerUser = value;
        }
    }

    public Dictionary<int, PlayerPositionEntity> DicPlayerIdPosition
    {
        get
        {
            return dicPlayerIdPosition;
        }

        set
        {
            dicPlayerIdPosition = value;
        }
    }

    //Events Handle
    public event CardEventHandler Distributed;

    private void Awake()
    {
        // Created in Awake, while the two trash lists are created only in Start, so Reset needs
        // Start to have run first.
        dicStackCardOther = new Dictionary<Vector3, GameObject>();
        // Replaces any Inspector value with the component on this GameObject.
        game9KAnimation = GetComponent<Game9KAnimation>();
    }
    // Use this for initialization
    void Start()
    {
        mapCards = new Dictionary<int, GameObject>();
        listCardTrash = new List<GameObject>();
        listCardStackTrash = new List<GameObject>();
    }
    
	// Update is called once per frame
	void Update ()
	{
	}

    //animationCard
    public void animationDistributeCard(List<int> listIndexCardMe, List<int> playerIds, GameObject panelStackCard)
    {
        // Destroys last round's stacks, flying cards and own stack before the new deal.
        Reset();
        ienumeratorDistributeCard = animationStackCard(listIndexCardMe, playerIds, panelStackCard);
        StartCoroutine(ienumeratorDistributeCard);
    }

    public void animationDistributeCard2(List<int> listIndexCardMe, List<int> playerIds, GameObject panelStackCard)
    {
        // There is no Reset here, because the coroutine writes into stackCardMe and the
        // dicStackCardOther entries left by the first deal.
        ienumeratorDistributeCard = animationStackCard2(listIndexCardMe, playerIds, panelStackCard);
        StartCoroutine(ienumeratorDistributeCard);
    }

    public void animationCardOther(Dictionary<Vector3,List<int>> dictionary, bool isFaceUp)
    {
        // Clears old stacks first, because animationStackCardOther uses Dictionary.Add, which
        // throws on a key that already exists.
        ClearOtherStackCard();
        ienumeratorDistributeCard = animationStackCardOther(dictionary, isFaceUp);
        StartCoroutine(ienumeratorDistributeCard);
    }

    public void xoeBaiCardOther(int playerId, List<int> listIndexCard, bool isFaceUp)
    {
        ienumeratorDistributeCard = latBaiStackCardOther( playerId,  listIndexCard,  isFaceUp);
        StartCoroutine(ienumeratorDistributeCard);
    }

    private IEnumerator animationStackCard(List<int> listIndexCardMe,List<int> playerIds, GameObject parentPanel)
    {
        game9KSound.startSoundActionDisCards();
        // Stays Vector3.zero if the local player is missing from playerIds or from the map, and
        // the own stack then appears at the origin.
        Vector3 posMe = Vector3.zero;
        for (int i = 0; i < cardPerUser; i++)
        {
            foreach (int playerId in playerIds)
            {
                if (dicPlayerIdPosition.ContainsKey(playerId))
                {
                    PlayerPositionEntity playerPositionEntity = dicPlayerIdPosition[playerId];
                    if (!playerPositionEntity.isItMe)
                    {
                        StartCoroutine(animationOneCard(playerPositionEntity.posCard, scaleOtherFaceDown, false));
                    }
                    else
                    {
                        posMe = playerPositionEntity.posCard;
                        StartCoroutine(animationOneCard(playerPositionEntity.posCard, scaleCardMe, true));
                    } 
                    // Cards go round-robin: with players A and B and three cards the order is
                    // A,B,A,B,A,B.
                    yield return new WaitForSeconds(timedeltaCard);
                }
            }
        }
        
        game9KAnimation.stopDealer();
        game9KSound.stopSoundAction();
        // Destroys every flying copy, including those still moving. Their coroutines keep looping
        // but skip work because the copy now compares equal to null.
        clearCardTrash();

        //create card me
        stackCardMe = Instantiate(stackCardPrefab);
        stackCardMe.transform.position = posMe;
        stackCardMe.transform.localScale = scaleCardMe;
        // Assigning transform.parent keeps the world position and scale just set and recomputes
        // the local values relative to parentPanel.
        stackCardMe.transform.parent = parentPanel.transform;

        //show card me
        int count = 0;
        foreach( int index  in listIndexCardMe)
        {
            CardModel cardModel = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModel.cardIndex = index;
            count++;
        }

        listCardStackTrash.Add(stackCardMe);


        //create card other
        foreach (int playerId in playerIds)
        {
            if (dicPlayerIdPosition.ContainsKey(playerId))
            {
                PlayerPositionEntity playerPositionEntity = dicPlayerIdPosition[playerId];
                if (!playerPositionEntity.isItMe)
                {
                    Vector3 posLatBai = playerPositionEntity.posCard;
                    GameObject stackCardOther = Instantiate(stackCardPrefab);
                    stackCardOther.transform.position = posLatBai;
                    stackCardOther.transform.localScale = scaleOtherFaceDown;
                    StackCardController stackCardController = stackCardOther.GetComponent<StackCardController>();
                    stackCardController.xoeBai2la();
                    // If a second player shares a posCard, that stack is still created and tracked
                    // in the trash list, but FoldCards and latBaiStackCardOther cannot reach it.
                    if (!dicStackCardOther.ContainsKey(posLatBai))
                    {
                        dicStackCardOther.Add(posLatBai, stackCardOther);
                    }
                    listCardStackTrash.Add(stackCardOther);
                }
                
            }
        }

        // The own stack goes to state 3 and, 0.5 s later, to state 4, the reveal. Distributed
        // fires 1 s after that.
        StackCardController stackCardMeController = stackCardMe.GetComponent<StackCardController>();
        stackCardMeController.xoeBai2la();
        yield return new WaitForSeconds(0.5f);

        stackCardMeController.latBai2la();
        yield return new WaitForSeconds(1f);
        // Checked for null because the delegate is null when nobody has subscribed.
        if (Distributed != null)
        {
            Distributed(this, new CardEventArgs());
        }
        yield return null;
    }

    private IEnumerator animationStackCard2(List<int> listIndexCardMe, List<int> playerIds, GameObject parentPanel)
    {
        game9KSound.startSoundActionDisCards();
        for (int i = 0; i < cardPerUser; i++)
        {
            foreach (int playerId in playerIds)
            {
                if (dicPlayerIdPosition.ContainsKey(playerId))
                {
                    PlayerPositionEntity playerPositionEntity = dicPlayerIdPosition[playerId];
                    if (!playerPositionEntity.isItMe)
                    {
                        StartCoroutine(animationOneCard(playerPositionEntity.posCard, scaleOtherFaceDown, false));
                    }
                    else
                    {
                        StartCoroutine(animationOneCard(playerPositionEntity.posCard, scaleCardMe, true));
                    }
                    yield return new WaitForSeconds(timedeltaCard);
                }
            }
        }

        game9KAnimation.stopDealer();
        game9KSound.stopSoundAction();
        clearCardTrash();

        //show card me
        int count = 2;
        foreach (int index in listIndexCardMe)
        {
            CardModel cardModel = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            cardModel.cardIndex = index;
            count++;
        }


        //updateStackCardOther
        foreach (int playerId in playerIds)
        {
            if (dicPlayerIdPosition.ContainsKey(playerId))
            {
                PlayerPositionEntity playerPositionEntity = dicPlayerIdPosition[playerId];
                if (!playerPositionEntity.isItMe)
                {
                    // Every other listed seat must already have a stack, or the indexer throws
                    // KeyNotFoundException.
                    GameObject stackCardOther = dicStackCardOther[playerPositionEntity.posCard];
                    stackCardOther.transform.position = playerPositionEntity.posCard;
                    stackCardOther.transform.localScale = scaleOtherFaceDown;
                    StackCardController stackCardController = stackCardOther.GetComponent<StackCardController>();
                    // Other seats go to state 6 and the own stack to state 5.
                    stackCardController.xoeBai3la();
                }
            }
        }


        StackCardController stackCardMeController = stackCardMe.GetComponent<StackCardController>();
        stackCardMeController.latBaiLaThu3();
        yield return new WaitForSeconds(1f);
        if (Distributed != null)
        {
            Distributed(this, new CardEventArgs());
        }
        yield return null;
    }

    private IEnumerator animationStackCardOther(Dictionary<Vector3, List<int>> dictionary, bool isFaceUp)
    {
        foreach (Vector3 posSeat in dictionary.Keys)
        {
            game9KSound.startSoundFlip();
            List<int> listIndex = dictionary[posSeat];
            GameObject stackCardOther = Instantiate(stackCardPrefab);
            StackCardController stackCardController = stackCardOther.GetComponent<StackCardController>();
            // Added before it is set up. posSeat comes from the caller and must equal the seat's
            // posCard, so that latBaiStackCardOther and FoldCards find it later.
            dicStackCardOther.Add(posSeat, stackCardOther);

            if (isFaceUp)
            {

                stackCardOther.transform.localScale = scaleOtherFaceUp;
                stackCardOther.transform.position = posSeat;
                int count = 0;
                foreach (int index in listIndex)
                {
                    CardModel cardModel = stackCardOther.transform.GetChild(count).GetComponent<CardModel>();
                    cardModel.cardIndex = index;
                    count++;
                }

                // Face-up stacks get their card indexes and then state 4. Face-down stacks get
                // state 3.
                stackCardController.latBai2la();
            }
            else
            {
                stackCardOther.transform.position = posSeat;
                stackCardOther.transform.localScale = scaleOtherFaceDown;
                stackCardController.xoeBai2la();
            }
            //Luu tru stackCardOther de xuong bai lan 2
            listCardStackTrash.Add(stackCardOther);
        }
        // A single 1 s wait after all seats. No event follows it.
        yield return new WaitForSeconds(1f);
    }



    private IEnumerator latBaiStackCardOther(int playerId, List<int> listIndexCard ,bool isFaceUp)
    {
        // For an unknown player the coroutine ends at once with no wait.
        if (dicPlayerIdPosition.ContainsKey(playerId))
        {
            PlayerPositionEntity playerPositionEntity = dicPlayerIdPosition[playerId];
            Vector3 posLatBai = playerPositionEntity.posCard;
            if (dicStackCardOther.ContainsKey(posLatBai))
            {
                GameObject stackCardOther = dicStackCardOther[posLatBai];
                game9KSound.startSoundFlip();

                StackCardController stackCardController =
                            stackCardOther.GetComponent<StackCardController>();

                if (isFaceUp)
                {
                    // A reveal moves the stack above the seat. For example, posSeat (3,-2,0)
                    // becomes (3,-1.3,0).
                    stackCardOther.transform.position = playerPositionEntity.posSeat + deltaPosCardUp;
                    stackCardOther.transform.localScale = scaleOtherFaceUp;
                    int count = 0;
                    foreach (int index in listIndexCard)
                    {
                        CardModel cardModel = stackCardOther.transform.GetChild(count).GetComponent<CardModel>();
                        cardModel.cardIndex = index;
                        SpriteRenderer spriteRenderer = cardModel.GetComponent<SpriteRenderer>();
                        // Moves each revealed card to the "Chip" sorting layer, so it draws by
                        // that layer's place in the layer order.
                        spriteRenderer.sortingLayerName = "Chip";
                        count++;
                    }
                    // Face up plays state 7. Face down keeps the position and plays state 3.
                    stackCardController.latBai3la();
                }
                else
                {
                    stackCardOther.transform.localScale = scaleOtherFaceDown;
                    stackCardController.xoeBai2la();
                }
            }
            // This wait runs whenever the player is known, even if no stack was found.
            yield return new WaitForSeconds(1f);
        }
    }

    private void clearCardTrash()
    {
        foreach (GameObject card in listCardTrash)
        {
            Destroy(card);
        }
        listCardTrash.Clear();
    }

    private IEnumerator animationOneCard(Vector3 posDes,Vector3 scaleDes, bool isToMe)
    {
        GameObject cardCopy = Instantiate(cardPrefab);
        // Every flying card starts at world (0,4,0).
        cardCopy.transform.position = new Vector3(0,4,0);
        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        listCardTrash.Add(cardCopy);

        Vector3 scaleTo = default(Vector3);
        // The card grows or shrinks from 1 toward the scale picked from isToMe, along scaleCurve.
        if (isToMe)
        {
            scaleTo = scaleCardMe;
        }
        else
        {
            scaleTo = scaleOtherFaceDown;
        }

        float time = 0;
        // The loop runs until the summed deltaTime passes 1. MoveTowards never overshoots, so a
        // card that arrives early waits at posDes. When the loop ends the copy is not destroyed;
        // clearCardTrash or Reset removes it.
        while (time <= 1)
        {
            float scale = scaleCurve.Evaluate(time);
            time += Time.deltaTime;
            // Needed because clearCardTrash can destroy the copy while this loop is still running.
            if (cardCopy != null)
            {
                Vector3 pos = Vector3.MoveTowards(cardCopy.transform.position, posDes, speedMove);
                cardCopy.transform.position = pos;
                float deltaScaleX = Mathf.Abs(scaleDes.x - 1);
                float deltaScaleY = Mathf.Abs(scaleDes.y - 1);
                deltaScaleX *= scale;
                deltaScaleY *= scale;
                Vector3 scaleMe = new Vector3(scaleTo.x < 1 ? 1 - deltaScaleX : 1 + deltaScaleX, scaleTo.y < 1 ? 1 - deltaScaleY : 1 + deltaScaleY, scaleTo.z);
                cardCopy.transform.localScale = scaleMe;
            }

            // Steps follow the fixed update, so speedMove is per physics step. At the default 0.02
            // s step, 0.2 per step is 10 units per second.
            yield return new WaitForFixedUpdate();
        }
    }

    public void FoldCards(int playerId)
    {
        if (dicPlayerIdPosition.ContainsKey(playerId))
        {
            PlayerPositionEntity playerPositionEntity = dicPlayerIdPosition[playerId];
            if (playerPositionEntity.isItMe)
            {
                // The own stack is reached through stackCardMe, and other seats through their
                // posCard key. Unknown players are ignored.
                stackCardMe.GetComponent<StackCardController>().Transperent2x();
            }else
            {
                
                Vector3 posLatBai = playerPositionEntity.posCard;
                if (dicStackCardOther.ContainsKey(posLatBai))
                {
                    GameObject stackCardOther = dicStackCardOther[posLatBai];
                    StackCardController stackCardController =
                                stackCardOther.GetComponent<StackCardController>();
                    stackCardController.Transperent2x();
                }
            }
        }
    }

    public void Reset()
    {
        // Stacks sit in both dicStackCardOther and listCardStackTrash, so both are cleared here.
        foreach (GameObject stackCard in dicStackCardOther.Values)
        {
            Destroy(stackCard);
        }
        dicStackCardOther.Clear();

        //Clear Card Trash
        foreach (GameObject card in listCardTrash)
        {
            Destroy(card);
        }
        listCardTrash.Clear();

        //Clear Stack Card create
        foreach(GameObject stackCard in listCardStackTrash)
        {
            Destroy(stackCard);
        }
        listCardStackTrash.Clear();

        // The field keeps its reference, which compares equal to null once the object is
        // destroyed.
        Destroy(stackCardMe);
    }

    public void ClearMe()
    {
        // Only the own stack is destroyed. Other seats, the trash lists and the field stay as they
        // are.
        Destroy(stackCardMe);
    }

    public void ClearOtherStackCard()
    {
        if(dicStackCardOther != null)
        {
            foreach (GameObject stackCard in dicStackCardOther.Values)
            {
                Destroy(stackCard);
            }
            dicStackCardOther.Clear();
        }
        
    }
}
