/*
 * Holds a card's face sprites, back sprite and index. It applies face, colour, sort order and
 * visibility to the SpriteRenderer fetched in Awake, so every setter needs Awake to have run
 * first.
 */
using UnityEngine;

public class CardModel : MonoBehaviour {

    private SpriteRenderer spriteRenderer;

    public Sprite[] faces;

    public Sprite cardBack;

    public int cardIndex;

    public int sortingOrder;

    public bool isFaceUp;

    public bool isMoveDone;

    public Color colorNormal;
    public Color colorDark;

    /// <summary>
    /// This overload follows the stored isFaceUp flag, while the overload below takes the choice as
    /// an argument. cardIndex must be a valid index into faces whenever the face is shown.
    /// </summary>
    public void ToggleFace()
    {
        if (isFaceUp)
        {
            spriteRenderer.sprite = faces[cardIndex];
        }
        else
        {
            spriteRenderer.sprite = cardBack;
        }
    }

    public void ToggleFace(bool isShowFace)
    {
        if (isShowFace)
        {
            spriteRenderer.sprite = faces[cardIndex];
        }
        else
        {
            spriteRenderer.sprite = cardBack;
        }
    }

    public void setSortingOrder(int sortOrder) {
        spriteRenderer.sortingOrder = sortOrder;
    }

    public void hideShowSpriteRenderer(bool isEnable) {
        spriteRenderer.enabled = isEnable;
    }

    public void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void changeColorCard(bool isDark) {
        if (isDark)
        {
            spriteRenderer.color = colorDark;
        }
        else {
            spriteRenderer.color = colorNormal;
        }
    }

    public SpriteRenderer getSpriteRenderer() {
        return spriteRenderer;
    }
}
