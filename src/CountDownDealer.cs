/*
 * Shows a one-to-three countdown as a sprite on this object's Image, reachable through the static
 * Instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CountDownDealer : MonoBehaviour
{
    public static CountDownDealer Instance;
    public List<Sprite> listCountDown;
    public Image spriteViewCount;
    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        spriteViewCount = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void onShowCountDown(int countDown)
    {
        // Values 1, 2 and 3 pick sprites 0, 1 and 2, so the list needs at least three entries.
        // Other values leave the Image as it was.
        if(countDown >=1 && countDown <=3)
        {
            spriteViewCount.sprite = listCountDown[countDown - 1];
            spriteViewCount.enabled = true;
        }
    }

    public void onHideCountDown()
    {
        spriteViewCount.enabled = false;
    }
}
