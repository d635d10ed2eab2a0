/*
 * A popup showing a player's avatar, name, VIP level, chips and id, which zooms in and out by
 * scaling. Awake starts it at scale zero so it is hidden. open fills the fields and toggles
 * visibility, and close toggles only while the popup is shown. A click or touch that lands on no
 * 2D collider closes it. Each toggle stops any running zoom before starting a new one, so two
 * zooms never fight over the scale.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UserInfo : MonoBehaviour
{
    public static UserInfo Instance;
    public GameObject panelUserInfo;
    public Text textName;
    public Text textVip;
    public Text textChip;
    public Text textID;
    public Image img_avatar;

    int idSFSUserSelect = -1;
    bool isShowUserInfo;
    RectTransform rectTransform;
    float speedZoom = 7f;
    IEnumerator zoomCoroutine;

    public int IdSFSUserSelect
    {
        get
        {
            return idSFSUserSelect;
        }
        set
        {
            idSFSUserSelect = value;
        }
    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;

        rectTransform = GetComponent<RectTransform>();
        rectTransform.localScale = Vector3.zero;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touches.Length > 0)
        {
            // Only the first touch is checked, and only in its Began phase.
            if (Input.touches[0].phase == TouchPhase.Began && Input.touches[0].deltaTime > Time.deltaTime / 2)
            {
                processTouchOnDown(Input.touches[0].position);
            }
        }


        if (Input.GetMouseButtonDown(0))
        {
            processTouchOnDown(Input.mousePosition);
        }
    }


    void processTouchOnDown(Vector2 posTouch)
    {
        // The main camera converts the screen point. A tap that hits any 2D collider keeps the
        // popup open; the popup's own collider counts too.
        Vector2 worldPoint = Camera.main.ScreenToWorldPoint(posTouch);
        // A one-slot buffer is enough, because only whether anything was hit matters.
        Collider2D[] touchedCollider = new Collider2D[1];

        int overlapCount = Physics2D.OverlapPointNonAlloc(worldPoint, touchedCollider);

        if (overlapCount > 0)
        {
        }
        else
        {
            close();
        }

    }

    public void open(int idUserSFS, Sprite avatar, string name, int vip, double chip, int userid)
    {
        // open always toggles, so calling it while the popup is shown hides it.
        idSFSUserSelect = idUserSFS;
        setUserInfo(avatar, name, vip, chip, userid);
        onShowUserInfo();
    }

    public void close()
    {
        // This guard is needed because onShowUserInfo toggles; without it, close would open a
        // hidden popup.
        if (isShowUserInfo)
            onShowUserInfo();
    }

    public void setUserInfo(Sprite avatar, string name, int vip, double chip, int userid)
    {
        textName.text = name;
        textVip.text = vip.ToString();
        textChip.text = TextUtils.FormatChips(chip);
        textID.text = userid.ToString();
        img_avatar.sprite = avatar;
    }

    public void onShowUserInfo()
    {
        if (zoomCoroutine != null)
            StopCoroutine(zoomCoroutine);

        Vector3 scaleDes = Vector3.zero;
        if (isShowUserInfo)
        {
            isShowUserInfo = false;
            scaleDes = Vector3.zero;
        }
        else
        {
            isShowUserInfo = true;
            scaleDes = new Vector3(1f, 1f, 1f);
        }

        zoomCoroutine = onZoom(rectTransform, scaleDes);
        StartCoroutine(zoomCoroutine);
    }

    IEnumerator onZoom(RectTransform rectTran, Vector3 scaleDes)
    {
        float t = 0.0f;
        while (t < 1.0f)
        {
            t += Time.deltaTime;
            // At speedZoom 7 the scale moves 7 units per second, so going from 0 to 1 takes about
            // 1/7 second (about 9 frames at 60 fps). The loop keeps running until t reaches 1
            // second, holding the target scale after it arrives.
            Vector3 scaleNext = Vector3.MoveTowards(rectTran.localScale, scaleDes, speedZoom * Time.deltaTime);
            rectTran.localScale = scaleNext;
            yield return new WaitForEndOfFrame();
        }
    }
}
