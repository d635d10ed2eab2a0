using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class ConstantListGame : MonoBehaviour
{
	public static ConstantListGame Instance;
    public List<Sprite> listAvatarSprite;
    // Use this for initialization
    void Awake () {
        Instance = this;
    }

	// Update is called once per frame
	void Update () {
		
	}

    void Start(){
    }
}
