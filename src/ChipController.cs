/*
 * Animates a betting chip sprite. ToggleFace picks its face from indexView, setSortingLayout sets
 * its draw order, and the move methods run a coroutine that steps the chip toward a target for
 * about one second. onMove raises MoveChipDone when its loop ends, while onMoveRaise moves the
 * same way without raising it. isMove is true while a move runs and turns false once the chip sits
 * exactly on the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ChipController : MonoBehaviour
{
	public float move_speed;
	public AnimationCurve scaleCurve;
	public List<Sprite> listSprite;
	public Sprite spriteAllIn;
	public int indexView;
	private SpriteRenderer spriteRender;
	public bool isMove;

	public event ChipEventHandler MoveChipDone;

	// Use this for initialization
	void Awake()
	{
		this.spriteRender = this.GetComponent<SpriteRenderer>();
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
	public void ToggleFace()
	{
		// The renderer is fetched here in case this runs before Awake has cached it.
		if (this.spriteRender == null)
		{
			this.spriteRender = this.GetComponent<SpriteRenderer>();
		}
		// An indexView of -1 selects the all-in sprite; other values outside listSprite leave the
		// current sprite.
		if (this.indexView == -1)
		{
			this.spriteRender.sprite = this.spriteAllIn;
		}
		else
		{
			if (this.indexView >= 0 && this.indexView < this.listSprite.Count)
			{
				spriteRender.sprite = this.listSprite[this.indexView];
			}
		}
	}
	public void setSortingLayout(int index)
	{

		if (this.spriteRender == null)
		{
			this.spriteRender = this.GetComponent<SpriteRenderer>();
		}
		this.spriteRender.sortingOrder = index;
	}

	public void moveToDes(Vector3 posDes)
	{
		// Scatters the landing point around posDes before moving.
		Vector3 posFinal = getPosDelta(posDes);
		StartCoroutine(onMove(posFinal));
	}
	public void moveToDesNotDelta(Vector3 posDes)
	{

		StartCoroutine(onMove(posDes));
	}
	public void moveToDesNotDelta(Vector3 posDes, float speedChip)
	{
		// Overwrites move_speed for this move and every later one.
		this.move_speed = speedChip;
		StartCoroutine(onMove(posDes));
	}
	IEnumerator onMove(Vector3 posDes)
	{
		this.isMove = true;
		float t = 0;
		// t grows by frame time, so the loop lasts about one second whatever the distance. Each
		// frame moves up to move_speed times scaleCurve(t); that step is not multiplied by
		// deltaTime, so the distance covered per second follows the frame rate.
		while (t <= 1)
		{
			float scale = this.scaleCurve.Evaluate(t);
			t += Time.deltaTime;
			Vector3 posNext = Vector3.MoveTowards(this.transform.position, posDes, this.move_speed*scale);
			this.transform.position = posNext;

			if (posDes == this.transform.position)
			{
				this.isMove = false;
			}
			yield return new WaitForEndOfFrame();
		}

		// Raised once the time loop ends, whether or not the chip reached posDes.
		if (this.MoveChipDone != null)
		{
			this.MoveChipDone(this, new System.EventArgs());
		}
	}

	public void moveToDesRaiseNotDelta(Vector3 posDes)
	{
		StartCoroutine(onMoveRaise(posDes));
	}
	IEnumerator onMoveRaise(Vector3 posDes)
	{
		this.isMove = true;
		float t = 0;
		while (t <= 1)
		{
			float scale = this.scaleCurve.Evaluate(t);
			t += Time.deltaTime;
			Vector3 posNext = Vector3.MoveTowards(this.transform.position, posDes, this.move_speed * scale);
			this.transform.position = posNext;

			if (posDes == this.transform.position)
			{
				this.isMove = false;
			}
			yield return new WaitForEndOfFrame();
		}

	}
	private Vector3 getPosDelta(Vector3 posIn)
	{
		// Unity's integer Random.Range excludes its max, so each offset is one of -0.5 to 0.4 in
		// steps of 0.1. The two-argument Vector3 sets z to 0.
		int rand = Random.Range(-5, 5);
		float deltaX = rand;
		deltaX = deltaX / 10;
		rand = Random.Range(-5, 5);
		float deltaY = rand;
		deltaY = deltaY / 10;
		Vector3 posFinal = new Vector3(posIn.x + deltaX, posIn.y + deltaY);
		return posFinal;
	}

}
