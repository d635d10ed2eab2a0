/*
 * Animates a card flip on this object's SpriteRenderer. It drives localScale.x from animationCurve
 * over duration seconds and swaps to endImage halfway through. At the end it hands the final face
 * to the CardModel on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardFlipper : MonoBehaviour {
    private SpriteRenderer spriteRenderer;

    private CardModel cardModel;

    // use for animation
    public AnimationCurve animationCurve;
    public float duration = 0.5f;

	// Use this for initialization
	void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        cardModel = GetComponent<CardModel>();
	}
	

    public void FlipCard(Sprite startImage, Sprite endImage, int cardIndex) {
        StopAllCoroutines();
        StartCoroutine(Flip(startImage, endImage, cardIndex));
    }

    /// <summary>
    /// time is progress normalised from 0 to 1. With duration 0.5 it advances by twice the frame
    /// delta, and the sprite switches to endImage once time reaches 0.5.
    /// </summary>
    private IEnumerator Flip(Sprite startImage, Sprite endImage, int cardIndex) {
        spriteRenderer.sprite = startImage;
        float time = 0f;
        while(time < 1f) {
            float scale = animationCurve.Evaluate(time);
            time += Time.deltaTime/duration;
            Vector3 scaleV = transform.localScale;
            scaleV.x = scale;
            transform.localScale = scaleV;
            if (time >= 0.5f) {
                spriteRenderer.sprite = endImage;
            }
          
            yield return new WaitForFixedUpdate();
        }
        // A cardIndex of -1 ends face down on the back sprite. Any other value becomes the model's
        // index and shows that face.
        if (cardIndex == -1) {
            cardModel.ToggleFace(false);
        }
        else {
            cardModel.cardIndex = cardIndex;
            cardModel.ToggleFace(true);
        }
    }
}
