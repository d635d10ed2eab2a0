/*
 * Shows timed overlay effects for the round. Each start method instantiates a prefab at the world
 * origin and schedules its destruction after that effect's own time. The start-game, win and lose
 * effects also trigger AudioHiloManager sounds. The waiting overlay works differently: at most one
 * instance exists, and it stays until stopWaiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HiloAnimaController : MonoBehaviour
{

    public GameObject betNowPrefab, startGamePrefab, endBetPrefab, youLosePrefab, youWinPrefab, chipFailPrefab;
    public AudioClip soundChipFail;
    public GameObject waitingPrefab;
    private GameObject waitingInstance;
    public AudioHiloManager audioHiloManager;
    public float timeBetNow = 0.25f, timeStartGame = 1.5f, timeEndBet = 1.5f, timeYouLose = 1.5f, timeYouWin = 1.5f, timeChipFail=1.5f;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Pressing Z plays the start-game effect.
        if (Input.GetKeyDown("z"))
        {
            this.startGameAnima();
        }
    }
    public void startBetNow()
    {
        //location for prefab
        GameObject betNowCreated = Instantiate(this.betNowPrefab);
        betNowCreated.transform.position = Vector3.zero;
        // The destroy runs from a coroutine on this component, so it happens only if the component
        // stays active for the whole wait.
        StartCoroutine(this.startDestroy(this.timeBetNow,betNowCreated));

    }
     public void startGameAnima()
    {
        GameObject startGameCreated = Instantiate(this.startGamePrefab);
        startGameCreated.transform.position = Vector3.zero;
        StartCoroutine(this.startDestroy(this.timeStartGame, startGameCreated));
        this.audioHiloManager.startSoundStartGame();
    }
    public void startEndBetAnima()
    {
        GameObject endBetCreated = Instantiate(this.endBetPrefab);
        endBetCreated.transform.position = Vector3.zero;
        StartCoroutine(this.startDestroy(this.timeEndBet, endBetCreated));

    }
    public void startYouLoseAnima(long money)
    {
        GameObject youLoseCreated = Instantiate(this.youLosePrefab);
        youLoseCreated.transform.position = Vector3.zero;
        // The money label must stay the first child of the prefab's third child.
        Text youLoseTextMoney = youLoseCreated.transform.GetChild(2).GetChild(0).GetComponent<Text>();
        // The amount is shown as a plain number, without sign or digit grouping.
        youLoseTextMoney.text = money + string.Empty;
        StartCoroutine(this.startDestroy(this.timeYouLose, youLoseCreated));
        this.audioHiloManager.startSoundYouLose();
        
    }
    public void startYouWinAnima(long money)
    {
        GameObject youWinCreated = Instantiate(this.youWinPrefab);
        youWinCreated.transform.position = Vector3.zero;

        // Every win display also spawns a chip-fail effect and its sound. That effect is removed
        // by Destroy's own delay after timeChipFail seconds, not by the coroutine.
        GameObject chipFailCreated = Instantiate(this.chipFailPrefab);
        Destroy(chipFailCreated, this.timeChipFail);
        AudioAllManager.Instance.playSoundOneShot(this.soundChipFail);
        
        Text youWinTextMoney = youWinCreated.transform.GetChild(2).GetChild(0).GetComponent<Text>();
        string strMoney = money + string.Empty;
        // 500 becomes "+500"; zero and negative amounts are shown unchanged.
        if (money > 0)
        {
            strMoney = "+" + money;
        }
        youWinTextMoney.text = strMoney;
        StartCoroutine(this.startDestroy(this.timeYouWin, youWinCreated));
        // Besides the win clip, this schedules the chip-win clip 1.5 seconds later.
        this.audioHiloManager.startSoundYouWin();
    }
    public void startWaiting()
    {
        // Repeated calls while an overlay exists do nothing.
        if (waitingInstance == null)
        {
            GameObject waitingCreated = Instantiate(this.waitingPrefab);
            waitingCreated.transform.position = Vector3.zero;
            this.waitingInstance = waitingCreated;
        }
    }
    public void stopWaiting()
    {
        if (waitingInstance != null)
        {
            Destroy(waitingInstance);
            waitingInstance = null;
        }
    }
    IEnumerator startDestroy(float timeWait,GameObject itemDestroy)
    {
        yield return new WaitForSeconds(timeWait);
        
        Destroy(itemDestroy);
    }
}
