/*
 * Sets the font of a list of Text components from the language code stored in PlayerPrefs under
 * "SELRILIA.systemLanguage". "my" selects myFont, and any other value selects enFont, including an
 * unset key, for which GetString returns an empty string. Null list entries are skipped. SetFont
 * applies the same rule to a list passed in by the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FontSwitchComponent : MonoBehaviour
{
	public Font enFont;
	public Font myFont;
	public List<Text> listChangeFont;

	private void Start()
	{
		if (PlayerPrefs.GetString("SELRILIA.systemLanguage").Equals("my"))
		{
			foreach (var iterText in listChangeFont)
			{
				if (iterText == null)
				{
					continue;
				}
				iterText.font = myFont;
			}
		}
		else
		{
			foreach (var iterText in listChangeFont)
			{
				if (iterText == null)
				{
					continue;
				}
				iterText.font = enFont;
			}
		}
	}

	public void SetFont(List<Text> listTextChange)
	{
		if (PlayerPrefs.GetString ("SELRILIA.systemLanguage").Equals ("my")) {
			foreach (var iterText in listTextChange) {
				if (iterText == null) {
					continue;
				}
				iterText.font = myFont;
			}
		} else {
			foreach (var iterText in listTextChange) {
				if (iterText == null) {
					continue;
				}
				iterText.font = enFont;
			}
		}
	}
}
