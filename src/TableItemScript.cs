/*
 * One table row of the old room list (GameLobbyController): the room id it joins, the "users/max"
 * label and the stake label, all filled by GameLobbyController when it builds the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableItemScript : MonoBehaviour
{
    public int tableId;
    public Text numOfPlayers;
    public Text tableMoneyJoin;
}
