/*
 * Reveals this object's sprite, then slides it toward a target position over roughly one second of
 * frames. Both steps start through moveDealerBank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DealerBankController : MonoBehaviour {

    public float move_speed = 5;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// hiệu ứng showw
    /// </summary>
    private void onShowDealerBank()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (!spriteRenderer.enabled)
        {
            spriteRenderer.enabled = true;
        }
    }
    public void moveDealerBank(Vector3 posDes)
    {
        onShowDealerBank();
        StartCoroutine(animaMove(posDes));
    }
    IEnumerator animaMove( Vector3 posDes)
    {
        float time = 0;
        // Each frame moves at most move_speed units, not scaled by deltaTime, so with 5 any target
        // within 5 units is reached in one frame. The loop still runs until more than a second of
        // frame time has passed.
        while(time<=1)
        {
            time += Time.deltaTime;
            var nextPosition = Vector3.MoveTowards(transform.position, posDes, move_speed) ;
                transform.position = nextPosition ; 
            yield return new WaitForEndOfFrame();

        }
    }
}
