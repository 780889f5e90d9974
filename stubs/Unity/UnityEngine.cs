// Stand-in for the Unity engine (UnityEngine): a plain engine with no renderer that lets the
// project's scripts run. It holds the members the scripts call, with the behaviour they rely on,
// and a frame step (Engine) that the player example and the tests drive in Unity's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.m_Destroyed;
            bool bIsNull = b is null || b.m_Destroyed;
            return aIsNull || bIsNull ? aIsNull == bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Compares references only, so a destroyed object's Equals(null) is false here.
            // Unity's Equals, like ==, treats a destroyed object as equal to null.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Carried out at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null))
                Engine.s_PendingDestroys.Add(obj);
        }

        /// <summary>
        /// Clones the original's GameObject hierarchy as a new scene root; for a component it
        /// returns the clone's matching component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var clones = new Dictionary<Object, Object>();
            GameObject clone = Engine.CloneHierarchy(source, clones);
            foreach (var pair in clones.Where(pair => pair.Key is MonoBehaviour).ToArray())
                Engine.CopySerializedFields((MonoBehaviour)pair.Key, (MonoBehaviour)pair.Value, clones);
            clone.name = source.name + "(Clone)";
            Engine.s_Roots.Add(clone.transform);
            clone.RefreshActivation();
            return (T)clones[original];
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        /// <summary>
        /// Engine components are copied whole.
        /// </summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting it sends neither OnEnable nor OnDisable, both of which Unity sends at once on a
        /// change. Here it only decides whether Engine.Step sends Start, Update and OnGUI.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;
        internal bool m_WasActive = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool isSceneRoot)
        {
            this.name = name;
            Attach(new RectTransform());
            if (isSceneRoot)
                Engine.s_Roots.Add(transform);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }

        public bool activeSelf { get { return m_ActiveSelf; } internal set { m_ActiveSelf = value; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            m_ActiveSelf = value;
            RefreshActivation();
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            if (m_WasActive && component is MonoBehaviour behaviour)
                behaviour.Activate();
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            m_Components.Add(component);
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Active objects only, this one first, as Unity's default.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            CollectActive(found);
            return found.ToArray();
        }

        private void CollectActive<T>(List<T> found)
        {
            if (!activeInHierarchy)
                return;
            found.AddRange(m_Components.OfType<T>());
            foreach (Transform child in transform.m_Children)
                child.gameObject.CollectActive(found);
        }

        /// <summary>
        /// Runs Awake, OnEnable and OnDisable for the behaviours of this object and its children
        /// whose active state in the hierarchy has changed.
        /// </summary>
        internal void RefreshActivation()
        {
            bool active = activeInHierarchy;
            if (active != m_WasActive)
            {
                m_WasActive = active;
                foreach (MonoBehaviour behaviour in m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (active)
                        behaviour.Activate();
                    else
                        behaviour.Deactivate();
                }
            }
            foreach (Transform child in transform.m_Children.ToArray())
                child.gameObject.RefreshActivation();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool m_Awoken;
        internal bool m_Started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// Calls a message method such as Awake or Update, found by name like Unity does. An
        /// exception is logged, as Unity's console would.
        /// </summary>
        internal void SendMessage(string methodName)
        {
            MethodInfo method;
            var key = (GetType(), methodName);
            if (!s_Messages.TryGetValue(key, out method))
            {
                method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                s_Messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal void Activate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                SendMessage("Awake");
            }
            if (enabled)
                SendMessage("OnEnable");
        }

        internal void Deactivate()
        {
            if (m_Awoken && enabled)
                SendMessage("OnDisable");
            StopAllCoroutines();
        }

        /// <summary>
        /// Runs the routine to its first yield at once.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            // The named method must take exactly one parameter, since it is always invoked with
            // value. Unity's string form also starts a method that has no parameters.
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)method.Invoke(this, new[] { value }), methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + name + " is inactive.");
                return null;
            }
            var coroutine = new Coroutine(this, routine, methodName);
            if (coroutine.MoveNext() && !coroutine.m_Stopped)
                Engine.s_Coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
                coroutine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in Engine.s_Coroutines.Where(c => c.m_Owner == this && c.m_MethodName == methodName).ToArray())
                coroutine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Engine.s_Coroutines.Where(c => c.m_Owner == this).ToArray())
                coroutine.Stop();
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly string m_MethodName;
        private readonly IEnumerator m_Routine;
        internal bool m_Stopped;
        private object m_Wait;
        private int m_YieldFrame;
        private float m_ResumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
        }

        /// <summary>
        /// null waits a frame, WaitForSeconds waits game time, a WWW waits until it is done.
        /// </summary>
        internal bool IsReady
        {
            get
            {
                if (m_Wait is WaitForSeconds)
                    return Time.time >= m_ResumeTime;
                if (m_Wait is WWW www)
                    return www.isDone;
                // Any other yielded value, including a Coroutine, waits just one frame. Unity
                // waits for a yielded Coroutine to finish.
                return Engine.frameCount > m_YieldFrame;
            }
        }

        internal bool MoveNext()
        {
            if (!m_Routine.MoveNext())
                return false;
            m_Wait = m_Routine.Current;
            m_YieldFrame = Engine.frameCount;
            if (m_Wait is WaitForSeconds wait)
                m_ResumeTime = Time.time + wait.m_Seconds;
            return true;
        }

        internal void Stop()
        {
            m_Stopped = true;
            Engine.s_Coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        /// <summary>
        /// A property, so that HOTween can tween it by name.
        /// </summary>
        public Vector3 localPosition { get; set; }

        /// <summary>
        /// Stored only: position ignores it, whereas Unity's world position scales a child's offset
        /// by its parents' scale.
        /// </summary>
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// The parent's position plus the local one; there is no rotation.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

        public int childCount { get { return m_Children.Count; } }

        private List<Transform> Siblings { get { return m_Parent == null ? Engine.s_Roots : m_Parent.m_Children; } }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>
        /// A direct child by name.
        /// </summary>
        public Transform FindChild(string childName)
        {
            // A path such as "Panel/Label" matches nothing here, unlike Unity's FindChild, which
            // follows a slash-separated path down the hierarchy.
            return m_Children.FirstOrDefault(child => child.name == childName);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Siblings.Remove(this);
            m_Parent = newParent;
            Siblings.Add(this);
            if (worldPositionStays)
                position = worldPosition;
            gameObject.RefreshActivation();
        }

        public void SetAsLastSibling()
        {
            Siblings.Remove(this);
            Siblings.Add(this);
        }

        public void Translate(Vector3 translation)
        {
            localPosition += translation;
        }
    }

    /// <summary>
    /// A rect centred on its position with sizeDelta's size: anchors count as a point.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta { get; set; }

        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 size2 = sizeDelta;
            size2[(int)axis] = size;
            sizeDelta = size2;
        }

        /// <summary>
        /// Sets no anchors, unlike Unity, which moves both anchors to the edge; the offset is
        /// measured from the parent's centre instead. For example, parent width 1080 with
        /// Edge.Left, inset 20 and size 200 gives x = -(540 - 20 - 100) = -420.
        /// </summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Left || edge == Edge.Right ? 0 : 1;
            SetSizeWithCurrentAnchors((Axis)axis, size);
            Vector2 parentSize = m_Parent is RectTransform parentRect ? parentRect.sizeDelta : new Vector2(Screen.width, Screen.height);
            float sign = edge == Edge.Left || edge == Edge.Bottom ? -1f : 1f;
            Vector3 local = localPosition;
            local[axis] = sign * (parentSize[axis] / 2f - inset - size / 2f);
            localPosition = local;
        }
    }

    /// <summary>
    /// The frame loop, in Unity's place: the player example and the tests call Step.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Transform> s_Roots = new List<Transform>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_PendingDestroys = new List<Object>();
        internal static int frameCount;

        public static Transform[] Roots { get { return s_Roots.ToArray(); } }

        /// <summary>
        /// Advances game time, runs pending Starts, Updates, coroutines and OnGUI, then the
        /// deferred destroys.
        /// </summary>
        public static void Step(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour[] behaviours = ActiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.m_Started))
            {
                behaviour.m_Started = true;
                behaviour.SendMessage("Start");
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours().Where(b => b.m_Started))
                behaviour.SendMessage("Update");
            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                if (coroutine.m_Stopped || !coroutine.IsReady)
                    continue;
                bool running;
                try
                {
                    running = coroutine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    running = false;
                }
                if (!running)
                    coroutine.Stop();
            }
            // OnGUI is sent once per frame, and FixedUpdate and LateUpdate are never sent. Unity
            // sends both and calls OnGUI for each GUI event, several times a frame.
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
                behaviour.SendMessage("OnGUI");
            ProcessDestroys();
        }

        /// <summary>
        /// Destroying every root unloads the scene.
        /// </summary>
        public static void UnloadScene()
        {
            foreach (Transform root in Roots)
                Object.Destroy(root.gameObject);
            ProcessDestroys();
        }

        private static MonoBehaviour[] ActiveBehaviours()
        {
            return Roots.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>()).Where(b => b.enabled).ToArray();
        }

        private static void ProcessDestroys()
        {
            while (s_PendingDestroys.Count > 0)
            {
                Object[] pending = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (Object obj in pending)
                    DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.m_Children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component component in gameObject.m_Components.Skip(1).ToArray())
                    DestroyNow(component);
                Transform transform = gameObject.transform;
                (transform.m_Parent == null ? s_Roots : transform.m_Parent.m_Children).Remove(transform);
                transform.m_Destroyed = true;
            }
            else if (obj is MonoBehaviour behaviour)
            {
                if (behaviour.gameObject.m_WasActive)
                    behaviour.Deactivate();
                if (behaviour.m_Awoken)
                    behaviour.SendMessage("OnDestroy");
            }
            if (obj is Component removed && !(obj is Transform))
                removed.gameObject.m_Components.Remove(removed);
            obj.m_Destroyed = true;
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> clones)
        {
            var clone = new GameObject(source.name, false);
            clone.activeSelf = source.activeSelf;
            clone.m_WasActive = false;
            clones[source] = clone;
            var sourceTransform = (RectTransform)source.transform;
            var cloneTransform = (RectTransform)clone.transform;
            cloneTransform.localPosition = sourceTransform.localPosition;
            cloneTransform.localScale = sourceTransform.localScale;
            cloneTransform.sizeDelta = sourceTransform.sizeDelta;
            clones[sourceTransform] = cloneTransform;
            foreach (Component component in source.m_Components.Skip(1))
            {
                Component copy = component is MonoBehaviour
                    ? (Component)Activator.CreateInstance(component.GetType(), true)
                    : component.CloneFor(clone);
                clone.Attach(copy);
                clones[component] = copy;
            }
            foreach (Transform child in sourceTransform.m_Children)
            {
                Transform childClone = CloneHierarchy(child.gameObject, clones).transform;
                childClone.m_Parent = cloneTransform;
                cloneTransform.m_Children.Add(childClone);
            }
            return clone;
        }

        /// <summary>
        /// Public and [SerializeField] fields are copied; references into the cloned hierarchy
        /// point at the clones.
        /// </summary>
        internal static void CopySerializedFields(MonoBehaviour source, MonoBehaviour clone, Dictionary<Object, Object> clones)
        {
            for (Type type = source.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    object value = field.GetValue(source);
                    Object cloned;
                    if (value is Object reference && clones.TryGetValue(reference, out cloned))
                        value = cloned;
                    field.SetValue(clone, value);
                }
            }
        }
    }

    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public float this[int index]
        {
            // Any index but 0 reads or writes y, and in Vector3 any index but 0 and 1 gives z.
            // Unity's indexers throw for an index out of range.
            get { return index == 0 ? x : y; }
            set { if (index == 0) x = value; else y = value; }
        }

        public static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public override string ToString()
        {
            // Numbers use default float formatting, such as (1, 2.5), where Unity's ToString
            // prints each with a fixed count of decimals.
            return "(" + x + ", " + y + ")";
        }
    }

    [Serializable]
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

        public float this[int index]
        {
            get { return index == 0 ? x : index == 1 ? y : z; }
            set { if (index == 0) x = value; else if (index == 1) y = value; else z = value; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return a * d;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0f, 0f, 0f); } }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public enum TextAnchor
    {
        MiddleLeft
    }

    public static class Mathf
    {
        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        internal Texture2D(string name)
        {
            this.name = name;
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Finds path.* under the Resources folder beside the binaries: text gives a TextAsset,
        /// an image a Texture2D.
        /// </summary>
        public static Object Load(string path)
        {
            // Each call reads from disk, and an image gives a Texture2D with a name but no pixels.
            // Unity loads the asset packed into the build, with its data.
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
                return null;
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (extension == ".png" || extension == ".jpg")
                return new Texture2D(Path.GetFileName(path));
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }

    public static class Application
    {
        /// <summary>
        /// Set by the host or a test.
        /// </summary>
        public static string persistentDataPath { get; set; }

        /// <summary>
        /// There is no browser: the URL is printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Opening URL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here so the host can choose the size. Unity's Screen.width and height are
        /// read-only and come from the display.
        /// </summary>
        public static int width { get; set; }
        public static int height { get; set; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        /// <summary>
        /// Set by the host for the frames a finger is down.
        /// </summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// Kept in a file under persistentDataPath, so they last across starts.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Each Get reads the whole file and each Set rewrites it at once. Unity keeps prefs in
        /// memory and writes them on PlayerPrefs.Save or when the application quits.
        /// </summary>
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        private static void Save(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            return Load().TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Save(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Save(key, value);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    /// <summary>
    /// Immediate-mode GUI as SwipeControls calls it; nothing is drawn.
    /// </summary>
    public static class GUI
    {
        public static Color color { get; set; }
        public static GUISkin skin { get; } = new GUISkin();
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            // Hands back value unchanged, so the slider never moves. Unity's returns the value the
            // user drags it to.
            return value;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }
    }

    /// <summary>
    /// http URLs through HttpClient (so HttpClient.DefaultProxy applies), file:// URLs from disk,
    /// on a background task.
    /// </summary>
    public sealed class WWW
    {
        private readonly string m_Url;
        private readonly Task<byte[]> m_Download;

        public WWW(string url)
        {
            m_Url = url;
            m_Download = Task.Run(() => Download(url));
        }

        private static async Task<byte[]> Download(string url)
        {
            if (url.StartsWith("file://", StringComparison.Ordinal))
                return File.ReadAllBytes(url.Substring("file://".Length));
            using (var client = new HttpClient())
            using (HttpResponseMessage response = await client.GetAsync(url))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        public bool isDone { get { return m_Download.IsCompleted; } }

        /// <summary>
        /// null on success, a message on failure or a non-success status.
        /// </summary>
        public string error { get { return m_Download.IsFaulted ? m_Download.Exception.GetBaseException().Message : null; } }

        public byte[] bytes { get { return m_Download.Result; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture { get { return new Texture2D(Path.GetFileNameWithoutExtension(m_Url)); } }

        /// <summary>
        /// Holds nothing native here; the download's task is left to the collector.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
