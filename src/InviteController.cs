/*
 * Shows suggested players and lets the user invite them to the room they last joined.
 * sendGetUserList sends the room's "moneyReq" in a getUsersSuggest extension request. The reply
 * comes back through onGetUserSuggest, which rebuilds one ItemUserInvite row per player and
 * indexes the rows by account name. An invite sends a SmartFox JoinRoomInvitationRequest and greys
 * out that row. The panel slides between Vector3.zero and posHide through a single coroutine,
 * which is tracked so a new move stops the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InviteController : MonoBehaviour
{
    public static InviteController Instance;
    public GameObject itemUserInvitePrefab;
    public Transform tranformContentListView;
    Sfs2X.SmartFox sfs;
    private IEnumerator animationMoveInviteFriend;
    /// <summary>
    /// Maps accountName to its row, so onClickInviteUser can disable the right button.
    /// </summary>
    Dictionary<string, ItemUserInvite> mapUserItemInvite;
    public float speedMove = 50f;
    Vector3 posHide = new Vector3(0, 30, 0);

    void Awake()
    {
        Instance = this;
        // The request goes out only when a connection exists; without one, sfs stays null and
        // later calls that use it fail.
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
            sendGetUserList();
        }

        mapUserItemInvite = new Dictionary<string, ItemUserInvite>();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void sendGetUserList()
    {
        //get money type join room
        Room room = sfs.LastJoinedRoom;
        // A room without "moneyReq" sends no request, so the list keeps its old rows.
        if (room.ContainsVariable("moneyReq"))
        {
            int moneyReqType = (int)room.GetVariable("moneyReq").Value;
            SFSObject data = new SFSObject();
            data.PutInt("money", moneyReqType);
            sfs.Send(new Sfs2X.Requests.ExtensionRequest(HiloUtils.CMD_DECK_USER_SUGGEST, data));
        }
    }

    public void onGetUserSuggest(SFSObject dataObject)
    {
        int errorCode = dataObject.GetInt("err_code");
        if (errorCode == 0)
        {
            SFSObject dataResponse = (SFSObject)dataObject.GetSFSObject("data");
            SFSArray users = (SFSArray)dataResponse.GetSFSArray("users");
            // Replies with a non-zero err_code are ignored and leave the current rows in place.
            mapUserItemInvite.Clear();
            //remove all
            if (tranformContentListView.childCount > 0)
            {
                // Children are collected first and destroyed afterwards. Destroy only takes effect
                // at the end of the frame, so old and new rows exist together until then.
                List<GameObject> listGO = new List<GameObject>();
                for (int i = 0; i < tranformContentListView.childCount; i++)
                {
                    GameObject goChild = tranformContentListView.GetChild(i).gameObject;
                    listGO.Add(goChild);
                }

                for (int i = 0; i < listGO.Count; i++)
                {
                    GameObject oldRow = listGO[i];
                    Destroy(oldRow);
                }
            }

            for (int i = 0; i < users.Size(); i++)
            {
                SFSObject data = (SFSObject)users.GetElementAt(i);
                long money = data.GetLong("money");
                string accountName = data.GetUtfString("accountName");
                string fullName = data.GetUtfString("fullName");
                int userId = data.GetInt("userId");
                int vip = data.GetInt("vip");
                GameObject row = Instantiate(itemUserInvitePrefab, tranformContentListView);
                ItemUserInvite itemUser = row.GetComponent<ItemUserInvite>();
                itemUser.onSetInfoUser(accountName, fullName, money, vip, this);
                // Dictionary.Add throws if the same accountName appears twice in one reply.
                mapUserItemInvite.Add(accountName, itemUser);
            }
        }
    }

    /// <summary>
    /// Sends the invitation with the room id, the room's money requirement, and the sender's full
    /// name and balance as parameters. The balance user variable must hold a double, or the cast
    /// throws.
    /// </summary>
    public void onClickInviteUser(string accountName)
    {
        List<string> lstUser = new List<string>();
        lstUser.Add(accountName);
        SFSObject data = new SFSObject();
        data.PutUtfString("msg", "Invite to game");
        data.PutLong("roomId", sfs.LastJoinedRoom.Id);
        int moneyReqType = (int)sfs.LastJoinedRoom.GetVariable("moneyReq").Value;
        string username = (string)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_FULLNAME).Value;
        double moneyUser = (double)sfs.MySelf.GetVariable(ConstantData.USER_VARIABLE_MONEY).Value;
        data.PutInt("moneyRoom", moneyReqType);
        data.PutUtfString("username", username);
        data.PutDouble("moneyUser", moneyUser);
        sfs.Send(new Sfs2X.Requests.Game.JoinRoomInvitationRequest(sfs.LastJoinedRoom, lstUser, data));
        if (mapUserItemInvite.ContainsKey(accountName))
        {
            mapUserItemInvite[accountName].disableButton();
        }
    }

    public void onClickShowAddFriend()
    {
        sendGetUserList();
        // Stopping the running move first keeps two coroutines from pulling the panel in opposite
        // directions.
        if (animationMoveInviteFriend != null)
        {
            StopCoroutine(animationMoveInviteFriend);
        }

        animationMoveInviteFriend = animationMoveChatbox(Vector3.zero);
        StartCoroutine(animationMoveInviteFriend);
    }

    public void onClickHideAddFriend()
    {
        if (animationMoveInviteFriend != null)
        {
            StopCoroutine(animationMoveInviteFriend);
        }

        animationMoveInviteFriend = animationMoveChatbox(posHide);
        StartCoroutine(animationMoveInviteFriend);
    }

    public void onClickReload()
    {
        sendGetUserList();
    }

    /// <summary>
    /// Moves the panel toward posDes at speedMove world units per second for about one second. With
    /// speedMove at 50, the 30-unit move to posHide finishes in about 0.6 s. A longer distance, or
    /// a lower speed, stops short of the target.
    /// </summary>
    IEnumerator animationMoveChatbox(Vector3 posDes)
    {
        float time = 0;
        while (time <= 1f)
        {
            time += Time.deltaTime;
            Vector3 pos = Vector3.MoveTowards(transform.position, posDes, speedMove * Time.deltaTime);
            transform.position = pos;
            yield return new WaitForEndOfFrame();
        }
    }
}
