/*
 * Gives each game tile of the old lobby its art. It sits on the LobbySceneController object and
 * maps a game's group id to an index into two sprite lists filled in the scene, one of tile
 * backgrounds and one of game-name labels, in the order of mapGameWithSpriteIndex. A game that is
 * not in the map, or whose index has no sprite, keeps the images as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameItemController : MonoBehaviour
{
    public List<Sprite> listSpriteBackground;
    public List<Sprite> listSpriteGameName;

    private static readonly Dictionary<string, int> mapGameWithSpriteIndex = new Dictionary<string, int>()
    {
        { "hilo", 0 },
        { "9k", 1 },
        { "9k2", 2 },
        { "baucua", 3 },
        { "shankoemee", 4 },
        { "pokdeng", 5 },
        { "samgong", 6 },
        { "tienlen", 7 },
    };

    public void SetGameItem(string gameName, Image background, Image gameNameImage)
    {
        if (string.IsNullOrEmpty(gameName) || !mapGameWithSpriteIndex.ContainsKey(gameName))
        {
            return;
        }
        int indexSprite = mapGameWithSpriteIndex[gameName];
        if (background != null && listSpriteBackground != null && indexSprite < listSpriteBackground.Count)
        {
            background.sprite = listSpriteBackground[indexSprite];
        }
        if (gameNameImage != null && listSpriteGameName != null && indexSprite < listSpriteGameName.Count)
        {
            gameNameImage.sprite = listSpriteGameName[indexSprite];
        }
    }
}
