/*
 * Event data carrying one card's position in a list. The parameterless constructor sets it to 0,
 * and only the constructors can assign it.
 */
using UnityEngine;

public class CardEventArgs : System.EventArgs {


    public CardEventArgs()
    {
        this.CardIndex = 0;
    }
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="cardIndex">The card's position in a list.</param>
    public CardEventArgs(int cardIndex)
    {
        CardIndex = cardIndex;
    }

    /// <summary>
    /// Gets the card's position in the list.
    /// </summary>
    public int CardIndex { get; private set; }
}
