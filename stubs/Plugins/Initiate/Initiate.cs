// Stand-in for the free "Simple Fade Scene Transition" Unity asset (global namespace): fades to a colour, loads the scene, fades back.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Initiate
{
    private static SceneFader running;

    /// <summary>
    /// Fades the screen to <paramref name="col"/> over 1/<paramref name="multiplier"/> seconds, loads
    /// <paramref name="scene"/>, and fades back out. A call made while a fade runs is ignored.
    /// </summary>
    public static void Fade(string scene, Color col, float multiplier)
    {
        if (running != null)
        {
            return;
        }
        GameObject holder = new GameObject("Fader");
        Object.DontDestroyOnLoad(holder);
        SceneFader fader = holder.AddComponent<SceneFader>();
        fader.fadeColor = col;
        fader.speed = multiplier;
        fader.scene = scene;
        running = fader;
        fader.StartCoroutine(fader.Run());
    }

    internal static void Finished(SceneFader fader)
    {
        if (ReferenceEquals(running, fader))
        {
            running = null;
        }
    }
}

/// <summary>The object that Initiate.Fade creates: it holds the overlay's colour and alpha while the fade runs.</summary>
public class SceneFader : MonoBehaviour
{
    public Color fadeColor;
    public float alpha;
    internal float speed;
    internal string scene;

    internal IEnumerator Run()
    {
        alpha = 0f;
        while (alpha < 1f)
        {
            alpha = Step(alpha, 1f);
            yield return null;
        }
        SceneManager.LoadScene(scene);
        yield return null;
        while (alpha > 0f)
        {
            alpha = Step(alpha, -1f);
            yield return null;
        }
        Initiate.Finished(this);
        Destroy(gameObject);
    }

    // One frame of fading in the given direction; a speed of zero or less finishes at once.
    private float Step(float value, float direction)
    {
        if (speed <= 0f)
        {
            return direction > 0f ? 1f : 0f;
        }
        value += direction * speed * Time.deltaTime;
        return Mathf.Clamp01(value);
    }

    private void OnDestroy()
    {
        Initiate.Finished(this);
    }
}
