// Host side of the Unity engine stand-in (not part of Unity's API): the frame loop, the life-cycle calls,
// coroutines, destroying and cloning objects, the scene map and the placeholders that stand for scene content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityHost
{
    /// <summary>One scene of the scene map: the scripts on each of its root objects, and the lists it fills.</summary>
    public class SceneDefinition
    {
        public readonly string Name;
        public readonly List<Type[]> Objects = new List<Type[]>();
        internal readonly Dictionary<string, int> ListSizes = new Dictionary<string, int>();
        internal readonly Dictionary<string, Type[]> PanelScripts = new Dictionary<string, Type[]>();
        internal readonly HashSet<string> HiddenFields = new HashSet<string>();
        internal readonly HashSet<string> NestedFields = new HashSet<string>();
        internal readonly Dictionary<string, KeyValuePair<Type, string>> SameFields = new Dictionary<string, KeyValuePair<Type, string>>();
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal readonly Dictionary<string, Tuple<Type, string, object[]>> Bindings = new Dictionary<string, Tuple<Type, string, object[]>>();
        internal readonly Dictionary<string, Vector3> Positions = new Dictionary<string, Vector3>();

        public SceneDefinition(string name)
        {
            Name = name;
        }

        /// <summary>Adds one more root object holding these scripts (named after the first).</summary>
        public SceneDefinition Object(params Type[] scripts)
        {
            Objects.Add(scripts);
            return this;
        }

        /// <summary>Gives the serialized list or array field of a script that many placeholders.</summary>
        public SceneDefinition List(Type owner, string field, int count)
        {
            ListSizes[owner.Name + "." + field] = count;
            return this;
        }

        /// <summary>Puts these scripts, from the scene's start, on the object that a serialized GameObject field of
        /// a script refers to (a panel that carries its own script), or on its child of that name (field/child), or on
        /// each prefab of a serialized list of them (see List), which only its clones run.</summary>
        public SceneDefinition Panel(Type owner, string field, params Type[] scripts)
        {
            PanelScripts[owner.Name + "." + field] = scripts;
            return this;
        }

        /// <summary>Starts the object that a serialized GameObject field of a script refers to (or that a bound event
        /// shows) inactive, as the scene has it until the script shows it.</summary>
        public SceneDefinition Hidden(Type owner, string field)
        {
            HiddenFields.Add(owner.Name + "." + field);
            return this;
        }

        /// <summary>Gives a serialized field of a script the object that a field (or field/child, see Panel) of the
        /// scene's one instance of another script refers to (one scene object that both scripts hold), or the component
        /// of the field's type on it; the other script is filled first.</summary>
        public SceneDefinition Same(Type owner, string field, Type source, string sourceField)
        {
            SameFields[owner.Name + "." + field] = new KeyValuePair<Type, string>(source, sourceField);
            return this;
        }

        /// <summary>Puts the object that a serialized field of a script refers to inside a blank object of its own (a
        /// badge or frame that the script shows and hides through transform.parent), as the scene nests it.</summary>
        public SceneDefinition Nested(Type owner, string field)
        {
            NestedFields.Add(owner.Name + "." + field);
            return this;
        }

        /// <summary>Gives a serialized field of a script the value that the scene sets in the Inspector; field.member sets
        /// a property of the object that the field refers to (txTime.text: the text that a Text starts with).</summary>
        public SceneDefinition Set(Type owner, string field, object value)
        {
            Values[owner.Name + "." + field] = value;
            return this;
        }

        /// <summary>Binds a serialized UnityEvent of a script, or the change event of a control that a field (or field/child,
        /// see Panel) refers to, as the Inspector does, to a public method of the scene's one instance of another script,
        /// or of a blank object of its own (named after the event) for a GameObject, called with these arguments, or with
        /// the event's own where none are given and the method takes them.</summary>
        public SceneDefinition Bind(Type owner, string field, Type target, string method, params object[] args)
        {
            Bindings[owner.Name + "." + field] = Tuple.Create(target, method, args);
            return this;
        }

        /// <summary>Gives a serialized list of places of a script that many placeholders, laid out one step apart in a
        /// row at that height from x = 1 (the scripts take the origin for "no place").</summary>
        public SceneDefinition Places(Type owner, string field, int count, float y)
        {
            Positions[owner.Name + "." + field] = new Vector3(1f, y, 0f);
            return List(owner, field, count);
        }

        /// <summary>Puts the object that a serialized field of a script refers to at that place.</summary>
        public SceneDefinition Place(Type owner, string field, float x, float y)
        {
            Positions[owner.Name + "." + field] = new Vector3(x, y, 0f);
            return this;
        }
    }

    public static class Engine
    {
        public static float CurrentTime;
        public static float DeltaTime;
        public static int FrameCount;
        public static readonly HashSet<string> KeysDown = new HashSet<string>();
        public static event Action<string> LineLogged;

        private static readonly Dictionary<string, SceneDefinition> scenes = new Dictionary<string, SceneDefinition>();
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<Type, Component> sceneShared = new Dictionary<Type, Component>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static SceneDefinition currentScene;
        private static string pendingScene;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingOn;
            public float resumeTime;
            public int resumeFrame;
            public Coroutine handle;
        }

        public static void Print(string line)
        {
            Console.WriteLine(line);
            Action<string> handler = LineLogged;
            if (handler != null)
            {
                handler(line);
            }
        }

        // ---- scene map ----

        public static SceneDefinition RegisterScene(string name, params Type[] rootScripts)
        {
            SceneDefinition def = new SceneDefinition(name).Object(rootScripts);
            scenes[name] = def;
            return def;
        }

        public static string ActiveSceneName
        {
            get { return currentScene == null ? string.Empty : currentScene.Name; }
        }

        internal static bool RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            pendingScene = name;
            return true;
        }

        /// <summary>Loads a scene at once (the host's first scene); scripts ask through SceneManager and get it next frame.</summary>
        public static void LoadScene(string name)
        {
            if (RequestScene(name))
            {
                LoadPendingScene();
            }
        }

        private static void LoadPendingScene()
        {
            SceneDefinition def = scenes[pendingScene];
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            sceneShared.Clear();
            currentScene = def;
            List<GameObject> roots = new List<GameObject>();
            foreach (Type[] scripts in def.Objects)
            {
                GameObject root = new GameObject(roots.Count == 0 ? def.Name : scripts[0].Name, true);
                root.activeFlag = false;
                foreach (Type script in scripts)
                {
                    sceneShared[script] = AddComponent(root, script, false);
                }
                // the scripts that these require are the scene's instances too
                foreach (Component c in root.components)
                {
                    if (!IsEngineType(c.GetType()) && !sceneShared.ContainsKey(c.GetType()))
                    {
                        sceneShared[c.GetType()] = c;
                    }
                }
                roots.Add(root);
            }
            foreach (GameObject root in roots)
            {
                foreach (Component c in root.components.ToArray())
                {
                    FillFields(c);
                }
            }
            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
            SceneManager.RaiseSceneLoaded(new Scene(def.Name));
        }

        // ---- frame loop ----

        /// <summary>Runs one frame: scene load, Start, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Step(float deltaTime)
        {
            if (pendingScene != null)
            {
                LoadPendingScene();
            }
            FrameCount++;
            DeltaTime = deltaTime;
            CurrentTime += deltaTime;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && !b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.started && b.isActiveAndEnabled)
                {
                    Call(b, "Update");
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (routines.Contains(r) && Ready(r))
                {
                    Advance(r);
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.started && b.isActiveAndEnabled)
                {
                    Call(b, "LateUpdate");
                }
            }
            foreach (KeyValuePair<float, Object> due in timedDestroys.ToArray())
            {
                if (due.Key <= CurrentTime)
                {
                    timedDestroys.Remove(due);
                    pendingDestroys.Add(due.Value);
                }
            }
            while (pendingDestroys.Count > 0)
            {
                Object o = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(o);
            }
            KeysDown.Clear();
        }

        /// <summary>Destroys every object, scene and persistent alike, and sets the clock back (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            timedDestroys.Clear();
            pendingDestroys.Clear();
            sceneShared.Clear();
            KeysDown.Clear();
            currentScene = null;
            pendingScene = null;
            CurrentTime = 0f;
            DeltaTime = 0f;
            FrameCount = 0;
        }

        // ---- life cycle ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (FieldInfo f in attr.GetType().GetFields())
                {
                    Type required = f.GetValue(attr) as Type;
                    if (required != null && !HasComponent(go, required))
                    {
                        AddComponent(go, required, fill);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Add(mb);
            }
            if (fill)
            {
                if (!IsEngineType(type) && !sceneShared.ContainsKey(type))
                {
                    sceneShared[type] = c;
                }
                FillFields(c);
            }
            if (go.activeInHierarchy)
            {
                Activate(c);
            }
            return c;
        }

        private static bool HasComponent(GameObject go, Type type)
        {
            foreach (Component c in go.components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return true;
                }
            }
            return false;
        }

        private static void Activate(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabledFlag && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Call(c, "OnDisable");
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopAllCoroutines(mb);
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (active)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                }
            }
            foreach (Transform child in go.transform.Children())
            {
                if (child.gameObject.activeFlag && !child.destroyed)
                {
                    HierarchyActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled)
            {
                Activate(b);
            }
            else if (b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, params Type[] parameters)
        {
            string key = type.FullName + "::" + name + "/" + parameters.Length;
            MethodInfo found;
            if (!methods.TryGetValue(key, out found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                }
                methods[key] = found;
            }
            return found;
        }

        private static void Call(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, Type.GetTypeArray(args));
            if (m == null)
            {
                return;
            }
            try
            {
                IEnumerator routine = m.Invoke(c, args) as IEnumerator;
                // Any message that returns an IEnumerator is run as a coroutine here, including
                // Update, LateUpdate and the application messages. Unity does this for Start, but
                // it rejects an Update or LateUpdate written as a coroutine and logs a script
                // error instead of running it.
                if (routine != null && c is MonoBehaviour)
                {
                    StartCoroutine((MonoBehaviour)c, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        /// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus) to each script on an active
        /// object, with its flag, or without it where the script's method takes none.</summary>
        public static void SendToScripts(string name, bool flag)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.awoken || !b.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (FindMethod(b.GetType(), name, typeof(bool)) != null)
                {
                    Call(b, name, flag);
                }
                else
                {
                    Call(b, name);
                }
            }
        }

        public static void LogException(Exception e)
        {
            Print(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine();
            r.owner = owner;
            r.root = routine;
            r.handle = new Coroutine();
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            routines.RemoveAll(r => r.owner == (object)owner && r.root == routine && Finish(r));
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle)
        {
            routines.RemoveAll(r => r.owner == (object)owner && r.handle == handle && Finish(r));
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            routines.RemoveAll(r => r.owner == (object)owner && Finish(r));
        }

        private static bool Finish(Routine r)
        {
            r.handle.done = true;
            return true;
        }

        private static bool Ready(Routine r)
        {
            if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
            {
                routines.Remove(r);
                Finish(r);
                return false;
            }
            object w = r.waitingOn;
            if (w is WaitForSeconds)
            {
                return CurrentTime >= r.resumeTime;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).done;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return FrameCount >= r.resumeFrame;
        }

        private static void Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    routines.Remove(r);
                    Finish(r);
                    return;
                }
                if (!moved)
                {
                    r.stack.Pop();
                    continue;
                }
                object y = top.Current;
                r.waitingOn = y;
                if (y is IEnumerator)
                {
                    r.stack.Push((IEnumerator)y);
                    continue;
                }
                if (y is WaitForSeconds)
                {
                    r.resumeTime = CurrentTime + ((WaitForSeconds)y).seconds;
                }
                // A value that is not a nested IEnumerator, a WaitForSeconds, a Coroutine or an
                // AsyncOperation (the cases that Ready checks) resumes in the next frame's
                // coroutine pass, after Update. Unity resumes a WaitForEndOfFrame at the end of
                // the same frame, so such a wait lasts one frame longer here than in Unity.
                r.resumeFrame = FrameCount + 1;
                return;
            }
            routines.Remove(r);
            Finish(r);
        }

        // ---- destroying ----

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            if (t > 0f)
            {
                timedDestroys.Add(new KeyValuePair<float, Object>(CurrentTime + t, obj));
            }
            else if (!pendingDestroys.Contains(obj))
            {
                pendingDestroys.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            // Destroying a Transform here destroys its whole GameObject, children included. Unity
            // refuses to destroy a Transform and logs an error telling the caller to destroy the
            // GameObject instead.
            if (comp is Transform)
            {
                go = comp.gameObject;
                comp = null;
            }
            if (go != null)
            {
                foreach (Transform child in go.transform.Children())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (comp != null)
            {
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            Deactivate(c);
            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Remove(mb);
            }
            foreach (KeyValuePair<Type, Component> shared in new List<KeyValuePair<Type, Component>>(sceneShared))
            {
                if (shared.Value == (object)c)
                {
                    sceneShared.Remove(shared.Key);
                }
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            Transform t = TransformOf(target);
            if (t == null)
            {
                return;
            }
            // A child is not refused here: its root is marked to survive scene loads, together
            // with everything under that root. Unity applies DontDestroyOnLoad only to root
            // objects, or to components on them, and warns when it is given anything else.
            while (t.parent != null)
            {
                t = t.parent;
            }
            t.gameObject.keepOnLoad = true;
        }

        internal static Transform TransformOf(Object o)
        {
            GameObject go = o as GameObject;
            if (go != null)
            {
                return go.transform;
            }
            Component c = o as Component;
            return c == null ? null : c.transform;
        }

        // ---- cloning ----

        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            Component sourceComp = original as Component;
            if (sourceGo == null && sourceComp == null)
            {
                // An asset is copied with MemberwiseClone, so the clone shares every reference
                // field with the original, lists and arrays included. Unity's Instantiate gives a
                // copied ScriptableObject its own copies of its serialized data.
                T asset = (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            if (sourceComp != null)
            {
                sourceGo = sourceComp.gameObject;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            CopyComponents(map);
            if (parent != null)
            {
                clone.transform.SetParent(parent, worldPositionStays);
            }
            clone.activeFlag = sourceGo.activeFlag;
            if (clone.activeInHierarchy)
            {
                HierarchyActiveChanged(clone, true);
            }
            return sourceComp != null ? (T)map[sourceComp] : (T)(Object)clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.placeholder);
            copy.cloned = true;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localRotation = source.transform.localRotation;
            // Besides the local position, rotation and scale, a RectTransform clone gets only the
            // pivot and size from its source. Unity copies every property of the transform,
            // anchors included.
            RectTransform rt = source.transform as RectTransform;
            RectTransform copyRt = copy.transform as RectTransform;
            if (rt != null && copyRt != null)
            {
                copyRt.pivot = rt.pivot;
                copyRt.sizeDelta = rt.sizeDelta;
            }
            copy.activeFlag = false;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.go = copy;
                    copy.components.Add(cc);
                    if (cc is MonoBehaviour)
                    {
                        behaviours.Add((MonoBehaviour)cc);
                    }
                    map[c] = cc;
                }
            }
            foreach (Transform child in source.transform.Children())
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
                childCopy.activeFlag = child.gameObject.activeFlag;
            }
            return copy;
        }

        private static void CopyComponents(Dictionary<Object, Object> map)
        {
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component source = pair.Key as Component;
                if (source == null || source is Transform)
                {
                    continue;
                }
                Component copy = (Component)pair.Value;
                bool engineType = IsEngineType(source.GetType());
                for (Type t = source.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                        {
                            if (!engineType && IsSerialized(f) && f.GetValue(source) != null)
                            {
                                // A serialized UnityEvent on a clone starts as a fresh, empty
                                // instance of the same type, so the listeners that the scene map
                                // bound to the original do not carry over. Unity copies the
                                // persistent listeners set in the Inspector to the clone.
                                f.SetValue(copy, Activator.CreateInstance(f.GetValue(source).GetType()));
                            }
                            continue;
                        }
                        if (engineType || IsSerialized(f))
                        {
                            f.SetValue(copy, Remap(f.GetValue(source), map));
                        }
                    }
                }
                Behaviour b = copy as Behaviour;
                if (b != null)
                {
                    b.enabledFlag = ((Behaviour)source).enabledFlag;
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // A value that is not an engine Object, an array or a generic list, such as an
            // instance of a [Serializable] class, is passed through as it is, so the clone and the
            // original share one instance. Unity gives the clone its own deserialized copy. Arrays
            // and lists do become new containers, but only their elements that are Objects of the
            // cloned tree are remapped; any other element is shared.
            return value;
        }

        // ---- placeholders ----

        internal static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Engine).Assembly;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static void FillFields(Component c)
        {
            for (Type t = c.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    string key = t.Name + "." + f.Name;
                    object value = null;
                    if (IsSerialized(f) && currentScene != null && currentScene.Values.TryGetValue(key, out value) && f.FieldType.IsInstanceOfType(value))
                    {
                        f.SetValue(c, value);
                        continue;
                    }
                    if (!IsSerialized(f) || f.GetValue(c) != null)
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    int count;
                    if (currentScene == null || !currentScene.ListSizes.TryGetValue(key, out count))
                    {
                        count = 0;
                    }
                    KeyValuePair<Type, string> same;
                    if (currentScene != null && currentScene.SameFields.TryGetValue(key, out same))
                    {
                        f.SetValue(c, SameObject(ft, same.Key, same.Value));
                    }
                    else if (ft == typeof(string))
                    {
                        f.SetValue(c, string.Empty);
                    }
                    else if (typeof(Object).IsAssignableFrom(ft))
                    {
                        object placeholder = MakePlaceholder(ft, f.Name, c.gameObject);
                        f.SetValue(c, placeholder);
                        Lay(placeholder, key, 0);
                        if (currentScene != null)
                        {
                            foreach (KeyValuePair<string, object> member in currentScene.Values)
                            {
                                if (member.Key.StartsWith(key + ".", StringComparison.Ordinal))
                                {
                                    placeholder.GetType().GetProperty(member.Key.Substring(key.Length + 1)).SetValue(placeholder, member.Value);
                                }
                            }
                            BindControl(placeholder, key, f.Name, c.gameObject);
                        }
                        GameObject panel = placeholder as GameObject;
                        Type[] scripts;
                        if (panel != null && currentScene != null && currentScene.PanelScripts.TryGetValue(key, out scripts))
                        {
                            AddScripts(panel, scripts);
                        }
                        if (panel != null && currentScene != null)
                        {
                            foreach (KeyValuePair<string, Type[]> child in currentScene.PanelScripts)
                            {
                                if (child.Key.StartsWith(key + "/", StringComparison.Ordinal))
                                {
                                    GameObject made = panel.transform.Find(child.Key.Substring(key.Length + 1)).gameObject;
                                    AddScripts(made, child.Value);
                                    BindControl(made.GetComponent(child.Value[0]), child.Key, made.name, c.gameObject);
                                }
                            }
                        }
                        if (panel != null && currentScene != null && currentScene.HiddenFields.Contains(key))
                        {
                            panel.SetActive(false);
                        }
                        GameObject nested = panel ?? (placeholder is Component ? ((Component)placeholder).gameObject : null);
                        if (nested != null && currentScene != null && currentScene.NestedFields.Contains(key))
                        {
                            GameObject holder = new GameObject(f.Name + "Parent", true);
                            holder.cloned = nested.cloned;
                            holder.transform.SetParent(nested.transform.parent, false);
                            nested.transform.SetParent(holder.transform, false);
                        }
                    }
                    else if (ft.IsArray)
                    {
                        Array array = Array.CreateInstance(ft.GetElementType(), count);
                        for (int i = 0; i < count; i++)
                        {
                            array.SetValue(MakePlaceholder(ft.GetElementType(), f.Name + i, c.gameObject, true), i);
                            Lay(array.GetValue(i), key, i);
                        }
                        f.SetValue(c, array);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList list = (IList)Activator.CreateInstance(ft);
                        for (int i = 0; i < count; i++)
                        {
                            list.Add(MakePlaceholder(ft.GetGenericArguments()[0], f.Name + i, c.gameObject, true));
                            Lay(list[i], key, i);
                        }
                        f.SetValue(c, list);
                        Type[] prefabScripts;
                        if (count > 0 && currentScene != null && currentScene.PanelScripts.TryGetValue(key, out prefabScripts))
                        {
                            // prefabs wait outside the scene (in a hidden holder) as prefab assets do: only their clones run
                            GameObject holder = new GameObject(f.Name, true);
                            holder.transform.SetParent(((GameObject)list[0]).transform.parent, false);
                            holder.SetActive(false);
                            foreach (GameObject prefab in list)
                            {
                                prefab.transform.SetParent(holder.transform, false);
                                AddScripts(prefab, prefabScripts);
                            }
                        }
                    }
                    else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        f.SetValue(c, Activator.CreateInstance(ft));
                        Tuple<Type, string, object[]> bound;
                        if (currentScene != null && currentScene.Bindings.TryGetValue(key, out bound))
                        {
                            object target = Bind((UnityEngine.Events.UnityEventBase)f.GetValue(c), bound, f.Name, c.gameObject);
                            if (target is GameObject && currentScene.HiddenFields.Contains(key))
                            {
                                ((GameObject)target).SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Puts the scripts that the scene map gives an object on it (SceneDefinition.Panel).</summary>
        private static void AddScripts(GameObject go, Type[] scripts)
        {
            foreach (Type script in scripts)
            {
                AddComponent(go, script, true);
            }
        }

        /// <summary>Binds an event as SceneDefinition.Bind tells (the blank object gets that name); gives the target.</summary>
        private static object Bind(UnityEngine.Events.UnityEventBase evt, Tuple<Type, string, object[]> bound, string name, GameObject owner)
        {
            object target = MakePlaceholder(bound.Item1, name, owner);
            MethodInfo method = bound.Item1.GetMethod(bound.Item2);
            object[] args = bound.Item3.Length > 0 || method.GetParameters().Length == 0 ? bound.Item3 : null;
            evt.AddBound(given => method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args ?? given, null));
            return target;
        }

        /// <summary>Binds the change event of a control (a Slider, a Toggle, a Dropdown), or the click of a button that a
        /// GameObject field refers to, where the scene binds it.</summary>
        private static void BindControl(object control, string key, string name, GameObject owner)
        {
            Tuple<Type, string, object[]> bound;
            if (currentScene.Bindings.TryGetValue(key, out bound))
            {
                if (control is GameObject)
                {
                    control = ((GameObject)control).GetComponent<UnityEngine.UI.Button>();
                }
                PropertyInfo evt = control.GetType().GetProperty("onValueChanged") ?? control.GetType().GetProperty("onClick");
                Bind((UnityEngine.Events.UnityEventBase)evt.GetValue(control), bound, name, owner);
            }
        }

        /// <summary>The object that a field (or field/child) of the scene's one instance of a script refers to, or the
        /// component of that type on it (a button's label).</summary>
        private static object SameObject(Type type, Type source, string field)
        {
            string[] path = field.Split('/');
            object value = source.GetField(path[0]).GetValue(sceneShared[source]);
            if (path.Length > 1)
            {
                value = ((GameObject)value).transform.Find(path[1]).gameObject;
            }
            return value is GameObject && typeof(Component).IsAssignableFrom(type) ? ((GameObject)value).GetComponent(type) : value;
        }

        /// <summary>Puts a placeholder of a field that the scene lays out at its place, the i-th of a list i steps to the right.</summary>
        private static void Lay(object placeholder, string key, int i)
        {
            Vector3 at;
            if (placeholder is Object && currentScene != null && currentScene.Positions.TryGetValue(key, out at))
            {
                TransformOf((Object)placeholder).position = at + new Vector3(i, 0f, 0f);
            }
        }

        /// <summary>A blank stand-in for scene content; a field of a project script type shares the scene's one
        /// instance of that script, while each item of a list (distinct) is an object of its own.</summary>
        private static object MakePlaceholder(Type type, string name, GameObject owner, bool distinct = false)
        {
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Object))
            {
                return null;
            }
            if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            Component shared;
            if (!distinct && !IsEngineType(type) && sceneShared.TryGetValue(type, out shared) && !shared.destroyed)
            {
                return shared;
            }
            // Scene content hangs under the root object of its owner, so that hiding one panel does not hide
            // the panels it refers to; the content of a clone (a prefab's) stays inside the clone.
            Transform parent = owner.transform;
            while (!owner.cloned && parent.parent != null)
            {
                parent = parent.parent;
            }
            GameObject go = new GameObject(name, true);
            go.cloned = owner.cloned;
            go.transform.SetParent(parent, false);
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            return go.GetComponent(type);
        }

        internal static GameObject FindGameObject(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.activeInHierarchy && (go.name == name || PathOf(go).EndsWith("/" + name, StringComparison.Ordinal)))
                {
                    return go;
                }
            }
            // A name that matches no active object gives a new blank object of that name, made on
            // the spot, so callers get an object here where Unity's GameObject.Find returns null.
            return new GameObject(name, true);
        }

        // ---- what the host reads ----

        /// <summary>The live component of a type (the first one found), or null.</summary>
        public static T Find<T>() where T : Component
        {
            return (T)Find(typeof(T));
        }

        public static Component Find(Type type)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.destroyed && type.IsInstanceOfType(b))
                {
                    return b;
                }
            }
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public static string PathOf(GameObject go)
        {
            StringBuilder sb = new StringBuilder(go.name);
            for (Transform p = go.transform.parent; p != null; p = p.parent)
            {
                sb.Insert(0, p.name + "/");
            }
            return sb.ToString();
        }

        /// <summary>Each active object with its path; where several share a path, the second and later get "#2", "#3"...</summary>
        private static List<KeyValuePair<string, GameObject>> ActiveObjects()
        {
            List<KeyValuePair<string, GameObject>> found = new List<KeyValuePair<string, GameObject>>();
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                string path = PathOf(go);
                int n;
                seen[path] = n = seen.TryGetValue(path, out n) ? n + 1 : 1;
                found.Add(new KeyValuePair<string, GameObject>(n == 1 ? path : path + "#" + n, go));
            }
            return found;
        }

        /// <summary>The active object at a path as Show prints it, or null.</summary>
        public static GameObject FindPath(string path)
        {
            foreach (KeyValuePair<string, GameObject> pair in ActiveObjects())
            {
                if (pair.Key == path)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>Each active object with a text or the sprite of an enabled image or sprite renderer, as
        /// "path: text [sprite]"; with a word, only the lines that hold it.</summary>
        public static List<string> Show(string word)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, GameObject> pair in ActiveObjects())
            {
                string text = null;
                string sprite = null;
                foreach (Component c in pair.Value.components)
                {
                    UnityEngine.UI.Image image = c as UnityEngine.UI.Image;
                    SpriteRenderer spriteRenderer = c as SpriteRenderer;
                    if (c is UnityEngine.UI.Text && !string.IsNullOrEmpty(((UnityEngine.UI.Text)c).text))
                    {
                        text = ((UnityEngine.UI.Text)c).text;
                    }
                    else if (c is UnityEngine.UI.InputField && !string.IsNullOrEmpty(((UnityEngine.UI.InputField)c).text))
                    {
                        text = ((UnityEngine.UI.InputField)c).text;
                    }
                    else if (image != null && image.enabled && image.sprite != null)
                    {
                        sprite = "[" + image.sprite.name + "]";
                    }
                    else if (spriteRenderer != null && spriteRenderer.enabled && spriteRenderer.sprite != null)
                    {
                        sprite = "[" + spriteRenderer.sprite.name + "]";
                    }
                }
                if (sprite != null)
                {
                    text = text == null ? sprite : text + " " + sprite;
                }
                string line = pair.Key + ": " + text;
                if (string.IsNullOrEmpty(word) ? text != null : line.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }
    }
}
