/*
 * Search-table panel of the old room list. The Search button reads the typed table id and hands
 * it to the callback that GameLobbyController sets; an empty input or one that is not a number
 * does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SearchTableScript : MonoBehaviour
{
    public InputField inputTableId;

    private Action<int> onSearchCallback;

    public void SetOnSearchCallback(Action<int> callback)
    {
        onSearchCallback = callback;
    }

    public void OnButtonSearchClicked()
    {
        if (inputTableId == null || string.IsNullOrEmpty(inputTableId.text))
        {
            return;
        }
        int tableId;
        if (!int.TryParse(inputTableId.text.Trim(), out tableId))
        {
            return;
        }
        if (onSearchCallback != null)
        {
            onSearchCallback(tableId);
        }
    }
}
