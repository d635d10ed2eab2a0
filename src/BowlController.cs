/*
 * Drives the bowl's Animator through an integer "state" parameter, forwards bump sound calls to
 * AudioHiloManager, and sets the three dice faces from their values. The start and end moves set
 * state to 2 or 1, and the eventEnd methods set it back to 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class BowlController : MonoBehaviour
{
    Animator anim;
    public List<Sprite> listFaceDice;
    public List<GameObject> listDice;
    public AudioHiloManager audioManager;
    // Use this for initialization
    void Start()
    {
        this.anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void startSoundBump()
    {
        this.audioManager.startSoundBump();
    }
    public void stopSoundBump()
    {
        this.audioManager.stopSoundBump();
    }
    public void startMoveEndGame()
    {
        this.anim.SetInteger("state", 1);
    }
    public void startMoveStartGame()
    {
        this.anim.SetInteger("state", 2);
    }

    public void eventEndMoveEndGame()
    {
        this.anim.SetInteger("state", 0);
    }
    public void eventEndMoveStartGame()
    {
        this.anim.SetInteger("state", 0);
    }
    public void showDice(List<int> listDiceValue)
    {
        // Acts only on exactly three values; any other count leaves the faces unchanged.
        if (listDiceValue.Count == 3)
        {
            for (int i = 0; i < listDiceValue.Count; i++)
            {
                int valueDice = listDiceValue[i];
                // Values are 1-based, so [6, 2, 4] shows sprites 5, 1 and 3 of listFaceDice. Each
                // sprite goes on the SpriteRenderer of the matching die's first child.
                valueDice = valueDice - 1;
                SpriteRenderer spriteRenderDice = listDice[i].transform.GetChild(0).GetComponent<SpriteRenderer>();
                spriteRenderDice.sprite = this.listFaceDice[valueDice];
            }
        }
    }
}
