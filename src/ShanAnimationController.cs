/*
 * Table effects of the Shan, Pokdeng and Samgong scenes: each effect prefab is instantiated when
 * its start method is called and destroyed after its time; the "waiting" object (shown while the
 * user only watches the table) stays until stopAniWaiting. Awake stores the component in a static
 * Instance so the game states can reach it.
 */
using UnityEngine;

public class ShanAnimationController : MonoBehaviour
{
    public static ShanAnimationController Instance;
    public GameObject startGamePrefab;
    public float timeStartGame = 1.5f;
    public GameObject meWinPrefab, meLosePrefab, meDrawPrefab, chipFailPrefab;
    public float timeMeWin = 1.5f, timeMeLose = 1.5f, timeMeDraw = 1.5f, timeChipFail = 1.5f;
    public GameObject waitingPrefab;
    private GameObject waitingInstance;
    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void startAniStartGame()
    {
        GameObject effectStart = Instantiate(startGamePrefab);
        Destroy(effectStart, timeStartGame);
    }

    public void startAniMeWin()
    {
        startEffect(meWinPrefab, timeMeWin);
    }

    public void startAniMeLose()
    {
        startEffect(meLosePrefab, timeMeLose);
    }

    public void startAniMeDraw()
    {
        startEffect(meDrawPrefab, timeMeDraw);
    }

    public void startAniChipFail()
    {
        startEffect(chipFailPrefab, timeChipFail);
    }

    public void startAniWaiting()
    {
        // Only one waiting object at a time, however often the table info arrives.
        if (waitingInstance == null)
        {
            GameObject waitingCreated = Instantiate(waitingPrefab);
            waitingCreated.transform.position = Vector3.zero;
            waitingInstance = waitingCreated;
        }
    }

    public void stopAniWaiting()
    {
        if (waitingInstance != null)
        {
            Destroy(waitingInstance);
            waitingInstance = null;
        }
    }

    private void startEffect(GameObject effectPrefab, float timeEffect)
    {
        GameObject effectCreated = Instantiate(effectPrefab);
        effectCreated.transform.position = Vector3.zero;
        Destroy(effectCreated, timeEffect);
    }
}
