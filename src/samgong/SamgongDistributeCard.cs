/*
 * Drives the card-dealing animations and the result overlays for a card table, as a scene
 * singleton. A round begins with animationDistributeCardNew. It resets anything left over, then
 * runs one coroutine that builds a face-up stack for the local player and a face-down stack for
 * each other seat, and launches cards one at a time in round-robin order from a fixed spawn point
 * through animationOneCardNew. Later calls deal extra cards, reveal other players' stacks, and
 * place point or type badges and win, lose, draw or multiplier markers; each created object is
 * kept in a list, a dictionary keyed by player id, or under the trash object, so that Reset can
 * destroy it. Per-player card counts come only from setCountCardUser and drive badge offsets and
 * the two- and three-card checks. Start must run before any of this, because it creates most of
 * the collections.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace samgong
{
    /// <summary>
    /// chia card
    /// </summary>
    public class SamgongDistributeCard : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so other scripts reach the dealer without a scene lookup; if several
        /// instances exist, the last one to wake replaces the earlier ones.
        /// </summary>
        public static SamgongDistributeCard Instance;
        /// <summary>
        /// Seconds waited after each show-card step before the coroutine continues; it starts at 1.
        /// </summary>
        public float TimeAnimaShowCard
        {
            get { return timeAnimaShowCard; }
            set { timeAnimaShowCard = value; }
        }

        /// <summary>
        /// Set to false when the initial deal coroutine starts and to true only after the final
        /// show-card wait; callers can also overwrite it.
        /// </summary>
        public bool IsDistributeDone
        {
            get { return isDistributeDone; }
            set { isDistributeDone = value; }
        }

        /// <summary>
        /// The local player's stack, created by the deal or by onDrawShowCardMe and destroyed by
        /// Reset.
        /// </summary>
        public GameObject StackCardMe
        {
            get { return stackCardMe; }
            set { stackCardMe = value; }
        }

        /// <summary>
        /// Other players' stacks, in the same order as the positions passed to the deal, so a seat
        /// index from the deal loop addresses this list directly.
        /// </summary>
        public List<GameObject> ListStackCardOther
        {
            get { return listStackCardOther; }
            set { listStackCardOther = value; }
        }

        /// <summary>
        /// Parent of every stack created here; Reset destroys all of its children.
        /// </summary>
        public GameObject trash;
        public GameObject cardPrefab;
        /// <summary>
        /// Evaluated at accumulated time from 0 to 1 in animaShowCard and animationMoreCardMe,
        /// where its value scales the per-step size change.
        /// </summary>
        public AnimationCurve scaleCurve;
        /// <summary>
        /// Its children are used as card slots addressed by index, so it must hold at least as many
        /// children as cards placed in a stack, and at least three for animaOneMoreCardOtherNew.
        /// </summary>
        public GameObject cardStackPrefab;
        public GameObject pointCardPrefab;
        public GameObject xiLatPrefab;
        public GameObject xiBanPrefab;
        public GameObject nguLinhPrefab;
        public GameObject quacPrefab;
        public GameObject xCountChipPrefab;
        public GameObject youWinPrefab;
        public GameObject youLosePrefab;
        public GameObject youDrawPrefab;

        //tốc độ chia bài
        public float speedMove = 0.2f;
        /// <summary>
        /// Maximum change per loop step passed to Vector3.MoveTowards when a stack moves or
        /// rescales; each step waits for a fixed update, so this is a per-step amount, not per
        /// second.
        /// </summary>
        public float speedMoveCardStack = 0.3f;
        /// <summary>
        /// Pause between launching consecutive cards in the deal loop, used once more after the
        /// last launch.
        /// </summary>
        public float timedeltaCard = 0.05f;


        public Vector3 scaleCardMe = new Vector3(2f, 2f, 1f); //bài của user
        public Vector3 scaleOtherFaceUp = new Vector3(1f, 1f, 1f);//bài user khác hướng up
        public Vector3 scaleOtherFaceDown = new Vector3(0.7f, 0.7f, 1f);//bài user khác hướng down

        /// <summary>
        /// Cards each seat receives in the initial deal; with three other players, (3 + 1) * 2 = 8
        /// flights are launched.
        /// </summary>
        private int cardPerUser = 2;

        /// <summary>
        /// startDistributeCard is called on it after the deal loop and at the start of each
        /// extra-card coroutine.
        /// </summary>
        public ShanCarderController shanCarderController;

        /// <summary>
        /// Holds the running deal; it is cleared only by Reset, never when the coroutine ends, so a
        /// second deal request is ignored until Reset runs.
        /// </summary>
        private IEnumerator ienumeratorDistributeCard;
        /// <summary>
        /// Win, lose, draw and multiplier markers, kept so Reset can destroy them.
        /// </summary>
        private List<GameObject> listAnimaWinLose = new List<GameObject>();

        /// <summary>
        /// Flying card objects registered by animationOneCardNew and the extra-card coroutines; an
        /// extra card can be added twice, once by its coroutine and once by the flight.
        /// </summary>
        private List<GameObject> listCardTrash;
        private GameObject stackCardMe;
        /// <summary>
        /// At most one badge per player id: viewPointCard creates one only when the key is absent,
        /// and updatePointCard replaces or edits it.
        /// </summary>
        private Dictionary<int, GameObject> mapPlayerPointView = new Dictionary<int, GameObject>();
        private List<GameObject> listStackCardOther;
        /// <summary>
        /// Other players' stacks by player id; many methods do nothing for an id that is missing
        /// here.
        /// </summary>
        private Dictionary<int, GameObject> mapPlayerIdCardStack;
        /// <summary>
        /// Filled only by setCountCardUser and emptied by Reset, so counts must be set again after
        /// each deal starts.
        /// </summary>
        private Dictionary<int, int> mapUserCountCard;
        private float timeAnimaShowCard = 1f;
        private bool isDistributeDone = false;

        /// <summary>
        /// Spawn point every flying card starts from and the origin of the parabola in
        /// animationOneCardNew.
        /// </summary>
        private Vector3 posCreateCard = new Vector3(0f, 5f, 0f);

        private Vector3 scalePointMe = new Vector3(2f, 2f, 1f);
        /// <summary>
        /// Sorting layer assigned to revealed cards in animaShowCardNew.
        /// </summary>
        private string layerShowCard = "Bai_show";
        private void Awake()
        {
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {
            // Most collections are created here rather than at declaration, so Reset and the deal
            // coroutine must not be called before Start.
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
        /// Returns false as soon as any tracked player holds more than two cards; fewer than two
        /// still passes, and an empty map gives true.
        /// </summary>
        public bool isAllUser2Card()
        {
            foreach (int playerId in mapUserCountCard.Keys)
            {
                int countCard = mapUserCountCard[playerId];

                if (countCard > 2)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false if any player other than the dealer still holds exactly two cards; counts
        /// of 1, 3 or more pass, and an empty map gives true.
        /// </summary>
        public bool isAllUser3Card(int playerIdDealer)
        {
            foreach (int playerId in mapUserCountCard.Keys)
            {
                int countCard = mapUserCountCard[playerId];

                if (playerId != playerIdDealer && countCard == 2)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// listPlayerId must run parallel to listPosOther. The call is ignored while an earlier
        /// deal handle is still stored.
        /// </summary>
        public void animationDistributeCardNew(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId)
        {
            if (this.ienumeratorDistributeCard == null)
            {
                // Clears the previous round, including the card counts, before new stacks are
                // built.
                Reset();

                this.ienumeratorDistributeCard = animationStackCardNew(listIndexCardMe, posMe, listPosOther, listPlayerId);

                StartCoroutine(this.ienumeratorDistributeCard);
            }
        }

        /// <summary>
        /// A position of Vector3.zero marks an empty seat and creates nothing; otherwise the marker
        /// is placed 3.5 units above the seat at scale 2.
        /// </summary>
        public void viewYouWin(Vector3 posView, bool isMe)
        {
            if (posView != Vector3.zero)
            {
                GameObject youWin = Instantiate(youWinPrefab);
                listAnimaWinLose.Add(youWin);

                posView.y += 3.5f;

                youWin.transform.position = posView;
                youWin.transform.localScale = new Vector3(2f, 2f, 1f);
            }
        }

        /// <summary>
        /// Places the marker like viewYouWin, then tints each card in that player's stack with
        /// changeColorCard(true) if the player has a stack.
        /// </summary>
        public void viewYouLose(Vector3 posView, int playerId, bool isMe)
        {
            if (posView != Vector3.zero)
            {
                GameObject youLose = Instantiate(youLosePrefab);
                listAnimaWinLose.Add(youLose);

                posView.y += 3.5f;

                youLose.transform.position = posView;
                youLose.transform.localScale = new Vector3(2f, 2f, 1f);

                if (mapPlayerIdCardStack.ContainsKey(playerId))
                {
                    GameObject cardStackLose = mapPlayerIdCardStack[playerId];
                    for(int i = 0; i < cardStackLose.transform.childCount; i++)
                    {
                        CardModel cardModelLose = cardStackLose.transform.GetChild(i).GetComponent<CardModel>();
                        cardModelLose.changeColorCard(true);
                    }
                }
            }
        }

        /// <summary>
        /// Same placement rule as viewYouWin, with the draw prefab.
        /// </summary>
        public void viewYouDraw(Vector3 posView)
        {
            if (posView != Vector3.zero)
            {
                GameObject youDraw = Instantiate(youDrawPrefab);
                listAnimaWinLose.Add(youDraw);

                posView.y += 3.5f;

                youDraw.transform.position = posView;
                youDraw.transform.localScale = new Vector3(2f, 2f, 1f);
            }
        }

        /// <summary>
        /// Tints only the local stack's cards and adds no marker; nothing happens before a local
        /// stack exists.
        /// </summary>
        public void viewMeLose()
        {
            if(this.stackCardMe != null)
            {
                for (int i = 0; i < stackCardMe.transform.childCount; i++)
                {
                    CardModel cardModelLose = stackCardMe.transform.GetChild(i).GetComponent<CardModel>();
                    cardModelLose.changeColorCard(true);
                }
            }
        }

        /// <summary>
        /// Only multipliers above 1 get a marker, offset by (2, 2); for example, xCount 3 at (0, 0,
        /// 0) is placed at (2, 2, 0), and its scale is left as the prefab's.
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
        /// Creates a player's badge once. It needs a nonzero position and an existing stack for
        /// that side; typeCard picks a special prefab, and any other value gets the numeric point
        /// prefab filled with pointCard.
        /// </summary>
        public void viewPointCard(Vector3 posView, int pointCard, bool isMe, int playerId, int typeCard)
        {
            if (mapPlayerPointView.ContainsKey(playerId) == false && posView != Vector3.zero)
            {
                Vector3 scale = new Vector3(1f, 1f, 1f);
                if (isMe)
                {

                    // Returns without creating a badge, so a later call can still create it once
                    // the stack exists.
                    if (stackCardMe == null)
                    {
                        return;
                    }
                }
                else
                {
                    if (mapPlayerIdCardStack.ContainsKey(playerId) == false)
                    {
                        return;
                    }
                }

                bool isPoint = false;
                GameObject pointCardObject = null;
                if (typeCard == SamgongUtils.TYPE_CARD_XIBAN)
                {
                    pointCardObject = Instantiate(xiBanPrefab);
                    pointCardObject.name = "xiban";
                }
                else if (typeCard == SamgongUtils.TYPE_CARD_XILAT)
                {
                    pointCardObject = Instantiate(xiLatPrefab);
                    pointCardObject.name = "xilat";
                }
                else if (typeCard == SamgongUtils.TYPE_CARD_NGULINH)
                {
                    pointCardObject = Instantiate(nguLinhPrefab);
                    pointCardObject.name = "ngulinh";
                }
                else if (typeCard == SamgongUtils.TYPE_CARD_QUAC)
                {
                    pointCardObject = Instantiate(quacPrefab);
                    pointCardObject.name = "quac";
                }
                else//point
                {
                    pointCardObject = Instantiate(pointCardPrefab);
                    pointCardObject.name = "point";

                    isPoint = true;
                }


                // Only the local player gets the count-based offset and the larger scale; other
                // players' badges sit exactly at posView at scale 1.
                if (isMe)
                {
                    posView = getPosViewPointMe(posView, playerId);
                    scale = this.scalePointMe;
                }
   

                pointCardObject.transform.position = posView;
                pointCardObject.transform.localScale = scale;

                if(isPoint)
                {
                    PokdengPointCardController shanPointCardController = pointCardObject.GetComponent<PokdengPointCardController>();
                    shanPointCardController.viewPointCard(pointCard);
                }
       
                // The ContainsKey test at the top keeps this Add from meeting a duplicate key.
                mapPlayerPointView.Add(playerId, pointCardObject);
            }
        }

        /// <summary>
        /// Works only when a badge already exists. Special types replace the badge object with a
        /// new prefab at scalePointMe; a numeric point keeps its object and changes only position
        /// and value. The count-based offset is applied for whichever player id is given.
        /// </summary>
        public void updatePointCard(int playerId, int pointCard, Vector3 posViewPoint, int typeCard)
        {
            if (this.mapPlayerPointView.ContainsKey(playerId))
            {
                posViewPoint = getPosViewPointMe(posViewPoint, playerId);

                if (typeCard == SamgongUtils.TYPE_CARD_XILAT)
                {
                    GameObject pointCurrent = this.mapPlayerPointView[playerId];
                    // Destroying and removing first frees the key for the Add below.
                    Destroy(pointCurrent);

                    this.mapPlayerPointView.Remove(playerId);

                    Vector3 scale = this.scalePointMe;

                    GameObject pointCardObject = Instantiate(xiLatPrefab);
                    pointCardObject.name = "xilat";

                    pointCardObject.transform.position = posViewPoint;
                    pointCardObject.transform.localScale = scale;

                    this.mapPlayerPointView.Add(playerId, pointCardObject);
                }
                else if (typeCard == SamgongUtils.TYPE_CARD_XIBAN)
                {
                    GameObject pointCurrent = this.mapPlayerPointView[playerId];
                    Destroy(pointCurrent);

                    this.mapPlayerPointView.Remove(playerId);

                    Vector3 scale = this.scalePointMe;

                    GameObject pointCardObject = Instantiate(xiBanPrefab);
                    pointCardObject.name = "xiban";

                    pointCardObject.transform.position = posViewPoint;
                    pointCardObject.transform.localScale = scale;

                    this.mapPlayerPointView.Add(playerId, pointCardObject);
                }
                else if (typeCard == SamgongUtils.TYPE_CARD_NGULINH)
                {
                    GameObject pointCurrent = this.mapPlayerPointView[playerId];
                    Destroy(pointCurrent);

                    this.mapPlayerPointView.Remove(playerId);

                    Vector3 scale = this.scalePointMe;

                    GameObject pointCardObject = Instantiate(nguLinhPrefab);
                    pointCardObject.name = "ngulinh";

                    pointCardObject.transform.position = posViewPoint;
                    pointCardObject.transform.localScale = scale;

                    this.mapPlayerPointView.Add(playerId, pointCardObject);
                }
                else if (typeCard == SamgongUtils.TYPE_CARD_QUAC)
                {
                    GameObject pointCurrent = this.mapPlayerPointView[playerId];
                    Destroy(pointCurrent);

                    this.mapPlayerPointView.Remove(playerId);

                    Vector3 scale = this.scalePointMe;

                    GameObject pointCardObject = Instantiate(quacPrefab);
                    pointCardObject.name = "quac";

                    pointCardObject.transform.position = posViewPoint;
                    pointCardObject.transform.localScale = scale;

                    this.mapPlayerPointView.Add(playerId, pointCardObject);
                }
                else//point
                {
                    // The numeric badge keeps its current scale; only its position and displayed
                    // value change.
                    GameObject pointCurrent = this.mapPlayerPointView[playerId];
                    pointCurrent.transform.position = posViewPoint;
                    PokdengPointCardController shanPointCardController = pointCurrent.GetComponent<PokdengPointCardController>();
                    shanPointCardController.viewPointCard(pointCard);
                }
            }
        }

        /// <summary>
        /// Shifts the position 2 units down and right by an amount that grows with the player's
        /// card count. For example, count 3 at (1, 0, 0) gives (3, -2, 0). A count outside 2 to 5
        /// gets only the downward shift, and an untracked player gets the position unchanged.
        /// </summary>
        private Vector3 getPosViewPointMe(Vector3 posView, int playerId)
        {
            if (this.mapUserCountCard.ContainsKey(playerId))
            {
                posView.y -= 2f;

                int count = mapUserCountCard[playerId];
                if (count == 2)
                {
                    posView.x += 0.8f;
                }
                else if (count == 3)
                {
                    posView.x += 2f;
                }
                else if (count == 4)
                {
                    posView.x += 2.9f;
                }
                else if (count == 5)
                {
                    posView.x += 3.4f;
                }
            }
            return posView;
        }

        /// <summary>
        /// Builds all stacks first, then launches the flights without waiting for any of them to
        /// land, then shows the local hand and sets IsDistributeDone.
        /// </summary>
        private IEnumerator animationStackCardNew(List<int> listIndexCardMe, Vector3 posMe, List<Vector3> listPosOther, List<int> listPlayerId)
        {
            this.isDistributeDone = false;
            ShanAudioManager.Instance.startSoundActionDisCards();

            stackCardMe = Instantiate(cardStackPrefab);
            stackCardMe.transform.parent = trash.transform;
            stackCardMe.transform.position = posMe;
            stackCardMe.transform.localScale = this.scaleCardMe;
            // The Animator stays off while cards fly and is switched on just before onShowCard.
            stackCardMe.GetComponent<Animator>().enabled = false;

            int count = 0;
            // Card indexes go to child slots in order, so more indexes than children fails at
            // GetChild.
            foreach (int cardIndex in listIndexCardMe)
            {
                CardModel cardModel = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
                cardModel.cardIndex = cardIndex;
                cardModel.isFaceUp = true;
                ++count;
            }


            int countIndex = 0;
            foreach (Vector3 posOther in listPosOther)
            {
                GameObject stackOther = Instantiate(cardStackPrefab);
                stackOther.transform.parent = trash.transform;
                stackOther.transform.position = posOther;
                stackOther.transform.localScale = this.scaleOtherFaceDown;
                stackOther.GetComponent<Animator>().enabled = false;
                this.listStackCardOther.Add(stackOther);

                // listPlayerId must be at least as long as listPosOther, and a repeated player id
                // would make this Add throw.
                this.mapPlayerIdCardStack.Add(listPlayerId[countIndex], stackOther);
                ++countIndex;
            }

            yield return new WaitForEndOfFrame();

            int totalUser = listPosOther.Count + 1;
            int totalCard = totalUser * cardPerUser;

            // Cards go round-robin with the local player last in each round. With two other
            // players, totalUser is 3: i = 4 gives seat 4 % 3 = 1 and slot 4 / 3 = 1, and i = 2
            // gives seat 2, which is the local player.
            for (int i = 0; i < totalCard; i++)
            {
                int card2Player = i % totalUser;
                int cardCount = i / totalUser;

                Vector3 posDes = posMe;
                Vector3 scaleDes = this.scaleCardMe;

                if (card2Player < listPosOther.Count)
                {
                    posDes = listPosOther[card2Player];
                    scaleDes = new Vector3(1f, 1f, 1f);

                    GameObject stackCardOther = this.listStackCardOther[card2Player];
                    GameObject cardOther = stackCardOther.transform.GetChild(cardCount).gameObject;

                    // The destination is the slot's own position in the stack layout, read before
                    // the card is moved to the spawn point.
                    posDes = cardOther.transform.position;

                    cardOther.transform.position = this.posCreateCard;
                    cardOther.GetComponent<SpriteRenderer>().enabled = true;
                    cardOther.transform.localScale = this.scaleOtherFaceDown;

                    // Vector3.zero marks an empty seat throughout this class; a stack there gets
                    // no flight coroutine.
                    if(stackCardOther.transform.position != Vector3.zero)
                    {
                        StartCoroutine(this.animationOneCardNew(cardOther, posDes, scaleDes));
                    }
                }
                else
                {
                    GameObject cardMe = stackCardMe.transform.GetChild(cardCount).gameObject;

                    posDes = cardMe.transform.position;

                    // The target is local scale 1 inside a stack scaled by scaleCardMe, so the
                    // card lands at the stack's world size.
                    scaleDes = new Vector3(1f, 1f, 1f);
                    cardMe.transform.position = posCreateCard;
                    cardMe.GetComponent<SpriteRenderer>().enabled = true;
                    // Dividing by the parent's scale makes the card start at the same world size
                    // as other players' face-down cards: 0.7 / 2 = 0.35 local, which is 0.7 in
                    // world size.
                    cardMe.transform.localScale = new Vector3(this.scaleOtherFaceDown.x / stackCardMe.transform.localScale.x, this.scaleOtherFaceDown.y / stackCardMe.transform.localScale.y, 1);

                    if (stackCardMe.transform.position != Vector3.zero)
                    {
                        StartCoroutine(this.animationOneCardNew(cardMe, posDes, scaleDes));
                    }
                }

                // Each flight is its own coroutine, so flights overlap; the loop waits only
                // timedeltaCard between launches.
                yield return new WaitForSeconds(timedeltaCard);
            }

            yield return new WaitForSeconds(this.timedeltaCard);
            // Runs after the last launch plus one more delay, not after all cards have landed.
            this.shanCarderController.startDistributeCard();


            ShanAudioManager.Instance.stopSoundAction();

            stackCardMe.GetComponent<Animator>().enabled = true;//show card
            SamgongStackCardController shanStackCardNewController = stackCardMe.GetComponent<SamgongStackCardController>();
            shanStackCardNewController.onShowCard();

            yield return new WaitForSeconds(this.timeAnimaShowCard);

            // IsDistributeDone turns true only after the show-card wait, so callers polling it
            // also wait out the reveal.
            this.isDistributeDone = true;
        }

        public void animationOneMoreCardMeNew(List<int> listCard, int pointCard, int playerId, Vector3 posViewPoint, int typeCard)
        {
            StartCoroutine(this.animaOneMoreCardMeNew(listCard, pointCard, playerId, posViewPoint, typeCard));
        }

        private IEnumerator animaOneMoreCardMeNew(List<int> listCard, int pointCard, int playerId, Vector3 posViewPoint, int typeCard)
        {
            ShanAudioManager.Instance.startSoundActionDisCardsOneShot();
            this.shanCarderController.startDistributeCard();

            Vector3 scaleDes = this.scaleCardMe;
            int indexChildCard = listCard.Count - 1;
            Vector3 posDes = stackCardMe.transform.GetChild(indexChildCard).position;

            GameObject cardCopy = Instantiate(this.cardPrefab);
            cardCopy.transform.position = this.posCreateCard;
            // Scheduled for destruction after 5 seconds, even if the coroutine never reaches the
            // explicit Destroy below.
            Destroy(cardCopy, 5f);
            listCardTrash.Add(cardCopy);

            CardModel cardModel = cardCopy.GetComponent<CardModel>();
            // The local player's extra card uses sorting order 7, and other players' extra cards
            // use 5.
            cardModel.setSortingOrder(7);

            StartCoroutine(this.animationOneCardNew(cardCopy, posDes, scaleDes));
            // StartCoroutine runs the flight up to its first yield at once, so isMoveDone is
            // already false when WaitUntil starts checking it.
            yield return new WaitUntil(() => cardModel.isMoveDone);

            int count = 0;
            foreach (int cardIndex in listCard)
            {
                CardModel cardModelCard = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
                cardModelCard.cardIndex = cardIndex;
                cardModelCard.isFaceUp = true;
                ++count;
            }
            yield return new WaitForEndOfFrame();

            SamgongStackCardController shanStackCardController = stackCardMe.GetComponent<SamgongStackCardController>();
            shanStackCardController.onShowOneMoreCard();

            yield return new WaitForEndOfFrame();
            Destroy(cardCopy);

            yield return new WaitForSeconds(this.timeAnimaShowCard);

            // The badge changes only after the show-card wait, so it appears after the card is
            // revealed.
            updatePointCard(playerId, pointCard, posViewPoint, typeCard);
            yield return null;
        }

        public void animationOneMoreCardOtherNew(int playerId, int totalCard)
        {
            StartCoroutine(this.animaOneMoreCardOtherNew(playerId, totalCard));
        }

        private IEnumerator animaOneMoreCardOtherNew(int playerId, int totalCard)
        {
            if (this.mapPlayerIdCardStack.ContainsKey(playerId))
            {
                ShanAudioManager.Instance.startSoundActionDisCardsOneShot();
                this.shanCarderController.startDistributeCard();

                GameObject cardStack = this.mapPlayerIdCardStack[playerId];

                GameObject card3InStack = cardStack.transform.GetChild(2).gameObject;

                Vector3 scaleDes = card3InStack.transform.localScale;
                Vector3 posDes = card3InStack.transform.position;

                CardModel cardModelCard3 = card3InStack.GetComponent<CardModel>();
                cardModelCard3.isFaceUp = false;
                cardModelCard3.ToggleFace();


                GameObject cardCopy = Instantiate(this.cardPrefab);
                cardCopy.transform.position = this.posCreateCard;
                Destroy(cardCopy, 5f);
                listCardTrash.Add(cardCopy);

                CardModel cardModel = cardCopy.GetComponent<CardModel>();
                cardModel.setSortingOrder(5);

                StartCoroutine(this.animationOneCardNew(cardCopy, posDes, scaleDes));
                yield return new WaitUntil(() => cardModel.isMoveDone);

                cardStack.GetComponent<Animator>().enabled = true;//show card

                SamgongStackCardController shanStackCardController = cardStack.GetComponent<SamgongStackCardController>();
                // The hand size from the caller is passed on to the stack controller, which uses
                // it to lay out the revealed stack.
                shanStackCardController.onStackOneMoreCard(totalCard);

                yield return new WaitForEndOfFrame();
                Destroy(cardCopy);

                yield return new WaitForSeconds(this.timeAnimaShowCard);
            }

            yield return null;
        }

        /// <summary>
        /// A zero position means scale only with no movement, but the (-1.5, +1.5) offset is still
        /// added, so the target becomes (-1.5, 1.5, 0). For the local player, the shifted position
        /// matters only when a stack has to be created.
        /// </summary>
        public void animationShowCardNew(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMe)
        {
            bool isMove = true;

            if (posShowCard == Vector3.zero)
            {
                isMove = false;
            }
            posShowCard.y += 1.5f;
            posShowCard.x -= 1.5f;

            if (isMe)
            {
                onDrawShowCardMe(listCardIndex, posShowCard);
            }
            else
            {
                if (this.mapPlayerIdCardStack.ContainsKey(playerId))
                {
                    StartCoroutine(this.animaShowCardNew(playerId, listCardIndex, posShowCard, isMove));
                }
            }
        }

        /// <summary>
        /// With no local stack, builds one face up with the Animator already on. Otherwise it
        /// counts children whose renderer is enabled and rewrites every slot only when that count
        /// differs from the list; for example, two visible cards against three indexes rewrites all
        /// three.
        /// </summary>
        private void onDrawShowCardMe(List<int> listCardIndex, Vector3 posMe)
        {
            if (this.stackCardMe == null)
            {
                stackCardMe = Instantiate(cardStackPrefab);
                stackCardMe.transform.parent = trash.transform;
                stackCardMe.transform.position = posMe;
                stackCardMe.transform.localScale = this.scaleCardMe;
                
                stackCardMe.GetComponent<Animator>().enabled = true;

                int count = 0;
                foreach (int cardIndex in listCardIndex)
                {
                    CardModel cardModel = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
                    cardModel.cardIndex = cardIndex;
                    cardModel.ToggleFace(true);
                    cardModel.hideShowSpriteRenderer(true);
                    ++count;
                }
            }
            else
            {
                int countChildShow = 0;
                for (int i = 0; i < stackCardMe.transform.childCount; i++)
                {
                    CardModel cardModel = stackCardMe.transform.GetChild(i).GetComponent<CardModel>();
                    if (cardModel.getSpriteRenderer().enabled == true)
                    {
                        ++countChildShow;
                    }
                }

                if (countChildShow != listCardIndex.Count)
                {
                    int count = 0;
                    foreach (int cardIndex in listCardIndex)
                    {
                        CardModel cardModel = stackCardMe.transform.GetChild(count).GetComponent<CardModel>();
                        cardModel.cardIndex = cardIndex;
                        cardModel.ToggleFace(true);
                        cardModel.hideShowSpriteRenderer(true);
                        ++count;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the stack toward posShowCard by speedMoveCardStack per step and grows its scale in
        /// proportion to the ratio of squared distances covered; without movement, it rescales
        /// toward 1.5 instead. It then reveals the listed slots and starts the show animation.
        /// </summary>
        private IEnumerator animaShowCardNew(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMove)
        {
            GameObject cardStack = this.mapPlayerIdCardStack[playerId];

            Vector3 localScaleStart = cardStack.transform.localScale;
            Vector3 scaleDes = new Vector3(1.5f, 1.5f, 1f);

            // A stack already at the target skips the whole animation and keeps its scale.
            if (posShowCard != cardStack.transform.position)
            {
                Vector3 posStartMove = cardStack.transform.position;
                Vector3 vectorKhoangCachTotal = posShowCard - posStartMove;
                float khoangCachTotal = vectorKhoangCachTotal.sqrMagnitude;

                float time = 0;
                while (time <= 1f)
                {
                    // The loop also stops once accumulated Time.deltaTime passes 1, whether or not
                    // the target was reached.
                    time += Time.deltaTime;

                    if (isMove)
                    {

                        Vector3 nextPosition = Vector3.MoveTowards(cardStack.transform.position, posShowCard, speedMoveCardStack);
                        cardStack.transform.position = nextPosition;


                        Vector3 vectorKhoangCachDaKeDuoc = cardStack.transform.position - posStartMove;
                        float khoangCachDaKeDuoc = vectorKhoangCachDaKeDuoc.sqrMagnitude;

                        // This is a ratio of squared distances, so halfway along gives 0.25.
                        // Scaling from 0.7 toward 1.5, halfway gives 0.7 + 0.8 * 0.25 = 0.9.
                        float percentKhoangCach = khoangCachDaKeDuoc / khoangCachTotal;

                        float scaleDeltaX = Mathf.Abs(scaleDes.x - localScaleStart.x);
                        float scaleDeltaY = Mathf.Abs(scaleDes.y - localScaleStart.y);

                        scaleDeltaX *= percentKhoangCach;
                        scaleDeltaY *= percentKhoangCach;

                        Vector3 scaleToUp = Vector3.zero;
                        if (scaleDes.x > localScaleStart.x)
                        {
                            scaleToUp = new Vector3(localScaleStart.x + scaleDeltaX, localScaleStart.y + scaleDeltaY, localScaleStart.z);
                        }
                        else
                        {
                            scaleToUp = new Vector3(localScaleStart.x - scaleDeltaX, localScaleStart.y - scaleDeltaY, localScaleStart.z);
                        }

                        cardStack.transform.localScale = scaleToUp;


                        if (percentKhoangCach >= 1f)
                        {
                            cardStack.transform.position = posShowCard;
                            break;
                        }
                    }
                    else
                    {
                        Vector3 nextScale = Vector3.MoveTowards(cardStack.transform.localScale, scaleDes, speedMoveCardStack);
                        cardStack.transform.localScale = nextScale;

                        Vector3 vectorKhoang = scaleDes - cardStack.transform.localScale;
                        float khoangCachScale = vectorKhoang.sqrMagnitude;
                        // Snaps to the target once the squared gap drops below 0.05, that is
                        // within about 0.22 units.
                        if (khoangCachScale < 0.05f)
                        {
                            cardStack.transform.localScale = scaleDes;
                            break;
                        }
                    }

                    yield return new WaitForFixedUpdate();
                }

                yield return new WaitForFixedUpdate();
            }

            // Only slots up to the list length are revealed; other children are left as they were.
            int count = 0;
            foreach (int cardIndex in listCardIndex)
            {

                GameObject card = cardStack.transform.GetChild(count).gameObject;

                SpriteRenderer spriteRenderer = card.GetComponent<SpriteRenderer>();
                spriteRenderer.enabled = true;
                spriteRenderer.sortingLayerName = layerShowCard;

                CardModel cardModel = card.GetComponent<CardModel>();
                cardModel.cardIndex = cardIndex;
                cardModel.isFaceUp = true;
                ++count;
            }

            cardStack.GetComponent<Animator>().enabled = true;//show card

            SamgongStackCardController shanStackCardController = cardStack.GetComponent<SamgongStackCardController>();
            shanStackCardController.onShowCard();

            yield return null;
        }

        /// <summary>
        /// Unlike animationShowCardNew, only the y offset is applied, and the reveal ends in
        /// ShanStackCardController.startLatBai.
        /// </summary>
        public void animationShowCard(int playerId, List<int> listCardIndex, Vector3 posShowCard)
        {
            bool isMove = true;

            if (posShowCard == Vector3.zero)
            {
                isMove = false;
            }
            posShowCard.y += 1.5f;
            if (this.mapPlayerIdCardStack.ContainsKey(playerId))
            {
                StartCoroutine(this.animaShowCard(playerId, listCardIndex, posShowCard, isMove));
            }
        }

        /// <summary>
        /// Each step sets the scale to the starting scale plus the absolute gap to 1.5 times
        /// scaleCurve at the current time. The loop snaps to 1.5 only if the position exactly
        /// equals the target; with isMove false, nothing moves or rescales before the reveal.
        /// </summary>
        private IEnumerator animaShowCard(int playerId, List<int> listCardIndex, Vector3 posShowCard, bool isMove)
        {

            GameObject cardStack = this.mapPlayerIdCardStack[playerId];
            Vector3 scaleCurrent = cardStack.transform.localScale;

            Vector3 scaleDes = new Vector3(1.5f, 1.5f, 1f);
            if (isMove)
            {
                float time = 0;
                while (time <= 1f)
                {
                    float scale = scaleCurve.Evaluate(time);
                    time += Time.deltaTime;

                    Vector3 nextPosition = Vector3.MoveTowards(cardStack.transform.position, posShowCard, speedMoveCardStack);
                    cardStack.transform.position = nextPosition;

                    float scaleDeltaX = Mathf.Abs(scaleDes.x - scaleCurrent.x);
                    float scaleDeltaY = Mathf.Abs(scaleDes.y - scaleCurrent.y);

                    scaleDeltaX *= scale;
                    scaleDeltaY *= scale;

                    Vector3 scaleToUp = new Vector3(scaleCurrent.x + scaleDeltaX, scaleCurrent.y + scaleDeltaY, 1f);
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

                GameObject card = cardStack.transform.GetChild(count).gameObject;
                SpriteRenderer spriteRenderer = card.GetComponent<SpriteRenderer>();
                spriteRenderer.enabled = true;

                CardModel cardModel = card.GetComponent<CardModel>();
                cardModel.cardIndex = cardIndex;
                cardModel.isFaceUp = true;
                ++count;
            }

            ShanStackCardController shanStackCardController = cardStack.GetComponent<ShanStackCardController>();
            shanStackCardController.startLatBai();

            yield return null;
        }

        /// <summary>
        /// Destroys every registered flying card and empties the list.
        /// </summary>
        private void clearCardTrash()
        {
            foreach (GameObject cardTrash in listCardTrash)
            {
                Destroy(cardTrash);
            }
            listCardTrash.Clear();
        }

        /// <summary>
        /// Spawns a card at the spawn point and moves it toward posDes by at most speedMove per
        /// fixed step for about one second of accumulated time. It holds the card at the local or
        /// face-down scale and tilts it -10 degrees about z once it sits on the target.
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
            while (time <= 1f)
            {
                float scale = scaleCurve.Evaluate(time);
                time += Time.deltaTime;

                if (cardCopy != null)
                {
                    Vector3 nextPosition = Vector3.MoveTowards(cardCopy.transform.position, posDes, speedMove);
                    cardCopy.transform.position = nextPosition;

                    float scaleDeltaX = Mathf.Abs(scaleDes.x - 1f);
                    float scaleDeltaY = Mathf.Abs(scaleDes.y - 1f);

                    scaleDeltaX *= scale;
                    scaleDeltaY *= scale;

                    cardCopy.transform.localScale = scaleTo;

                    if (cardCopy.transform.position == posDes)
                    {
                        cardCopy.transform.eulerAngles = new Vector3(0f, 0f, -10f);
                    }
                }

                yield return new WaitForFixedUpdate();
            }

            yield return new WaitForFixedUpdate();
        }

        /// <summary>
        /// Flies one card along a parabola from the spawn point to posDes, scaling it by the ratio
        /// of squared distances from the spawn. It ends by snapping when close or when progress
        /// passes 1, and sets isMoveDone true in both cases for the WaitUntil callers.
        /// </summary>
        private IEnumerator animationOneCardNew(GameObject cardCopy, Vector3 posDes, Vector3 scaleDes)
        {
            CardModel cardModel = cardCopy.GetComponent<CardModel>();
            cardModel.isMoveDone = false;

            Vector3 vectorKhoangCachTotal = posDes - posCreateCard;
            float khoangCachTotal = vectorKhoangCachTotal.sqrMagnitude;

            listCardTrash.Add(cardCopy);

            Vector3 localScaleStart = cardCopy.transform.localScale;

            float time = 0f;
            while (time <= 1f)
            {
                // speedMove scales progress per second, so at 0.2 a full flight takes about five
                // seconds unless the snap ends it sooner.
                time += Time.deltaTime * speedMove;

                if (cardCopy != null)
                {
                    Vector2 parabola = ShanUtils.Parabola(posCreateCard, posDes, 1f, time);
                    // Parabola returns a Vector2; assigning it to position sets z to 0.
                    cardCopy.transform.position = parabola;

                    Vector3 vectorKhoangCachHienTai = cardCopy.transform.position - posCreateCard;
                    float khoangCachHienTai = vectorKhoangCachHienTai.sqrMagnitude;
                    float percentKhoangCach = khoangCachHienTai / khoangCachTotal;

                    float scaleDeltaX = Mathf.Abs(scaleDes.x - localScaleStart.x);
                    float scaleDeltaY = Mathf.Abs(scaleDes.y - localScaleStart.y);

                    scaleDeltaX *= percentKhoangCach;
                    scaleDeltaY *= percentKhoangCach;

                    Vector3 scaleToUp = Vector3.zero;
                    if (scaleDes.x > localScaleStart.x)
                    {
                        scaleToUp = new Vector3(localScaleStart.x + scaleDeltaX, localScaleStart.y + scaleDeltaY, localScaleStart.z);
                    }
                    else
                    {
                        scaleToUp = new Vector3(localScaleStart.x - scaleDeltaX, localScaleStart.y - scaleDeltaY, localScaleStart.z);
                    }

                    cardCopy.transform.localScale = scaleToUp;

                    Vector3 vectorKhoangCach = cardCopy.transform.position - posDes;
                    khoangCachHienTai = vectorKhoangCach.sqrMagnitude;
                    // Squared distance under 0.1 means within about 0.32 units; the card is then
                    // placed exactly on the target at its final scale.
                    if (khoangCachHienTai < 0.1f)
                    {
                        cardCopy.transform.position = posDes;
                        cardCopy.transform.localScale = scaleDes;
                        break;
                    }
                }
                yield return new WaitForFixedUpdate();
            }

            cardModel.isMoveDone = true;
        }


        /// <summary>
        /// Returns 0 for a player with no recorded count.
        /// </summary>
        public int getCountCardCurrentUser(int playerId)
        {
            if (this.mapUserCountCard.ContainsKey(playerId))
            {
                return this.mapUserCountCard[playerId];
            }
            return 0;
        }

        /// <summary>
        /// Removing before adding turns this into an overwrite, so repeated calls for one player
        /// never throw.
        /// </summary>
        public void setCountCardUser(int playerId, int countCard)
        {
            if (this.mapUserCountCard.ContainsKey(playerId))
            {
                this.mapUserCountCard.Remove(playerId);
            }
            this.mapUserCountCard.Add(playerId, countCard);
        }

        /// <summary>
        /// Destroys everything from the round: the stacks under trash, flying cards, badges and
        /// markers. It clears every map, including the card counts, and drops the deal handle so
        /// the next animationDistributeCardNew can start.
        /// </summary>
        public void Reset()
        {
            // Children are collected first and destroyed afterward, so the loop over childCount
            // walks a fixed set.
            List<GameObject> listCardTrashScene = new List<GameObject>();
            for (int i = 0; i < this.trash.transform.childCount; i++)
            {
                listCardTrashScene.Add(this.trash.transform.GetChild(i).gameObject);
            }
            foreach (GameObject item in listCardTrashScene)
            {
                Destroy(item);
            }


            foreach (GameObject cardStack in this.listStackCardOther)
            {
                Destroy(cardStack);
            }

            this.listStackCardOther.Clear();

            foreach (GameObject cardTrash in this.listCardTrash)
            {
                Destroy(cardTrash);
            }
            this.listCardTrash.Clear();

            foreach (GameObject cardPoint in this.mapPlayerPointView.Values)
            {
                Destroy(cardPoint);
            }
            this.mapPlayerPointView.Clear();

            foreach (GameObject animaWinLose in this.listAnimaWinLose)
            {
                Destroy(animaWinLose);
            }
            listAnimaWinLose.Clear();

            this.mapPlayerIdCardStack.Clear();
            // The field keeps its reference; Unity's overloaded null check reports it as null once
            // destruction completes at the end of the frame, and the stackCardMe == null tests
            // elsewhere then see it as missing.
            Destroy(this.stackCardMe);

            this.mapUserCountCard.Clear();

            this.ienumeratorDistributeCard = null;
        }

    }
}
