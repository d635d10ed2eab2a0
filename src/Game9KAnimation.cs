/*
 * Shows short-lived effects from prefabs at given world positions and removes each one after its
 * own delay. It also starts and stops a dealer controller and keeps a single waiting indicator
 * that persists until it is stopped. Each show method instantiates a prefab, moves it into place
 * and starts the destroyAnimation coroutine on this component. Because Unity stops a component's
 * coroutines when its GameObject is deactivated or destroyed, an effect still waiting at that
 * moment is never removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Game9KAnimation : MonoBehaviour
{

    public GameObject WinnerPrefab;
    public GameObject StartPrefab;
    public GameObject WinPrefab;
    public GameObject LosePrefab;
    public GameObject WaitingPrefab;
    public GameObject Dealer;
    public GameObject ChipFallPrefab;
    public GameObject AllInPrefab;


    /// <summary>
    /// Tracks the one waiting indicator; null means none is shown, and startWaiting and stopWaiting
    /// rely on that to avoid duplicates.
    /// </summary>
    private GameObject waitingInstance;
    /// <summary>
    /// Lifetimes in seconds handed to destroyAnimation; for example, StartTime 2.0 keeps the start
    /// effect on screen for two seconds.
    /// </summary>
    public float WinnerTime = 1.0f;
    public float StartTime = 2.0f;
    public float winTime = 1.0f;
    public float loseTime = 1.0f;
    public float chipFallTime = 1.0f;
    public float allInTime = 1.0f;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showWinner(Vector3 vector)
    {
        GameObject winner = GameObject.Instantiate(WinnerPrefab);
        winner.transform.position = vector;
        // The coroutine belongs to this component, not to the spawned object, so the delay keeps
        // running after the call returns.
        StartCoroutine(destroyAnimation(winner, WinnerTime));
    }

    public void showWin(Vector3 vector)
    {
        GameObject win = GameObject.Instantiate(WinPrefab);
        win.transform.position = vector;
        StartCoroutine(destroyAnimation(win, winTime));
    }

    public void showLose(Vector3 vector)
    {
        GameObject lose = GameObject.Instantiate(LosePrefab);
        lose.transform.position = vector;
        StartCoroutine(destroyAnimation(lose, loseTime));
    }

    public void showStart(Vector3 vector)
    {
        GameObject gameStart = GameObject.Instantiate(StartPrefab);
        gameStart.transform.position = vector;
        StartCoroutine(destroyAnimation(gameStart, StartTime));
    }

    public void runDealer()
    {
        // GetComponent runs on every call, so the Dealer object must carry a Dealer9KController or
        // the next line fails.
        Dealer9KController dealerController = Dealer.GetComponent<Dealer9KController>();
        dealerController.RunDealer();
    }

    public void stopDealer()
    {
        Dealer9KController dealerController = Dealer.GetComponent<Dealer9KController>();
        dealerController.StopDealer();
    }

    public void ShowChipFall(Vector3 vector)
    {
        GameObject chipFall = GameObject.Instantiate(ChipFallPrefab);
        chipFall.transform.position = vector;
        StartCoroutine(destroyAnimation(chipFall, chipFallTime));
    }
    public void ShowAllIn(Vector3 vector)
    {
        this.showAnimation(vector, AllInPrefab, allInTime);
    }
    /// <summary>
    /// set status waiting.
    /// </summary>
    public void startWaiting()
    {
        // Repeated calls while an indicator exists do nothing, so indicators never stack.
        if (waitingInstance == null)
        {
            GameObject waiting = GameObject.Instantiate(WaitingPrefab);
            // The indicator always goes to the world origin, unlike the effects, which take a
            // caller-supplied position.
            waiting.transform.position = Vector3.zero;
            waitingInstance = waiting;
        }
    }
    public void stopWaiting()
    {
        if (waitingInstance != null)
        {
            Destroy(waitingInstance);
            // Resetting the field lets the next startWaiting create a fresh indicator.
            waitingInstance = null;
        }
    }

    /// <summary>
    /// Shared instantiate, position and timed-destroy sequence; only ShowAllIn goes through it.
    /// </summary>
    private void showAnimation(Vector3 vector, GameObject prefab, float time)
    {
        GameObject animationObject = GameObject.Instantiate(prefab);
        animationObject.transform.position = vector;
        StartCoroutine(destroyAnimation(animationObject, time));
    }
    private IEnumerator destroyAnimation(GameObject animationObject, float time)
    {
        // WaitForSeconds uses scaled time, so a Time.timeScale of 0 postpones the Destroy
        // indefinitely.
        yield return new WaitForSeconds(time);
        Destroy(animationObject);
    }

}
