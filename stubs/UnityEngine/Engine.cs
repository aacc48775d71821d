// Stand-in for the Unity player loop: scenes, frames, messages, coroutines, Destroy and Instantiate, driven by a host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static GameObject mouseTarget;
        internal static int pendingScene = -1;
        internal static int activeScene;
        internal static int frame;
        internal static TextWriter output = Console.Out;
        internal static TextReader input = Console.In;
        internal static bool quit;

        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public float wakeAt;
            public int startFrame;
        }

        internal static void AddScene(int index, Action build)
        {
            scenes[index] = build;
        }

        // the old scene's objects go, the builder makes the new ones, then Awake runs on all of them
        internal static void LoadScene(int index)
        {
            foreach (GameObject root in roots.ToList())
            {
                Kill(root);
            }
            roots.Clear();
            routines.Clear();
            Physics2D.Reset();
            activeScene = index;
            scenes[index]();
            foreach (GameObject root in roots.ToList())
            {
                Awake(root);
            }
        }

        // out of the scene: never updated, found or destroyed by a scene change
        internal static GameObject MakePrefab(GameObject root)
        {
            roots.Remove(root);
            return root;
        }

        internal static IEnumerable<GameObject> Objects(bool activeOnly)
        {
            return roots.ToList().SelectMany(r => Walk(r, activeOnly));
        }

        static IEnumerable<GameObject> Walk(GameObject g, bool activeOnly)
        {
            if (activeOnly && !g.activeSelf)
            {
                yield break;
            }
            yield return g;
            foreach (Transform child in g.transform.children.ToList())
            {
                foreach (GameObject below in Walk(child.gameObject, activeOnly))
                {
                    yield return below;
                }
            }
        }

        internal static string Path(GameObject g)
        {
            Transform parent = g.transform.parent;
            return parent == null ? g.name : Path(parent.gameObject) + "/" + g.name;
        }

        static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects)
        {
            return objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Live(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        // one frame: Start, FixedUpdate, physics, mouse messages, Update, coroutines, end of frame
        internal static void Frame()
        {
            // Exactly one FixedUpdate runs per frame and LateUpdate is never sent. In Unity,
            // FixedUpdate may run zero or several times a frame and LateUpdate follows Update.
            frame++;
            Time.time = frame * Time.fixedDeltaTime;
            foreach (MonoBehaviour b in Behaviours(Objects(true)).Where(b => !b.started))
            {
                if (Live(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Each("FixedUpdate");
            Physics2D.Step();
            Mouse();
            Each("Update");
            foreach (Routine r in routines.ToList())
            {
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                }
                else if (r.startFrame != frame && Time.time + 1e-4f >= r.wakeAt && Step(r))
                {
                    routines.Remove(r);
                }
            }
            EndFrame();
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Behaviours(Objects(true)))
            {
                if (b.started && Live(b))
                {
                    Send(b, message);
                }
            }
        }

        static void EndFrame()
        {
            DestroyQueued();
            Input.EndFrame();
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                pendingScene = -1;
                LoadScene(scene);
            }
        }

        internal static void DestroyQueued()
        {
            foreach (Object o in destroyQueue.ToList())
            {
                if (o is GameObject g)
                {
                    if (g.transform.parent == null) roots.Remove(g); else g.transform.parent.children.Remove(g.transform);
                    Kill(g);
                }
                else if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
            destroyQueue.Clear();
        }

        /// <summary>
        /// The behaviours killed here get no OnDisable or OnDestroy, unlike Unity, which sends them
        /// to scripts that had been active.
        /// </summary>
        static void Kill(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in g.transform.children)
            {
                Kill(child.gameObject);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null)
            {
                destroyQueue.Add(obj);
            }
        }

        // the pointer's collider nearest the camera gets OnMouseOver; OnMouseDown, OnMouseDrag, OnMouseUp follow button 0
        static void Mouse()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
            Collider2D over = null;
            foreach (Collider2D c in Physics2D.Colliders(-1, false))
            {
                if (Physics2D.Contains(c.bounds, point) && (over == null || c.transform.position.z < over.transform.position.z))
                {
                    over = c;
                }
            }
            if (over != null)
            {
                SendAll(over.gameObject, "OnMouseOver");
            }
            if (Input.GetMouseButtonDown(0))
            {
                mouseTarget = over != null ? over.gameObject : null;
                if (mouseTarget != null)
                {
                    SendAll(mouseTarget, "OnMouseDown");
                }
            }
            else if (Input.GetMouseButton(0) && mouseTarget != null)
            {
                SendAll(mouseTarget, "OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0) && mouseTarget != null)
            {
                SendAll(mouseTarget, "OnMouseUp");
                mouseTarget = null;
            }
        }

        internal static void SendAll(GameObject g, string message, object argument = null)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (Live(b))
                {
                    Send(b, message, argument);
                }
            }
        }

        // calls a message by name, private or public; an exception is logged, as Unity does
        static void Send(MonoBehaviour b, string message, object argument = null)
        {
            if (!methods.TryGetValue((b.GetType(), message), out MethodInfo method))
            {
                method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(b.GetType(), message)] = method;
            }
            if (method != null)
            {
                Call(() => method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { argument }), b.GetType().Name + "." + message);
            }
        }

        internal static void Call(Action action, string where)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException ? e.InnerException : e;
                Debug.Log(inner.GetType().Name + ": " + inner.Message + " (" + where + ")");
            }
        }

        static void Awake(GameObject root)
        {
            // Awake reaches behaviours on inactive objects too, so a menu built inactive is awoken
            // at load or clone, unlike Unity, which waits until the object first becomes active.
            foreach (MonoBehaviour b in Behaviours(Walk(root, false)))
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner, startFrame = frame };
            r.stack.Push(routine);
            if (!Step(r))
            {
                routines.Add(r);
            }
        }

        // runs a coroutine to its next wait; true when it has ended
        static bool Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more = false;
                Call(() => more = top.MoveNext(), r.owner.GetType().Name + " coroutine");
                if (!more)
                {
                    r.stack.Pop();
                }
                else if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                }
                else
                {
                    r.wakeAt = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                    return false;
                }
            }
            return true;
        }

        // clones the whole hierarchy; references inside it point into the clone, lists and arrays are copied anew
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every field without NonSerialized is copied, private ones included,
                        // unlike Unity's Instantiate, which copies only public fields and those
                        // marked SerializeField.
                        if (!f.IsDefined(typeof(NonSerializedAttribute)))
                        {
                            f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Awake(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject c = new GameObject(g.name) { tag = g.tag, layer = g.layer, activeSelf = g.activeSelf };
            map[g] = c;
            map[g.transform] = c.transform;
            if (parent != null)
            {
                c.transform.parent = parent;
            }
            c.transform.localPosition = g.transform.localPosition;
            c.transform.localAngle = g.transform.localAngle;
            c.transform.localScale = g.transform.localScale;
            foreach (Component k in g.components.Where(k => !(k is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(k.GetType());
                n.gameObject = c;
                c.components.Add(n);
                map[k] = n;
            }
            foreach (Transform child in g.transform.children)
            {
                CopyTree(child.gameObject, c.transform, map);
            }
            return c;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            // Anything else, such as a dictionary or an instance of a plain serializable class, is
            // passed over as the same reference, where Unity would give the clone a value of its
            // own.
            return value;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Always 0.02 here, the same as fixedDeltaTime, while Unity's deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum KeyCode
    {
        Escape
    }

    // keys, buttons and mouse buttons by name (Escape, Jump, Mouse0, Mouse1); down and up last one frame
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        internal static void Press(string name)
        {
            held.Add(name);
            down.Add(name);
        }

        internal static void Release(string name)
        {
            held.Remove(name);
            up.Add(name);
        }

        internal static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            axes.Clear();
            EndFrame();
            mousePosition = new Vector3(0, 0, 0);
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
        public static bool GetButtonDown(string name) { return down.Contains(name); }
        public static bool GetButtonUp(string name) { return up.Contains(name); }
        public static bool GetMouseButton(int button) { return held.Contains("Mouse" + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains("Mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains("Mouse" + button); }
        /// <summary>
        /// The set value is returned at once, unlike Unity's GetAxis, which eases keyboard axes
        /// toward it over several frames.
        /// </summary>
        public static float GetAxis(string name) { return GetAxisRaw(name); }
        public static float GetAxisRaw(string name) { return axes.TryGetValue(name, out float value) ? value : 0; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.output.WriteLine(message);
        }
    }

    public static class Application
    {
        public static string dataPath { get; internal set; }

        // asks the host to end
        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    // JSON through Newtonsoft.Json: public fields only, as Unity does
    public static class JsonUtility
    {
        class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                // Only public fields are read and written, so private fields marked SerializeField
                // are left out, though Unity's JsonUtility includes them.
                return type.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
            }
        }

        static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj, bool prettyPrint)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        // acts at the end of the frame
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.pendingScene = sceneBuildIndex;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Engine.activeScene };
        }
    }
}
