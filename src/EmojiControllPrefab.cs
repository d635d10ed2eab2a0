/*
 * Destroys its GameObject timeLive seconds after Start, five by default, so spawned emojis remove
 * themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EmojiControllPrefab : MonoBehaviour {

    public float timeLive = 5;
    private void Start()
    {
        StartCoroutine(onDestroy());    
    }

    private void Update()
    {
    }

    IEnumerator onDestroy() {
        yield return new WaitForSeconds(timeLive);
        Destroy(gameObject);
    }
}
