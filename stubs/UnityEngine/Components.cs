// Stand-in for Unity's built-in components (Animator, AudioSource, renderers, Camera, Canvas, colliders), Input, Screen, Physics2D, GUI and the script attributes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityHost;

namespace UnityEngine
{
    // Parameters are kept as set (no controller runs), so they read back as written.
    public class Animator : Behaviour
    {
        [NonSerialized]
        private Dictionary<string, bool> bools;
        [NonSerialized]
        private Dictionary<string, int> ints;
        [NonSerialized]
        private Dictionary<string, float> floats;
        [NonSerialized]
        private string stateName;
        [NonSerialized]
        private long stateOwner;
        private float animatorSpeed = 1f;

        // Parameters are runtime state: a cloned animator starts with none, as from its controller's defaults.
        private void OwnState()
        {
            if (RuntimeStateGuard.IsNewOwner(this, ref stateOwner) || bools == null)
            {
                bools = new Dictionary<string, bool>();
                ints = new Dictionary<string, int>();
                floats = new Dictionary<string, float>();
                stateName = null;
            }
        }

        public float speed
        {
            get { return animatorSpeed; }
            set { animatorSpeed = value; }
        }

        public void SetBool(string name, bool value)
        {
            OwnState();
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            OwnState();
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetInteger(string name, int value)
        {
            OwnState();
            ints[name] = value;
        }

        public int GetInteger(string name)
        {
            OwnState();
            int value;
            return ints.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            OwnState();
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            OwnState();
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        // A trigger is a bool parameter that stays set until reset (no transition consumes it here).
        public void SetTrigger(string name)
        {
            SetBool(name, true);
        }

        public void ResetTrigger(string name)
        {
            SetBool(name, false);
        }

        public void Play(string stateName)
        {
            Play(stateName, -1);
        }

        public void Play(string stateName, int layer)
        {
            OwnState();
            this.stateName = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            OwnState();
            return new AnimatorStateInfo(stateName);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName)
        {
            this.stateName = stateName;
        }

        // True for the state last started with Animator.Play.
        public bool IsName(string name)
        {
            return stateName != null && (stateName == name || stateName.EndsWith("." + name, StringComparison.Ordinal) || name.EndsWith("." + stateName, StringComparison.Ordinal));
        }
    }

    // No sound is made: playing prints what would be heard.
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private bool m_Loop;
        [SerializeField]
        private bool m_Mute;
        [SerializeField]
        private float sourceVolume = 1f;
        [NonSerialized]
        private bool playing;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public float volume
        {
            get { return sourceVolume; }
            set { sourceVolume = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public bool isPlaying
        {
            // Unlike Unity, where isPlaying turns false once a clip without loop reaches its end,
            // this flag stays set until Stop is called, because no playback time passes here.
            get { return playing && isActiveAndEnabled; }
        }

        // As in Unity, a disabled or inactive source, or one without a clip, plays nothing.
        public void Play()
        {
            if (!isActiveAndEnabled || clip == null)
            {
                return;
            }
            playing = true;
            Engine.Print("AudioSource.Play: " + clip.name + (mute ? " (muted)" : string.Empty));
        }

        /// <summary>
        /// The delay is ignored and the clip starts at once, unlike Unity, which holds playback
        /// back by that many samples at 44.1 kHz.
        /// </summary>
        public void Play(ulong delay)
        {
            Play();
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled)
            {
                return;
            }
            Engine.Print("AudioSource.PlayOneShot: " + clip.name + (mute ? " (muted)" : string.Empty));
        }

        public void Stop()
        {
            if (playing && clip != null)
            {
                Engine.Print("AudioSource.Stop: " + clip.name);
            }
            playing = false;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private bool rendererEnabled = true;
        [SerializeField]
        private string layerName = "Default";
        [SerializeField]
        private int m_SortingOrder;

        public bool enabled
        {
            get { return rendererEnabled; }
            set { rendererEnabled = value; }
        }

        public string sortingLayerName
        {
            get { return layerName; }
            set { layerName = value ?? "Default"; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Color spriteColor = Color.white;
        [SerializeField]
        private bool m_FlipX;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return spriteColor; }
            set { spriteColor = value; }
        }

        public bool flipX
        {
            get { return m_FlipX; }
            set { m_FlipX = value; }
        }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();
        [SerializeField]
        private Rect viewport = new Rect(0f, 0f, 1f, 1f);
        [SerializeField]
        private float orthoSize = 5f;

        public Camera()
        {
            cameras.Add(this);
        }

        // The first enabled camera on an active object, or null. (Unity looks for the "MainCamera"
        // tag; no scene here tags one.)
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                foreach (Camera camera in cameras)
                {
                    if (camera.gameObject != null && camera.isActiveAndEnabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Rect rect
        {
            get { return viewport; }
            set { viewport = value; }
        }

        public float orthographicSize
        {
            get { return orthoSize; }
            set { orthoSize = value; }
        }

        // Screen and world coincide here: no projection is modelled.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Canvas : Behaviour
    {
        [SerializeField]
        private RenderMode m_RenderMode;
        [SerializeField]
        private int m_SortingOrder;
        // Not marked serialized, so that no blank camera is put here for a scene that has none.
        private Camera m_Camera;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float groupAlpha = 1f;
        [SerializeField]
        private bool groupInteractable = true;
        [SerializeField]
        private bool groupBlocksRaycasts = true;
        [SerializeField]
        private bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return groupAlpha; }
            set { groupAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public bool interactable
        {
            get { return groupInteractable; }
            set { groupInteractable = value; }
        }

        public bool blocksRaycasts
        {
            get { return groupBlocksRaycasts; }
            set { groupBlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }

    // Keys come from the host (UnityHost.Engine.KeysDown, the keys held down this frame); there is no mouse or touch.
    public static class Input
    {
        private static readonly Touch[] noTouches = new Touch[0];

        private static readonly Dictionary<string, string> keyNames = new Dictionary<string, string>
        {
            { "Return", "return" }, { "Backspace", "backspace" }, { "Tab", "tab" }, { "Escape", "escape" },
            { "Space", "space" }, { "Delete", "delete" }, { "Insert", "insert" }, { "Home", "home" },
            { "End", "end" }, { "PageUp", "page up" }, { "PageDown", "page down" },
            { "UpArrow", "up" }, { "DownArrow", "down" }, { "LeftArrow", "left" }, { "RightArrow", "right" },
            { "LeftShift", "left shift" }, { "RightShift", "right shift" },
            { "LeftControl", "left ctrl" }, { "RightControl", "right ctrl" },
            { "LeftAlt", "left alt" }, { "RightAlt", "right alt" },
            { "LeftCommand", "left cmd" }, { "RightCommand", "right cmd" },
            { "LeftApple", "left cmd" }, { "RightApple", "right cmd" },
            { "LeftWindows", "left super" }, { "RightWindows", "right super" },
            { "Comma", "," }, { "Period", "." }, { "Slash", "/" }, { "Backslash", "\\" },
            { "Semicolon", ";" }, { "Quote", "'" }, { "BackQuote", "`" }, { "Minus", "-" },
            { "Equals", "=" }, { "LeftBracket", "[" }, { "RightBracket", "]" },
            { "KeypadPeriod", "[.]" }, { "KeypadDivide", "[/]" }, { "KeypadMultiply", "[*]" },
            { "KeypadMinus", "[-]" }, { "KeypadPlus", "[+]" }, { "KeypadEnter", "enter" }, { "KeypadEquals", "[=]" },
        };

        // Unity's name of a key code: KeyCode.A is "a", Alpha1 is "1", Keypad1 is "[1]", UpArrow is "up".
        private static string KeyName(KeyCode key)
        {
            string code = key.ToString();
            string name;
            if (keyNames.TryGetValue(code, out name))
            {
                return name;
            }
            if (code.Length == 6 && code.StartsWith("Alpha", StringComparison.Ordinal))
            {
                return code.Substring(5);
            }
            if (code.Length == 7 && code.StartsWith("Keypad", StringComparison.Ordinal))
            {
                return "[" + code.Substring(6) + "]";
            }
            if (code.StartsWith("Mouse", StringComparison.Ordinal) && code.Length == 6)
            {
                return "mouse " + code.Substring(5);
            }
            return code.ToLowerInvariant();
        }

        private static bool IsDown(string name)
        {
            return name != null && Engine.KeysDown.Contains(name.ToLowerInvariant());
        }

        /// <summary>
        /// GetKeyDown runs the same check as GetKey, so a held key answers true in every frame it
        /// is in the host's set, unlike Unity, where GetKeyDown is true only in the frame the key
        /// is first pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return IsDown(KeyName(key));
        }

        /// <summary>
        /// A name that is no key simply gives false here, unlike Unity, which throws an
        /// ArgumentException for an unknown key name.
        /// </summary>
        public static bool GetKeyDown(string name)
        {
            return IsDown(name);
        }

        public static bool GetKey(KeyCode key)
        {
            return IsDown(KeyName(key));
        }

        public static bool GetKey(string name)
        {
            return IsDown(name);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return noTouches; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }

    public static class Screen
    {
        private static int sleep = SleepTimeout.SystemSetting;

        public static int width
        {
            // A fixed size, unlike Unity, where width and height follow the real window or display
            // resolution.
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static int sleepTimeout
        {
            get { return sleep; }
            set { sleep = value; }
        }
    }

    // No physics runs here: no collider is ever hit.
    public static class Physics2D
    {
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results)
        {
            return 0;
        }
    }

    // Immediate-mode drawing has nothing to draw on here.
    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
        }
    }

    public static class RectTransformUtility
    {
        // True when the point lies in the transform's rect placed at its position (screen and world coincide).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null)
            {
                return false;
            }
            // The cam argument is ignored, and so are the transform's rotation and scale, unlike
            // Unity, which projects through the camera and uses the transformed rectangle; only
            // position plus rect offset and size count.
            Vector3 origin = rect.position;
            Rect area = rect.rect;
            float left = origin.x + area.x;
            float bottom = origin.y + area.y;
            return screenPoint.x >= left && screenPoint.x <= left + area.width
                && screenPoint.y >= bottom && screenPoint.y <= bottom + area.height;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute
    {
    }

    // The engine adds the required component when the script is added.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : UnityEngine.Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
