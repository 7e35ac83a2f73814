// A stand-in for the Unity engine: objects, game objects, components and behaviours, with their
// life cycle (Awake, OnEnable, OnDisable and OnDestroy) run at once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        internal bool m_Destroyed;

        public string name { get; set; }

        public static void Destroy(Object obj)
        {
            if (obj != null)
                obj.Kill();
        }

        internal virtual void Kill()
        {
            m_Destroyed = true;
        }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_Destroyed;
            bool bNull = (object)b == null || b.m_Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object obj) { return obj != null; }
    }
#pragma warning restore 660, 661

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public sealed class GameObject : Object
    {
        // Every live object, in the order of creation; the frame walks it.
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        readonly Transform m_Transform;
        bool m_ActiveSelf = true;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform { gameObject = this };
            m_Components.Add(m_Transform);
            s_All.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && !m_Destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            // The behaviours whose object turns off are those active before; those that turn on
            // are those active after.
            List<Behaviour> changed = ActiveBehaviours();
            m_ActiveSelf = value;
            if (value)
                changed = ActiveBehaviours();
            foreach (Behaviour b in changed)
            {
                if (value)
                    b.Wake();
                else if (b.enabled)
                    PlayerLoop.Send(b, "OnDisable");
            }
        }

        List<Behaviour> ActiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (Behaviour b in GetComponentsInChildren<Behaviour>(true))
                if (b.gameObject.activeInHierarchy)
                    list.Add(b);
            return list;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null)
                    AddComponent(r.m_Type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            m_Components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy)
                b.Wake();
            return c;
        }

        Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in m_Components)
                if (c is T t)
                    list.Add(t);
            foreach (Transform child in m_Transform.m_Children)
                child.gameObject.Collect(list, includeInactive);
        }

        // Takes its children and components with it.
        internal override void Kill()
        {
            while (m_Transform.m_Children.Count > 0)
                m_Transform.m_Children[0].gameObject.Kill();
            foreach (Component c in m_Components.ToArray())
                c.Kill();
            if (m_Transform.parent != null)
                m_Transform.parent.m_Children.Remove(m_Transform);
            s_All.Remove(this);
            base.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        internal override void Kill()
        {
            gameObject.m_Components.Remove(this);
            base.Kill();
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        internal bool m_Awake;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (m_Awake && gameObject.activeInHierarchy)
                    PlayerLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }

        // The object has become active: Awake the first time, then OnEnable when enabled.
        internal void Wake()
        {
            if (!m_Awake)
            {
                m_Awake = true;
                PlayerLoop.Send(this, "Awake");
            }
            if (m_Enabled)
                PlayerLoop.Send(this, "OnEnable");
        }

        internal override void Kill()
        {
            if (m_Awake && isActiveAndEnabled)
                PlayerLoop.Send(this, "OnDisable");
            if (m_Awake)
                PlayerLoop.Send(this, "OnDestroy");
            base.Kill();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
    }
}
