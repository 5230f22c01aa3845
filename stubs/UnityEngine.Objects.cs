// Stand-in for the game engine's object model: objects, components, transforms, scripts and the
// frame loop that sends them their messages. Written from the scripts' calls; the host (example/)
// registers the scene builder and steps the frames through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>A destroyed object tests false, as the scripts' null checks expect.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = !a, bGone = !b;
            if (aGone || bGone) return aGone && bGone;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        internal Object MemberwiseCopy() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original) => Instantiate(original, null);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate(original, null);

        /// <summary>
        /// The rotation is ignored here, unlike Unity, which gives the copy that rotation; only the
        /// position shift is applied.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, (Vector3?)position);

        static Object Instantiate(Object original, Vector3? position)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unity can clone any Object, such as a material or an asset; here only a scene object
            // or one of its components can be copied, and anything else throws.
            if (source == null) throw new ArgumentException("Only objects of a scene can be copied.");
            Vector3 shift = position.HasValue ? position.Value - source.transform.position : Vector3.zero;
            GameObject copy = Engine.Copy(source, null, shift);
            copy.name = source.name + "(Clone)";
            Engine.WakeUp(copy);
            return original is Component c ? copy.GetComponent(c.GetType()) : copy;
        }

        public static void Destroy(Object o) { Engine.destroyQueue.Add(o); }
        public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go) go.transform.Root().gameObject.keptOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type t in componentTypes.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(t);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            this.transform = transform;
            Attach(transform);
            Engine.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.WakeUp(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            if (!Engine.building && activeInHierarchy) Engine.Awake(c);
            return c;
        }

        /// <summary>
        /// Only the object's own name is matched, so a path with slashes finds nothing, unlike
        /// Unity's Find, which accepts a hierarchy path.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it sends no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        Vector3 angles;
        Vector3 place;

        public Transform parent { get; internal set; }

        /// <summary>Kept in world space; moving an object moves its children with it.</summary>
        public Vector3 position
        {
            get => place;
            set
            {
                foreach (Transform child in children) child.position += value - place;
                place = value;
            }
        }
        public Vector3 localScale { get; set; } = Vector3.one;
        public int childCount => children.Count;

        public Vector3 eulerAngles
        {
            get => angles;
            // Only z is wrapped into 0 to 360 and x and y are kept as given, unlike Unity, which
            // derives all three from the rotation; children do not turn with their parent either.
            set => angles = new Vector3(value.x, value.y, ((value.z % 360f) + 360f) % 360f);
        }

        /// <summary>The local up direction, turned by the angle about the Z axis.</summary>
        public Vector3 up
        {
            get
            {
                double a = angles.z * Math.PI / 180;
                return new Vector3((float)-Math.Sin(a), (float)Math.Cos(a), 0);
            }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds: " + name + " has no child " + index);
            return children[index];
        }

        public Transform FindChild(string n) => children.FirstOrDefault(c => c.name == n);

        /// <summary>Positions are kept in world space, so worldPositionStays holds either way.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public void Rotate(Vector3 axis, float angle) { eulerAngles = angles + axis * angle; }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal Transform Root() => parent == null ? this : parent.Root();
    }

    public class RectTransform : Transform
    {
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int nextFrame;
        internal float resumeTime;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName, object value) =>
            StartCoroutine((IEnumerator)Engine.Send(this, methodName, value));

        public void StopAllCoroutines() { Engine.routines.RemoveAll(c => c.owner == this); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    /// <summary>
    /// The host's side of the engine: it registers the scene builder, loads scenes and steps frames,
    /// moves the pointer and presses keys between frames. Messages go to scripts by name, whether
    /// public or private, declared in the class or a base class, as the engine does.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due, float rate)> invokes = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        internal static bool building;
        internal static int? pendingLevel;

        public static float frameStep = 0.02f;
        public static int frameCount;
        /// <summary>Builds scene n and returns its name; set by the host.</summary>
        public static Func<int, string> sceneBuilder;
        public static bool quitRequested;

        /// <summary>Runs one frame: Start for new scripts, FixedUpdate, Update, invokes, coroutines,
        /// then the destroys and the scene load asked for during the frame.</summary>
        public static void Step()
        {
            frameCount++;
            foreach (MonoBehaviour m in Live())
                if (!m.started) { m.started = true; Send(m, "Start"); }
            // FixedUpdate runs exactly once per frame, before Update, unlike Unity, where it runs
            // on its own fixed clock zero or more times a frame; LateUpdate is never sent.
            foreach (MonoBehaviour m in Live()) Send(m, "FixedUpdate");
            foreach (MonoBehaviour m in Live()) Send(m, "Update");

            for (int i = 0; i < invokes.Count; i++)
            {
                var (owner, method, due, rate) = invokes[i];
                if (!owner) { invokes.RemoveAt(i--); continue; }
                if (due > Time.time + 1e-4f) continue;
                if (rate < 0) invokes.RemoveAt(i--);
                else invokes[i] = (owner, method, due + rate, rate);
                Send(owner, method);
            }
            foreach (Coroutine c in routines.ToList())
                if (routines.Contains(c) && frameCount >= c.nextFrame && Time.time + 1e-4f >= c.resumeTime) Advance(c);

            Input.EndFrame();
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            if (pendingLevel.HasValue) LoadNow();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / frameStep);
            for (int i = 0; i < frames && !quitRequested; i++) Step();
        }

        /// <summary>Sends a message, such as OnApplicationPause, to every script in the scene.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour m in objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
                Send(m, message, args);
        }

        /// <summary>Unloads the scene as a scene load does (what DontDestroyOnLoad keeps stays) and
        /// clears the pending work, the input and the saved preferences, for a fresh run.</summary>
        public static void Reset()
        {
            UnloadScene();
            destroyQueue.Clear();
            pendingLevel = null;
            quitRequested = false;
            Input.Reset();
            PlayerPrefs.DeleteAll();
        }

        /// <summary>Destroys every object that DontDestroyOnLoad did not keep.</summary>
        static void UnloadScene()
        {
            foreach (GameObject go in objects.Where(o => !o.transform.Root().gameObject.keptOnLoad).ToList()) DestroyNow(go);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(m => m.enabled && m.awoken && !m.destroyed).ToList();

        internal static object Send(MonoBehaviour target, string name, params object[] args)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            if (method == null || target.destroyed) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception in " + target.GetType().Name + "." + name + ": " + e.InnerException);
                return null;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            invokes.Add((owner, method, Time.time + delay, rate));

        internal static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.owner && c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
                more = false;
            }
            if (!more) { routines.Remove(c); return; }
            c.nextFrame = frameCount + 1;
            // Any yielded value other than WaitForSeconds, including another coroutine, waits a
            // single frame, unlike Unity, which waits for a yielded coroutine to finish.
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour m && !m.awoken && !m.destroyed)
            {
                m.awoken = true;
                Send(m, "Awake");
            }
        }

        /// <summary>Awake for every script of the object and its children that is active and has
        /// not had it yet.</summary>
        internal static void WakeUp(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) Awake(c);
            foreach (Transform child in go.transform.children.ToList()) WakeUp(child.gameObject);
        }

        /// <summary>
        /// Destroying sends no OnDisable or OnDestroy to the scripts, unlike Unity.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Component c && !(o is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = o as GameObject ?? (o as Transform)?.gameObject;
            if (go == null) { o.destroyed = true; return; }
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            go.transform.SetParent(null);
            go.destroyed = true;
            foreach (Component part in go.components) part.destroyed = true;
            objects.Remove(go);
        }

        internal static GameObject Copy(GameObject source, Transform parent, Vector3 shift)
        {
            var t = (Transform)source.transform.MemberwiseCopy();
            t.children = new List<Transform>();
            t.parent = null;
            var copy = new GameObject(source.name, t) { tag = source.tag };
            t.position = source.transform.position + shift;
            t.SetParent(parent);
            if (!source.activeSelf) copy.SetActive(false);
            foreach (Component c in source.components.Where(c => c != source.transform))
            {
                // This is a shallow copy: fields that refer to the source's children or components
                // still point at the originals, and lists or dictionaries stay shared, unlike
                // Unity, which remaps references inside the copied hierarchy.
                var part = (Component)c.MemberwiseCopy();
                if (part is MonoBehaviour m) { m.awoken = false; m.started = false; }
                copy.Attach(part);
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, t, shift);
            return copy;
        }

        static void LoadNow()
        {
            int level = pendingLevel.Value;
            pendingLevel = null;
            UnloadScene();
            Application.loadedLevel = level;
            building = true;
            try
            {
                Application.loadedLevelName = sceneBuilder(level);
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent == null) WakeUp(go);
        }
    }
}
