/*
 * Slide-out in-game menu with Quit and Rules buttons. Every showHidePanel call alternates, by the
 * parity of counter, between sliding panel to pos and back to hidePosition with a coroutine. The
 * menu button, both menu items and a touch outside panelNotClick all go through it. When
 * isWaitToQuit is set, Quit also toggles a reserved-exit state and posts a notice. Instance points
 * at the last DeckMenu to run Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DeckMenu : MonoBehaviour
{
    public static DeckMenu Instance;

    public Canvas canvasPopup;
    public Text textButtonQuit;
    public Text textButtonRule;
    public GameObject panel;
    public Vector3 showPosition;
    /// <summary>
    /// Start overwrites x with pos's x. y and z keep their inspector values.
    /// </summary>
    public Vector3 hidePosition;
    public bool isWaitToQuit = false;
    public GameObject panelNoticePrefab;
    public GameObject popupNoticePrefab;
    public Transform pos;
    public Transform posShowNotice;


    public bool isShow = false;

    public UnityEvent onQuitClick;
    public UnityEvent onRuleClick;

    /// <summary>
    /// Parity decides the next toggle: even shows and odd hides. It starts at 0, which matches
    /// Start placing the panel at hidePosition.
    /// </summary>
    int counter = 0;

    public float speed = 0.5f;

    private bool isReserveQuit;

    /// <summary>
    /// The running slide coroutine, kept so a new toggle can stop it before starting another.
    /// </summary>
    private IEnumerator movePanel;
    public GameObject panelNotClick;

    private void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        hidePosition.x = pos.transform.position.x;
        panel.transform.position = hidePosition;

        changeLanguageText();

    }

    // Update is called once per frame
    public void Update()
    {
        HideIfClickedOutside(panel);
    }

    public bool IsReserveQuit
    {
        get { return isReserveQuit; }
        set { isReserveQuit = value; }
    }

    public void OnQuitClick()
    {

        // In reserve mode each click flips IsReserveQuit and sets the outline (magenta when
        // reserved, black when not). It also swaps the label and posts a PanelNotice under the
        // panel's grandparent at posShowNotice.
        if (isWaitToQuit)
        {
            if (isReserveQuit)
            {
                IsReserveQuit = false;
                textButtonQuit.GetComponent<Outline>().effectColor = Color.black;
                GameObject notice = Instantiate(panelNoticePrefab, this.transform.position, this.transform.rotation);
                notice.GetComponent<PanelNotice>().Notice = LanguageHelper.GetText(LanguageHelper.YOU_HAVE_CANCELED_EXIT_ROOM, "You have canceled exit room");
                notice.transform.SetParent(panel.transform.parent.parent);
                notice.transform.localScale = Vector3.one;
                notice.GetComponent<PanelNotice>().transformPos = posShowNotice;
                notice.GetComponent<PanelNotice>().showHidePanel();
                textButtonQuit.text = "Thoát";

            }
            else
            {
                IsReserveQuit = true;
                textButtonQuit.GetComponent<Outline>().effectColor = Color.magenta;
                GameObject notice = Instantiate(panelNoticePrefab, this.transform.position, this.transform.rotation);
                notice.GetComponent<PanelNotice>().Notice = LanguageHelper.GetText(LanguageHelper.YOU_HAVE_RESERVED_EXIT_ROOM, "You have reserved exit room");
                notice.transform.SetParent(panel.transform.parent.parent);
                notice.transform.localScale = Vector3.one;
                notice.GetComponent<PanelNotice>().transformPos = posShowNotice;
                notice.GetComponent<PanelNotice>().showHidePanel();
                textButtonQuit.text = "Không Thoát";
            }
        }

        // Raised in both modes, after any reservation toggle.
        onQuitClick.Invoke();
        showHidePanel();

    }

    public void OnRuleClick()
    {
        // Only inspector-assigned listeners are counted. Listeners added in code with AddListener
        // don't count, so with only those the coming-soon popup shows and they are not invoked.
        if (onRuleClick.GetPersistentEventCount() == 0)
        {
            GameObject notice = Instantiate(popupNoticePrefab);
            notice.GetComponent<PopupErrorScript>().SetTitle(LanguageHelper.GetText(LanguageHelper.NOTICE, "Notice"));
            notice.GetComponent<PopupErrorScript>().SetMessage(LanguageHelper.GetText(LanguageHelper.COMING_SOON, "Coming soon"));
            notice.transform.SetParent(canvasPopup.transform, false);
        }
        else
        {
            onRuleClick.Invoke();
        }
        showHidePanel();
    }

    public void showHidePanel()
    {
        if (movePanel != null)
        {
            StopCoroutine(movePanel);
        }

        // Example: counter 0 shows, 1 hides, 2 shows again.
        if (counter % 2 == 0)
        {
            movePanel = moveMenu(pos.position);
            StartCoroutine(movePanel);
            isShow = true;
        }
        else
        {
            movePanel = moveMenu(hidePosition);
            StartCoroutine(movePanel);
            isShow = false;
        }

        counter++;
    }

    IEnumerator moveMenu(Vector3 to)
    {
        float time = 0f;

        while (time <= 1)
        {
            time += Time.deltaTime;
            // Overwrites the public speed field every step, so its inspector value is never used
            // here. Example: at time 0.1 with deltaTime 0.02 the step limit is 5 units. The limit
            // grows each pass, and the loop runs until about one second of deltaTime has been
            // added.
            speed = time / Time.deltaTime;
            // MoveTowards never passes the target, so the panel stops exactly at to.
            Vector3 nextPosition = Vector3.MoveTowards(panel.transform.position, to, speed);
            panel.transform.position = nextPosition;

            yield return new WaitForFixedUpdate();
        }
    }

    private void HideIfClickedOutside(GameObject panel)
    {
        // Only the first touch is checked. Mouse input is not read here.
        if (!Input.touchCount.Equals(0))
        {
            Touch touch = Input.touches[0];

            // The test uses Camera.main and panelNotClick's RectTransform. A touch inside that
            // rectangle leaves the menu open.
            if (isShow && !RectTransformUtility.RectangleContainsScreenPoint(
                panelNotClick.GetComponent<RectTransform>(),
                touch.position,
                Camera.main))
            {
                showHidePanel();
            }
        }
    }

    /// <summary>
    /// Labels are fixed strings, not LanguageHelper lookups. OnQuitClick writes the same quit label
    /// back when a reservation is cancelled.
    /// </summary>
    private void changeLanguageText()
    {
        textButtonQuit.text = "Thoát";
        textButtonRule.text = "Cách Chơi";

    }
}
