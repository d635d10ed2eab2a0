/*
 * Drives the dice bowl. Public start methods set the Animator integer "state" to play the start or
 * end-of-game move, and animation events put it back to 0 and play the end sound. showDice paints
 * the three dice sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BowlBaucuaController : MonoBehaviour {

    private Animator anim;

    public AudioHiloManager audioManager;

    public List<Sprite> listFaceDice;

    public List<GameObject> listDice;

	// Use this for initialization
	void Start () {
        anim = GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void startMoveEndGame() {
        anim.SetInteger("state", 1);
    }

    /// <summary>
    /// Called from an animation event so the Animator returns to idle state 0 and can take the next
    /// move.
    /// </summary>
    public void eventEndMoveEndGame() {
        anim.SetInteger("state", 0);
    }

    public void startMoveStartGame() { 
        anim.SetInteger("state", 2);
    }

    public void eventEndMoveStartGame() {
        anim.SetInteger("state", 0);
    }

    public void eventSoundShowEnd() {
        audioManager.startSoundShowEnd();
    }

    /// <summary>
    /// Acts only when given exactly three values. Each 1-based face maps to listFaceDice[value-1],
    /// so a roll of 4 shows sprite index 3 on the matching die.
    /// </summary>
    public void showDice(List<int> listDiceValue) {
        if (listDiceValue.Count == 3) {
            for (int i = 0; i < listDiceValue.Count; i++) {
                int value = listDiceValue[i];
                value--;
                SpriteRenderer spr = listDice[i].GetComponent<SpriteRenderer>();
                spr.sprite = listFaceDice[value];
            }
        }
    }

}
