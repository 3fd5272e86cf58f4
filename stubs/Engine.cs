// Stand-in of the game engine, not the engine: the objects, the loaded scene and the frame loop
// that the game's scripts and the start call, written from those callers. No rendering, no
// collisions, no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool m_Destroyed;

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object _A, Object _B)
        {
            bool aNull = (object)_A == null || _A.m_Destroyed;
            bool bNull = (object)_B == null || _B.m_Destroyed;
            if(aNull || bNull) return aNull && bNull;
            return ReferenceEquals(_A, _B);
        }

        public static bool operator !=(Object _A, Object _B) { return !(_A == _B); }
        public static implicit operator bool(Object _Object) { return _Object != null; }
        public override bool Equals(object _Other) { return ReferenceEquals(this, _Other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object _Object)
        {
            // Only GameObjects are queued; destroying a component or any other object does nothing
            // in this stub, unlike Unity, which removes the component.
            if(_Object is GameObject go) Host.s_ToDestroy.Add(go);
        }

        public static T Instantiate<T>(T _Original, Vector3 _Position, Quaternion _Rotation) where T : Object
        {
            GameObject clone = Host.Clone((GameObject)(Object)_Original, null);
            clone.transform.position = _Position;
            clone.transform.rotation = _Rotation;
            Host.Wake(clone);
            return (T)(Object)clone;
        }

        public static T Instantiate<T>(T _Original, Transform _Parent) where T : Object
        {
            GameObject clone = Host.Clone((GameObject)(Object)_Original, _Parent);
            Host.Wake(clone);
            return (T)(Object)clone;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Components of the loaded scene's active objects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach(GameObject go in Host.s_Objects)
                if(go.activeInHierarchy)
                    foreach(Component c in go.m_Components)
                        if(c is T t) found.Add(t);
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        internal bool m_InScene = true;
        Transform m_Transform;

        public GameObject(string _Name)
        {
            name = _Name;
            // Every object gets a RectTransform as its transform here, unlike Unity, where a plain
            // GameObject has a Transform.
            m_Transform = AddComponent<RectTransform>();
            Host.s_Objects.Add(this);
        }

        /// <summary>The first active object of the loaded scene with that name.</summary>
        public static GameObject Find(string _Name)
        {
            return Host.s_Objects.Find(go => go.name == _Name && go.activeInHierarchy);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy { get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            m_Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach(Component c in m_Components)
                if(c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for(int i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }

        /// <summary>Activation wakes what was never woken and enables the rest; deactivation stops coroutines.</summary>
        public void SetActive(bool _Active)
        {
            bool wasActive = activeInHierarchy;
            // Deactivating sends no OnDisable in this stub, unlike Unity.
            m_Active = _Active;
            if(!wasActive && activeInHierarchy) Host.Wake(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        internal virtual Component Clone() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        /// <summary>Runs the routine at once up to its first yield, then from the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator _Routine)
        {
            Coroutine coroutine = new Coroutine { m_Owner = this, m_Routine = _Routine };
            Host.s_Coroutines.Add(coroutine);
            Host.Step(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine _Coroutine) { _Coroutine.m_Done = true; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent here, unlike Unity, which calls them on a new
        /// ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class Transform : Component
    {
        Transform m_Parent;
        List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;

        public Quaternion rotation;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return m_Parent; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int _Index) { return m_Children[_Index]; }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Vector3 position
        {
            // Parent rotation and scale are ignored; world position is just the parents' positions
            // added up, unlike Unity.
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        /// <summary>Keeps the world position, as the engine's default does.</summary>
        public void SetParent(Transform _Parent)
        {
            Vector3 world = position;
            if(m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = _Parent;
            if(_Parent != null) _Parent.m_Children.Add(this);
            position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMax;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    public class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal float m_WaitUntil;
        internal int m_Frame;
        internal bool m_Done;
    }

    public class WaitForSeconds
    {
        internal float m_Seconds;
        public WaitForSeconds(float _Seconds) { m_Seconds = _Seconds; }
    }

    /// <summary>
    /// The host's side of the engine: loads a scene with the builder registered under its name, and
    /// runs frames of a fixed step: Start, FixedUpdate, the physics step, Update, the coroutines, then
    /// the destroys and a pending scene load.
    /// </summary>
    public static class Host
    {
        public const float c_Step = 1f / 60f;
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int frameCount;

        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<GameObject> s_ToDestroy = new List<GameObject>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static string s_PendingScene;
        static Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Destroys the loaded scene's objects, builds the named scene and wakes it.</summary>
        public static void LoadScene(string _Name)
        {
            foreach(GameObject go in s_Objects.ToArray()) MarkDestroyed(go);
            s_Coroutines.Clear();
            s_PendingScene = null;
            scenes[_Name]();
            foreach(GameObject go in s_Objects.ToArray())
                if(!go.m_Destroyed && go.activeInHierarchy) WakeObject(go, false);
        }

        public static void Frame()
        {
            frameCount++;
            // Time moves a fixed 1/60 s per frame whatever the real time, and each frame runs
            // exactly one FixedUpdate and physics step, unlike Unity, where their count follows
            // real time.
            Time.time = frameCount * c_Step;
            ForEachBehaviour("Start");
            ForEachBehaviour("FixedUpdate");
            foreach(Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(c_Step);
            ForEachBehaviour("Update");
            foreach(Coroutine coroutine in s_Coroutines.ToArray())
                if(!coroutine.m_Done && coroutine.m_Frame < frameCount && Time.time >= coroutine.m_WaitUntil) Step(coroutine);
            s_Coroutines.RemoveAll(c => c.m_Done);
            Input.s_Tap = false;
            foreach(GameObject go in s_ToDestroy.ToArray())
            {
                if(go.transform.parent != null) go.transform.SetParent(null);
                MarkDestroyed(go);
            }
            s_ToDestroy.Clear();
            if(s_PendingScene != null) LoadScene(s_PendingScene);
        }

        /// <summary>A one-frame touch on the screen.</summary>
        public static void Tap()
        {
            Input.s_Tap = true;
            Frame();
        }

        static void ForEachBehaviour(string _Message)
        {
            foreach(MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if(b.m_Destroyed || !b.m_Awoken || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                if(!b.m_Started)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
                if(_Message != "Start") Send(b, _Message);
            }
        }

        internal static void Step(Coroutine _Coroutine)
        {
            MonoBehaviour owner = _Coroutine.m_Owner;
            if(owner.m_Destroyed || !owner.gameObject.activeInHierarchy || !_Coroutine.m_Routine.MoveNext())
            {
                _Coroutine.m_Done = true;
                return;
            }
            WaitForSeconds wait = _Coroutine.m_Routine.Current as WaitForSeconds;
            _Coroutine.m_WaitUntil = wait == null ? 0 : Time.time + wait.m_Seconds;
            _Coroutine.m_Frame = frameCount;
        }

        /// <summary>Awake (once) then OnEnable on each component of an object and its active children.</summary>
        internal static void Wake(GameObject _Object)
        {
            if(_Object.m_InScene && _Object.activeInHierarchy) WakeObject(_Object, true);
        }

        /// <summary>A scene load wakes each object on its own; an activation takes the children too
        /// and enables again what was already woken.</summary>
        static void WakeObject(GameObject _Object, bool _Activation)
        {
            List<GameObject> children = new List<GameObject>();
            for(int i = 0; i < _Object.transform.childCount; i++) children.Add(_Object.transform.GetChild(i).gameObject);
            foreach(Component c in _Object.m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if(b == null || (b.m_Awoken && !_Activation)) continue;
                if(!b.m_Awoken)
                {
                    b.m_Awoken = true;
                    Send(b, "Awake");
                }
                if(b.enabled) Send(b, "OnEnable");
            }
            if(_Activation)
                foreach(GameObject child in children)
                    if(child.m_Active) WakeObject(child, true);
        }

        /// <summary>Calls a message method declared on the class or its bases, private ones included.</summary>
        static void Send(MonoBehaviour _Behaviour, string _Message)
        {
            Type type = _Behaviour.GetType();
            if(!s_Messages.TryGetValue((type, _Message), out MethodInfo method))
            {
                for(Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(_Message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[(type, _Message)] = method;
            }
            if(method != null) ((Action)Delegate.CreateDelegate(typeof(Action), _Behaviour, method))();
        }

        /// <summary>Copies an object with its children and components; a clone joins the scene.</summary>
        internal static GameObject Clone(GameObject _Original, Transform _Parent)
        {
            // The clone keeps the original's name, unlike Unity, which appends "(Clone)".
            GameObject clone = new GameObject(_Original.name);
            clone.m_Active = _Original.m_Active;
            clone.transform.SetParent(_Parent);
            clone.transform.localPosition = _Original.transform.localPosition;
            clone.transform.rotation = _Original.transform.rotation;
            clone.transform.localScale = _Original.transform.localScale;
            for(int i = 1; i < _Original.m_Components.Count; i++)
            {
                // Components are copied field by field, so references to objects inside the
                // original still point at the original's objects, unlike Unity, which remaps them
                // to the clone's copies.
                Component component = _Original.m_Components[i].Clone();
                component.gameObject = clone;
                clone.m_Components.Add(component);
            }
            for(int i = 0; i < _Original.transform.childCount; i++)
                Clone(_Original.transform.GetChild(i).gameObject, clone.transform);
            return clone;
        }

        /// <summary>Takes an object and its children out of the scene: it becomes an asset.</summary>
        internal static void RemoveFromScene(GameObject _Object)
        {
            _Object.m_InScene = false;
            s_Objects.Remove(_Object);
            for(int i = 0; i < _Object.transform.childCount; i++) RemoveFromScene(_Object.transform.GetChild(i).gameObject);
        }

        static void MarkDestroyed(GameObject _Object)
        {
            s_Objects.Remove(_Object);
            // No OnDisable or OnDestroy is sent to destroyed scripts in this stub, unlike Unity.
            _Object.m_Destroyed = true;
            foreach(Component c in _Object.m_Components) c.m_Destroyed = true;
            for(int i = 0; i < _Object.transform.childCount; i++) MarkDestroyed(_Object.transform.GetChild(i).gameObject);
        }
    }
}
