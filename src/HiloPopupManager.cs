/*
 * Keeps a static reference to this manager and uses it to show a max-bet notice popup under
 * canvasPopup, with at most one such popup at a time.
 */
using UnityEngine;

public class HiloPopupManager : MonoBehaviour
{
    public static HiloPopupManager Instance;
    public Canvas canvasPopup;
    public GameObject noticePopupPrefab;
    private GameObject noticePopupCopy;
    public string keyLanguageMsgMaxbet =  "hilo_notice_max_bet";
    public string msgDefaultMaxBet="Bạn chỉ có thể đặt tối đa {0} lần trên mỗi ván chơi.";
    
     // Use this for initialization
    void Awake()
    {
        // Each Awake overwrites Instance, so the last manager to wake is the one used.
        Instance =this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnPopupNoticeMaxBet(int maxBet)
    {
       // Unity's null check turns true again once the popup object is destroyed, so a new notice
       // can appear after the previous one closes.
       if(this.noticePopupCopy==null){       
           // maxBet fills the {0} slot; 3 gives a message stating the limit of 3.
           string message= string.Format(this.msgDefaultMaxBet, maxBet);
           this.noticePopupCopy = Instantiate(this.noticePopupPrefab);
           PopupErrorScript noticeController=this.noticePopupCopy.GetComponent<PopupErrorScript>();
           noticeController.SetMessage(message);          
           // Passing false keeps the prefab's local layout under the canvas instead of its world
           // position.
           this.noticePopupCopy.transform.SetParent(canvasPopup.transform, false);
       }
    }
    
}
