/*
 * Shows or hides a rules view by moving canvasMain, to the world origin to show and to y = 30 to
 * hide. Each move locks both actions for half a real-time second. Update forwards the first
 * touch's start or a left mouse press to processTouchOnDown, which closes the view when the point
 * hits no 2D collider. onLoadRuleGame picks the rules address from TextLanguageManager under
 * keyRuleGame, falling back to defaultUrlRule when that entry is missing or empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RuleGameManager : MonoBehaviour
{

    public GameObject canvasMain;
    public BoxCollider2D boxCollider2dWebView;
    public string defaultUrlRule = "http://cdn.ralrivex.example/rulegame/shankomee/shankoemeeenglish.html";
    public string keyRuleGame;

    Vector2 hidePos;
    int webviewWidth;
    bool isWebviewShowing = false;
    bool canTouch = true;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touches.Length > 0)
        {
            if (Input.touches[0].phase == TouchPhase.Began && Input.touches[0].deltaTime > Time.deltaTime / 2)
            {
                // With touch-to-mouse simulation on, one tap can reach both branches. The canTouch
                // lock in onCloseWedView turns the second call into a no-op.
                processTouchOnDown(Input.touches[0].position);
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            processTouchOnDown(Input.mousePosition);
        }
    }

    void onLoadRuleGame()
    {
        string ruleUrl = string.Empty;
        if (TextLanguageManager.IsInitialized && TextLanguageManager.MapText.ContainsKey(keyRuleGame))
        {
            ruleUrl = TextLanguageManager.MapText[keyRuleGame];
        }
        if (string.IsNullOrEmpty(ruleUrl))
        {
            ruleUrl = this.defaultUrlRule;
        }
    }

    public void OnShowRuleGame()
    {
        if (!isWebviewShowing)
        {
            if (canTouch)
            {
                canTouch = false;
                canvasMain.transform.position = Vector3.zero;
                isWebviewShowing = true;
                StartCoroutine(WaitToReToggle());
            }
        }
    }

    public void onCloseWedView()
    {
        if (isWebviewShowing)
        {
            if (canTouch)
            {
                canTouch = false;

                Vector3 posHide = Vector3.zero;
                posHide.y += 30;
                canvasMain.transform.position = posHide;
                isWebviewShowing = false;
                StartCoroutine(WaitToReToggle());
            }
        }
    }

    /// <summary>
    /// Real-time waiting releases the lock even when Time.timeScale is 0.
    /// </summary>
    IEnumerator WaitToReToggle()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        canTouch = true;
    }

    IEnumerator AnimationMove(Vector3 posDes, float speed)
    {
        float time = 0f;
        while (time <= 1)
        {
            time += Time.deltaTime;
            Vector3 posNext = Vector3.MoveTowards(transform.position, posDes, speed * Time.deltaTime);
            transform.position = posNext;
            yield return new WaitForEndOfFrame();
        }
    }

    private void processTouchOnDown(Vector2 posTouch)
    {
        // The screen point is converted through Camera.main and cast to 2D, dropping z.
        Vector2 touchPos = (Vector2)Camera.main.ScreenToWorldPoint(posTouch);
        // check if screen touch has overlap collider2d 
        Collider2D[] col = new Collider2D[1];
        // The one-slot buffer means the count is at most 1. Any 2D collider under the point counts
        // as a hit, not just boxCollider2dWebView.
        int touchCount = Physics2D.OverlapPointNonAlloc(touchPos, col);
        if (touchCount > 0)
        {
        }
        else
        {
            onCloseWedView();
        }
    }
}
