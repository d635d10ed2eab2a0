/*
 * Plain wrapper that pairs a card GameObject with a face-up flag starting at false.
 */
using UnityEngine;

public class CardView  {
    public CardView(GameObject card)
    {
        Card = card;
        IsFaceUp = false;
    }

    public GameObject Card { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether the card's face is visible.
    /// </summary>
    public bool IsFaceUp { get; set; }
}
