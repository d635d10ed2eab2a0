using UnityEngine;
using UnityEngine.UI;
using System;

public class AvatarItemController : MonoBehaviour
{
	public Image img_stroke;
	public Image img_avatar;

	private Action<int> avatarItemCallback;

	public int Index { get; set; }
	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}

	public void SetOnSelectCallback(Action<int> callback)
	{
		avatarItemCallback = callback;
	}

	/// <summary>
	/// Raises the click item avatar event.
	/// </summary>
	public void OnClickItemAvatar(){
		if (avatarItemCallback != null)
		{
			avatarItemCallback(Index);
		}
	}


    public void onSetAvatarItem(Sprite spriteAvatar){
        this.img_avatar.sprite = spriteAvatar;
    }

    public void onSetSelectItem(bool isSelect){
        img_stroke.enabled = isSelect;
    }
}
