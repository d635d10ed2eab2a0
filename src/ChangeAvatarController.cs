/*
 * Shows a grid of avatar choices built from ConstantListGame's sprites, keeps the picked index in
 * currentAvatarIndex and highlights the matching item. Each item's select callback updates that
 * index and re-runs the highlight pass over every child of transformListAvatar. Done sends the
 * index through ListGameManager only when it differs from ServerConnection's avatar type, then
 * closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeAvatarController : MonoBehaviour
{
	public static ChangeAvatarController Instance;
	public Animator animatorControll;

	public GameObject item_avatar_prefab;
	public Transform transformListAvatar;

	/// <summary>
	/// Starts at 0 and keeps an unsaved pick after closing, so the next show highlights that pick
	/// again.
	/// </summary>
	private int currentAvatarIndex;
	// Use this for initialization
	void Awake () {
		Instance = this;
	}

	private void Start()
	{
		onSetListAvatar();
	}

	// Update is called once per frame
	void Update () {
		
	}


	/// <summary>
	/// Ons to show setting.
	/// </summary>
	public void onShowSetting(){
		gameObject.SetActive(true);
		animatorControll.SetBool("isshow",true);
        onSetItemSelect();
	}

	/// <summary>
	/// Ons the click close setting.
	/// </summary>
	public void onClickCloseSetting(){
		gameObject.SetActive(false);
		animatorControll.SetBool("isshow",false);
	}

    private void onSetListAvatar()
    {
		// A negative avatarType leaves the index at its default.
		if (LobbyManager.Instance.UserProfile.avatarType >= 0)
        {
            currentAvatarIndex = LobbyManager.Instance.UserProfile.avatarType;
        }
		for (int i = 0; i < ConstantListGame.Instance.listAvatarSprite.Count; i++)
        {
			// Null sprites get no item, but Index keeps the list position i, so with a gap at 2
			// the items keep indices 0, 1 and 3.
			if (ConstantListGame.Instance.listAvatarSprite[i] != null)
            {
				GameObject avatarItem = Instantiate(item_avatar_prefab);
				AvatarItemController avatarItemController = avatarItem.GetComponent<AvatarItemController>();
				avatarItemController.onSetAvatarItem(ConstantListGame.Instance.listAvatarSprite[i]);
				avatarItemController.Index = i;

                if (currentAvatarIndex == i){
                    avatarItemController.onSetSelectItem(true);
                }else{
					avatarItemController.onSetSelectItem(false);
                }

				avatarItemController.SetOnSelectCallback(delegate (int idx)
                                                       {
						currentAvatarIndex = idx;
                        onSetItemSelect();
					});
					avatarItem.transform.SetParent(transformListAvatar, false);
            }
        }
    }

    private void onSetItemSelect(){
        // Every child is assumed to carry an AvatarItemController; with no children yet this loop
        // does nothing.
        for (int i = 0; i < transformListAvatar.childCount;i++)
        {
			AvatarItemController itemAvatar = transformListAvatar.GetChild(i).GetComponent<AvatarItemController>();
            if (itemAvatar.Index == currentAvatarIndex){
                itemAvatar.onSetSelectItem(true);
            }else{
				itemAvatar.onSetSelectItem(false);
            }
        }
    }


    public void onClickSetDoneAvatar(){
		if (ServerConnection.Instance.GetAvatarType() != currentAvatarIndex)
        {
            ListGameManager.Instance.onChangeAvatarToServer(currentAvatarIndex);
        }
        onClickCloseSetting();
    }
}
