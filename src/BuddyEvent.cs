using UnityEngine.Events;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class BuddyEvent.
/// </summary>
[Serializable]
public class BuddyEvent : UnityEvent<bool>
{
}
