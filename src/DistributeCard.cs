/*
 * Animates dealing cards. For each of cardPerUser rounds, a temporary card flies from (0,4,0) to
 * every known player's card position, and the flying cards are then replaced by stack objects: a
 * larger stack for the local player, filled with card indices, and face-down stacks for the
 * others. Then Distributed is raised. Other players' stacks are indexed by card position in
 * dicStackCardOther so they can later be revealed or dimmed. Player ids missing from
 * dicPlayerIdPosition are skipped everywhere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DistributeCard : MonoBehaviour
{
    public GameObject cardPrefab;
    
    /// <summary>
    /// Sampled with the elapsed time from 0 to 1 to set how far a flying card has grown toward its
    /// target scale.
    /// </summary>
    public AnimationCurve scaleCurve;

    /// <summary>
    /// Largest distance a flying card moves in one step of Vector3.MoveTowards.
    /// </summary>
    public float speedMove = 0.2f;
    public float timedeltaCard = 0.05f;

    public GameObject stackCardPrefab;

    public Vector3 scaleCardMe = new Vector3(2f, 2f, 1f);
    public Vector3 scaleOtherFaceUp = new Vector3(1f, 1f, 1f);
    public Vector3 scaleOtherFaceDown = new Vector3(0.7f, 0.7f, 1f);


    /// <summary>
    /// Offset from a player's seat where a revealed stack is placed.
    /// </summary>
    public Vector3 deltaPosCardUp = new Vector3(0f, 0.7f, 0f);

    public int cardPerUser = 3;

    public Game9KSound game9KSound;
    public Game9KAnimation game9KAnimation;
    
    private Dictionary<int, GameObject> mapCards;

    private IEnumerator ienumeratorDistributeCard;

    /// <summary>
    /// Flying cards and stacks, destroyed together by clearCardTrash and Reset.
    /// </summary>
    private List<GameObject> listCardTrash;

    private GameObject stackCardMe;

    /// <summary>
    /// Keyed by card position, so each position holds one stack; FoldCards and latBaiStackCardOther
    /// reach a player's stack through the posCard of that player.
    /// </summary>
    private Dictionary<Vector3, GameObject> dicStackCardOther;

    /// <summary>
    /// Not created in this class; it has to be assigned through DicPlayerIdPosition before dealing,
    /// folding or revealing.
    /// </summary>
    private Dictionary<int, PlayerPositionEntity> dicPlayerIdPosition;

    public event CardEventHandler Distributed;

    public GameObject StackCardMe
    {
        get => stackCardMe;
        set => stackCardMe = value;
    }

    public int CardPerUser
    {
        get => cardPerUser;
        set => cardPerUser = value;
    }

    public Dictionary<int, PlayerPositionEntity> DicPlayerIdPosition
    {
        get => dicPlayerIdPosition;
        set => dicPlayerIdPosition = value;
    }

    void Awake()
    {
        // Created in Awake rather than Start, so ClearOtherStackCard can run on this dictionary
        // even before Start.
        dicStackCardOther = new Dictionary<Vector3, GameObject>();
        game9KAnimation = this.GetComponent<Game9KAnimation>();
    }

    void Start()
    {
        mapCards = new Dictionary<int, GameObject>();
        listCardTrash = new List<GameObject>();
    }


    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Reset runs first, so stacks from the previous deal are destroyed before new cards fly.
    /// </summary>
    public void animationDistributeCard(List<int> listIndexCardMe, List<int> playerIds, GameObject panelStackCard)
    {
        Reset();
        ienumeratorDistributeCard = animationStackCard(listIndexCardMe, playerIds, panelStackCard);
        StartCoroutine(ienumeratorDistributeCard);
    }

    /// <summary>
    /// Clearing first matters: animationStackCardOther uses Dictionary.Add, which throws on a
    /// position already present.
    /// </summary>
    public void animationCardOther(Dictionary<Vector3, List<int>> dictionary, bool isFaceUp)
    {
        ClearOtherStackCard();
        ienumeratorDistributeCard = animationStackCardOther(dictionary, isFaceUp);
        StartCoroutine(ienumeratorDistributeCard);
    }

    public void xoeBaiCardOther(int playerId, List<int> listIndexCard, bool isFaceUp)
    {
        ienumeratorDistributeCard = latBaiStackCardOther(playerId, listIndexCard, isFaceUp);
        StartCoroutine(ienumeratorDistributeCard);
    }

    /// <summary>
    /// For the local player the own stack is dimmed; for others, the stack at their posCard is
    /// dimmed, if one exists.
    /// </summary>
    public void FoldCards(int playerId)
    {
        if (this.dicPlayerIdPosition.ContainsKey(playerId))
        {
            var playerEntity = this.dicPlayerIdPosition[playerId];
            if (playerEntity.isItMe)
            {
                this.stackCardMe.GetComponent<StackCardController>().Transperent2x();
            }
            else
            {
                var posCard = playerEntity.posCard;
                if (this.dicStackCardOther.ContainsKey(posCard))
                {
                    var cardOtherObject = this.dicStackCardOther[posCard];
                    var stackCardController = cardOtherObject.GetComponent<StackCardController>();
                    stackCardController.Transperent2x();
                }
            }
        }
    }

    /// <summary>
    /// Rounds form the outer loop, so each player gets one card per round. With 3 cards and 4
    /// players that is 12 flights spaced timedeltaCard apart, 0.6 s at 0.05.
    /// </summary>
    private IEnumerator animationStackCard(List<int> listIndexCardMe, List<int> playerIds, GameObject parentPanel)
    {
        game9KSound.startSoundActionDisCards();

        var posMe = Vector3.zero;
        for (int i = 0; i < cardPerUser; i++)
        {
            foreach (var playerId in playerIds)
            {
                if (this.dicPlayerIdPosition.ContainsKey(playerId))
                {
                    var playerPositionEntity = this.dicPlayerIdPosition[playerId];

                    if (!playerPositionEntity.isItMe)
                    {
                        StartCoroutine(animationOneCard(playerPositionEntity.posCard, scaleOtherFaceDown, false));
                    }
                    else
                    {
                        // Stays Vector3.zero if the local player is not among playerIds.
                        posMe = playerPositionEntity.posCard;
                        StartCoroutine(animationOneCard(playerPositionEntity.posCard, scaleCardMe, true));
                    }

                    yield return new WaitForSeconds(timedeltaCard);
                }
            }
        }

        game9KAnimation.stopDealer();
        game9KSound.stopSoundAction();

        // animationOneCard checks cardCopy for null, so flights still running after their card is
        // destroyed just idle until their time is up.
        clearCardTrash();

        stackCardMe = Instantiate(stackCardPrefab);
        stackCardMe.transform.position = posMe;
        stackCardMe.transform.localScale = scaleCardMe;
        stackCardMe.transform.parent = parentPanel.transform;

        var count = 0;
        foreach (var indexCard in listIndexCardMe)
        {
            // Indices fill the prefab's children in order, so listIndexCardMe must not hold more
            // entries than the stack has children.
            var card = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
            card.cardIndex = indexCard;
            count++;
        }

        listCardTrash.Add(stackCardMe);

        foreach (var playerId in playerIds)
        {
            if (this.dicPlayerIdPosition.ContainsKey(playerId))
            {
                var playerPositionEntity = this.dicPlayerIdPosition[playerId];
                if (playerPositionEntity.isItMe == false)
                {
                    Vector3 posCard = playerPositionEntity.posCard;
                    GameObject stackCardOther = Instantiate(stackCardPrefab);
                    
                    stackCardOther.transform.position = posCard;
                    stackCardOther.transform.localScale = scaleOtherFaceDown;
                    StackCardController stackCardOtherController = stackCardOther.GetComponent<StackCardController>();
                    stackCardOtherController.xoeBai();

                    // If two players share a card position, only the first stack is kept here; the
                    // second is reachable only through listCardTrash.
                    if (!dicStackCardOther.ContainsKey(posCard))
                    {
                        dicStackCardOther.Add(posCard, stackCardOther);
                    }

                    listCardTrash.Add(stackCardOther);
                }
            }
        }

        StackCardController stackCardMeController = stackCardMe.GetComponent<StackCardController>();
        stackCardMeController.xoeBai();
        // The stack first gets xoeBai, then latBai after 0.5 s, and Distributed is raised 1 s
        // after that.
        yield return new WaitForSeconds(0.5f);
        stackCardMeController.latBai();
        yield return new WaitForSeconds(1);

        // bao cho GameModel - trả bài xong

        if (Distributed != null)
        {
            Distributed(this, new CardEventArgs());
        }

        yield return null;
    }

    private IEnumerator animationStackCardOther(Dictionary<Vector3, List<int>> dictionary, bool isFaceUp)
    {
        foreach (var position in dictionary.Keys)
        {
            game9KSound.startSoundFlip();
            var listIndexCard = dictionary[position];
            GameObject stackCardOther = Instantiate(stackCardPrefab);
            var stackCardOtherController = stackCardOther.GetComponent<StackCardController>();
            dicStackCardOther.Add(position, stackCardOther);
            if (isFaceUp)
            {
                stackCardOther.transform.localScale = scaleOtherFaceUp;
                stackCardOther.transform.position = position;
                var j = 0;
                foreach (var indexCard in listIndexCard)
                {
                    var card = stackCardOther.transform.GetChild(j).GetComponent<CardModel>();

                    card.cardIndex = indexCard;

                    j++;
                }

                stackCardOtherController.latBai();
            }
            else
            {
                stackCardOther.transform.position = position;
                stackCardOther.transform.localScale = scaleOtherFaceDown;
                stackCardOtherController.xoeBai();
            }
            // listCardTrash is created in Start, so this guards against calls made before then.
            if (listCardTrash != null) 
                listCardTrash.Add(stackCardOther);
        }

        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Face up moves the stack to seat + deltaPosCardUp, fills in the indices and puts each card on
    /// the "Chip" sorting layer; face down only rescales it. The 1 s wait happens only for known
    /// players.
    /// </summary>
    private IEnumerator latBaiStackCardOther(int playerId, List<int> listIndexCard, bool isFaceUp)
    {
        if (this.dicPlayerIdPosition.ContainsKey(playerId))
        {
            var playerPositionEntity = this.dicPlayerIdPosition[playerId];
            var posLatBai = playerPositionEntity.posCard;

            if (this.dicStackCardOther.ContainsKey(posLatBai))
            {
                var stackCardOther = this.dicStackCardOther[posLatBai];
                game9KSound.startSoundFlip();

                var stackCardOtherController = stackCardOther.GetComponent<StackCardController>();
                if (isFaceUp)
                {
                    stackCardOther.transform.position = playerPositionEntity.posSeat + deltaPosCardUp;
                    stackCardOther.transform.localScale = scaleOtherFaceUp;
                    var j = 0;
                    foreach (var indexCard in listIndexCard)
                    {
                        var card = stackCardOther.transform.GetChild(j).GetComponent<CardModel>();

                        card.cardIndex = indexCard;

                        var spriteRender = card.GetComponent<SpriteRenderer>();
                        spriteRender.sortingLayerName = "Chip";

                        j++;
                    }
                    stackCardOtherController.latBai();
                }
                else
                {
                    stackCardOther.transform.localScale = scaleOtherFaceDown;
                    stackCardOtherController.xoeBai();
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    private void clearCardTrash()
    {
        foreach (var card in listCardTrash)
        {
            Destroy(card);
        }

        listCardTrash.Clear();
    }

    /// <summary>
    /// Scale grows from 1 by |scaleDes - 1| times the curve value, with the direction set by
    /// isToMe. For example, scaleDes.x of 2 at a curve value of 0.5 gives 1.5, and 0.7 gives 1 -
    /// 0.15 = 0.85.
    /// </summary>
    private IEnumerator animationOneCard(Vector3 posDes, Vector3 scaleDes, bool isToMe)
    {
        GameObject cardCopy = Instantiate(cardPrefab);
        cardCopy.transform.position = new Vector3(0f, 4, 0);
        CardModel cardModel = cardCopy.GetComponent<CardModel>();
        listCardTrash.Add(cardCopy);

        var scaleTo = new Vector3();
        if (isToMe)
        {
            scaleTo = scaleCardMe;
        }
        else
        {
            scaleTo = scaleOtherFaceDown;
        }

        float time = 0;
        while (time <= 1f)
        {
            float scale = scaleCurve.Evaluate(time);
            // Time advances by Time.deltaTime while each step waits for a fixed update, and the
            // curve is sampled before the increment.
            time += Time.deltaTime;

            if (cardCopy != null)
            {
                // With speedMove 0.2, a distance of 4 units takes 20 steps.
                var moveTowards = Vector3.MoveTowards(cardCopy.transform.position, posDes, speedMove);

                cardCopy.transform.position = moveTowards;

                float x = Mathf.Abs(scaleDes.x - 1);
                float y = Mathf.Abs(scaleDes.y - 1);

                x *= scale;
                y *= scale;

                var scaleCopy = new Vector3(scaleTo.x < 1 ? 1 - x : 1 + x, scaleTo.y < 1 ? 1 - y : 1 + y, scaleTo.z);
                cardCopy.transform.localScale = scaleCopy;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Destroys the other players' stacks, every object in listCardTrash, and the local player's
    /// stack.
    /// </summary>
    public void Reset ()
    {
        foreach (var stackCard in dicStackCardOther.Values)
        {
            Destroy(stackCard);
        }
        dicStackCardOther.Clear();
        
        foreach (var card in listCardTrash)
        {
            Destroy(card);
        }

        listCardTrash.Clear();
        Destroy(stackCardMe);
    }
    public void ClearMe()
    {
        Destroy(stackCardMe);
    }

    public void ClearOtherStackCard()
    {
        if (dicStackCardOther != null)
        {
            foreach (var stackCard in dicStackCardOther.Values)
            {
                Destroy(stackCard);
            }

            dicStackCardOther.Clear();
        }
    }
    
}
