/*
 * Holds one chat message with its sender's id and name, plus the isItMe flag.
 */
using UnityEngine;

public class BuddyMessageEntiy
{
    public int userId;
    public string name;
    public string message;
    public bool isItMe;
}
