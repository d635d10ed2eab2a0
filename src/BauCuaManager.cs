/*
 * Empty MonoBehaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class BauCuaManager : MonoBehaviour {
	void Start () {
		
	}

	void Update () {
		
	}
}
