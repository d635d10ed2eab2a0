/*
 * Holds one player's id, an isItMe flag, and seat, card and chip positions.
 */
using UnityEngine;

public class PlayerPositionEntity
{
    public int playerId;
    public bool isItMe;
    public Vector3 posSeat;
    public Vector3 posCard;
    public Vector3 posChip;
}
