/*
 * Changes scenes either directly or behind a full-screen fade. When IsSceneLoader is set, the
 * static LoadScene builds an overlay canvas object that carries this component, a CanvasGroup and
 * an Image, and that object survives the scene change. Its coroutine raises the group's alpha and
 * loads the target scene once the overlay is opaque. After the sceneLoaded event it fades back to
 * transparent and destroys the object. While loading is true, OnGUI draws a rotating texture.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{

    /// <summary>
    /// Chooses between the fading path and a plain SceneManager.LoadScene call; Start and OnGUI
    /// also test it.
    /// </summary>
    static bool IsSceneLoader = false;

    static readonly float DEFAULT_ALPHA = 1;

    public bool loading = false;
    public Texture loadingTexture;
    public float rotAngle;
    [HideInInspector]
    public bool start;
    [HideInInspector]
    public float fadeSpeed;
    [HideInInspector]
    public string fadeScene;
    [HideInInspector]
    public Color fadeColor;
    [HideInInspector]
    public float alpha = DEFAULT_ALPHA;
    [HideInInspector]
    public bool isFadeIn = false;

    CanvasGroup myCanvas;

    public Image bg;

    float lastTime;

    bool startedLoading;
    public Camera _cam;
    public float size = 125.0f;
    public float rotSpeed = 300.0f;

    /// <summary>
    /// The created object lives across the scene change, so each call with fading enabled makes one
    /// overlay, which removes itself after fading out.
    /// </summary>
    public static void LoadScene(string scene, Color col, float speed)
    {
        if (IsSceneLoader)
        {
            GameObject targetObject = new GameObject("SceneLoader");
            Canvas canvas = targetObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.worldCamera = Camera.main;

            targetObject.AddComponent<SceneLoader>();
            targetObject.AddComponent<CanvasGroup>();
            targetObject.AddComponent<Image>();

            SceneLoader sceneLoader = targetObject.GetComponent<SceneLoader>();
            sceneLoader.fadeSpeed = speed;
            sceneLoader.fadeScene = scene;
            sceneLoader.fadeColor = col;
            sceneLoader.start = true;
            sceneLoader.StartLoader();
        }
        else
        {
            SceneManager.LoadScene(scene);
        }
    }
    public static void LoadScene(string scene)
    {
        // FADING_TIME is passed as the speed, which is in alpha units per second, not a duration.
        LoadScene(scene, Color.white, ConstantData.FADING_TIME);
    }
    // Use this for initialization
    void Start()
    {
        if (IsSceneLoader)
        {
            loadingTexture = Resources.Load<Texture>("Textures/Loading/loading3");
            bg.sprite = Resources.Load<Sprite>("Textures/Loading/bg");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (loading)
        {
            rotAngle += rotSpeed * Time.deltaTime;
        }
    }
    void OnGUI()
    {
        if (loading && IsSceneLoader)
        {
            Vector2 pivot = new Vector2(Screen.width / 2, Screen.height / 2);
            // Rotates the GUI matrix around the screen centre so the texture, drawn size by size
            // pixels in the middle, spins; Update advances rotAngle by rotSpeed degrees per
            // second.
            GUIUtility.RotateAroundPivot(rotAngle % 360, pivot);
            GUI.DrawTexture(new Rect((Screen.width - size) / 2, (Screen.height - size) / 2, size, size), loadingTexture);
        }

    }
    void StartLoader()
    {
        // Keeps the overlay alive through the load so it can fade out in the next scene.
        DontDestroyOnLoad(gameObject);
        if (transform.GetComponent<CanvasGroup>())
        {
            myCanvas = transform.GetComponent<CanvasGroup>();
        }
        if (transform.GetComponentInChildren<Image>())
        {
            bg = transform.GetComponent<Image>();
            bg.color = fadeColor;
        }
        // The coroutine, and with it the scene load, starts only when both components were found.
        if (myCanvas && bg)
        {
            myCanvas.alpha = DEFAULT_ALPHA;
            StartCoroutine(LoadScene());
        }
    }
    void OnEnable()
    {
        //Tell our 'OnLevelFinishedLoading' function to start listening for a scene change as soon as this script is enabled.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }
    void OnDisable()
    {
        //Tell our 'OnLevelFinishedLoading' function to stop listening for a scene change as soon as this script is disabled. Remember to always have an unsubscription for every delegate you subscribe to!
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // Runs for every scene load while this object is enabled; setting isFadeIn makes the fade
        // run toward 0.
        StartCoroutine(LoadScene());
        loading = false;
        isFadeIn = true;
    }

    /// <summary>
    /// Moves currAlpha toward to (0 or 1) by fadeSpeed times delta and clamps it; any other value
    /// of to returns it unchanged. With fadeSpeed 2, a full fade takes about 0.5 seconds.
    /// </summary>
    private float NewAlpha(float delta, int to, float currAlpha)
    {
        switch (to)
        {
            case 0:
                currAlpha -= fadeSpeed * delta;
                if (currAlpha <= 0) { currAlpha = 0; }
                break;
            case 1:
                currAlpha += fadeSpeed * delta;
                if (currAlpha >= 1) { currAlpha = 1; }
                break;
        }

        return currAlpha;
    }

    IEnumerator LoadScene()
    {

        while (start == false)
        {
            yield return null;
        }

        lastTime = Time.time;
        float coDelta = lastTime;

        // lastTime is reset on each pass, so coDelta is the time since the previous frame. Because
        // alpha starts at DEFAULT_ALPHA, the first pass already reaches 1 and loads the scene.
        while (true)
        {
            coDelta = Time.time - lastTime;

            if (!isFadeIn)
            {
                alpha = NewAlpha(coDelta, 1, alpha);
                if (alpha == 1 && startedLoading == false)
                {
                    // startedLoading stops the scene from loading again on later frames while
                    // alpha stays at 1.
                    startedLoading = true;
                    SceneManager.LoadScene(fadeScene);
                }
            }
            else
            {
                alpha = NewAlpha(coDelta, 0, alpha);
                if (alpha == 0) { break; }
            }
            lastTime = Time.time;

            myCanvas.alpha = alpha;

            yield return null;
        }
        Destroy(gameObject);
        yield return null;
    }
}
