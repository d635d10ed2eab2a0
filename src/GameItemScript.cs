/*
 * One game tile of the old lobby (LobbySceneController): the background and game-name images that
 * GameItemController fills for the tile's game, and a highlight shown for the games the user config
 * marks as highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameItemScript : MonoBehaviour
{
    public Image imageBackground;
    public Image imageGameName;
    public GameObject highlight;

    public void SetHasHighlight(bool isHighlight)
    {
        if (highlight != null)
        {
            highlight.SetActive(isHighlight);
        }
    }
}
