using UnityEngine;
using UnityEngine.UI;

public class GridController : MonoBehaviour {

    public int scaleTotalwidth = 5;
    public int scaleTotalheight = 1;

    // Use this for initialization
    void Start () {
        RectTransform gridSize = gameObject.GetComponent<RectTransform>();
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(gridSize.rect.width / scaleTotalwidth, gridSize.rect.height / scaleTotalheight);

    }
	// Update is called once per frame
	void Update ()
	{
		
	}
}
