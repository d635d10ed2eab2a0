/*
 * Singleton name-change panel: the confirm button passes non-empty input to a registered callback,
 * clears the field and closes; empty input opens a notice popup under this panel instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ChangeNameController : MonoBehaviour
{
	public static ChangeNameController Instance;
	public Animator animatorControll;

	public InputField inputFieldChangeName;
	public GameObject popupNotice;

	private Action<string> changeNameCallback;
	// Use this for initialization
	void Awake () {
		Instance = this;
	}

	private void Start()
	{
		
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
	}

	/// <summary>
	/// Ons the click close setting.
	/// </summary>
	public void onClickCloseSetting(){
		gameObject.SetActive(false);
		animatorControll.SetBool("isshow", false);
	}

	public void SetChangeNameCallback(Action<string> callback)
	{
		changeNameCallback = callback;
	}

	public void OnButtonSetChangeNameClicked()
	{
		if (inputFieldChangeName != null)
		{
			// Only null or empty text is refused, so a name made of spaces passes.
			if (!String.IsNullOrEmpty(inputFieldChangeName.text))
			{
				// Without a callback nothing happens: the text stays and the panel stays open.
				if (changeNameCallback != null)
				{
					changeNameCallback(inputFieldChangeName.text);
					inputFieldChangeName.text = String.Empty;

					onClickCloseSetting();
				}
			}
			else
			{
				GameObject popup = Instantiate(popupNotice);
				popup.GetComponent<PopupErrorScript>().SetTitle("Notice");
				popup.GetComponent<PopupErrorScript>().SetMessage(TextDefined.TEXT_MSG_ENTER_NAME);
				popup.transform.SetAsLastSibling();
				// worldPositionStays false keeps the prefab's local layout inside the panel.
				popup.transform.SetParent(transform, false);
			}
		}
	}
}
