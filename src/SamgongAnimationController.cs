using UnityEngine;

public class SamgongAnimationController : MonoBehaviour
{
    public static SamgongAnimationController Instance;
    public GameObject startGamePrefab;
    public float timeStartGame = 1.5f;
    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void startAniStartGame()
    {
        GameObject effectStart = Instantiate(startGamePrefab);
        Destroy(effectStart, timeStartGame);
    }
}
