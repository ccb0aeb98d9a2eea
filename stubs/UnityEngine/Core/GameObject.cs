// Stand-in for the engine's UnityEngine.GameObject: a named object in the scene hierarchy holding components.
// Adding a component to an active object runs its Awake and OnEnable at once; SetActive runs OnEnable/OnDisable
// down the hierarchy (and Awake on first activation) and stops the coroutines of objects that become inactive.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal int m_Scene;
        internal bool m_IsPrefab;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = SceneManagement.SceneManager.ActiveHandle;
            bool rect = false;
            if (components != null)
                foreach (Type t in components) rect |= NeedsRectTransform(t);
            Transform tr = rect ? new RectTransform() : new Transform();
            tr.m_GameObject = this;
            m_Components.Add(tr);
            EngineHost.s_Objects.Add(this);
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return (Transform)m_Components[0]; } }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here, unlike Unity, which throws for a tag that is not
            // defined in the project's tag list.
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag)
        {
            // This stub only compares the strings, so a tag that is not defined just gives false;
            // Unity also logs an error for it.
            return m_Tag == tag;
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        /// <summary>False below an inactive object, and in a prefab (an asset, not in the scene).</summary>
        public bool activeInHierarchy
        {
            get { return ActiveInTree && !transform.root.m_GameObject.m_IsPrefab; }
        }

        /// <summary>This object and all above it are active (component searches use this, prefabs included).</summary>
        internal bool ActiveInTree
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        [Obsolete("Use activeSelf, activeInHierarchy or SetActive.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) EngineHost.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// This stub does not read [RequireComponent] attributes, unlike Unity, which first adds
        /// every component a type requires. Here only UI and Canvas types get something extra: a
        /// RectTransform.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(RectTransform).IsAssignableFrom(componentType) || NeedsRectTransform(componentType))
            {
                RectTransform rt = EnsureRectTransform();
                if (componentType == typeof(RectTransform)) return rt;
            }
            if (componentType == typeof(Transform)) return transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            if (c is MonoBehaviour) ObjectCloner.FillSerializedDefaults(c, 0);
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !ObjectCloner.Building) mb.RefreshState();
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) EngineHost.s_Behaviours.Add(mb);
        }

        /// <summary>UI components live on a RectTransform, as the engine's UI classes require one.</summary>
        static bool NeedsRectTransform(Type t)
        {
            return typeof(UIBehaviour).IsAssignableFrom(t) || typeof(Canvas).IsAssignableFrom(t)
                || typeof(RectTransform).IsAssignableFrom(t);
        }

        /// <summary>Replaces a plain Transform by a RectTransform in the same place of the hierarchy.</summary>
        internal RectTransform EnsureRectTransform()
        {
            Transform old = transform;
            RectTransform rt = old as RectTransform;
            if (rt != null) return rt;
            rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform child in old.m_Children) { child.m_Parent = rt; rt.m_Children.Add(child); }
            m_Components[0] = rt;
            rt.localPosition = old.localPosition;
            old.m_Children.Clear();
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T && !c.m_Destroyed) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !ActiveInTree) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.m_Children.ToArray())
            {
                GameObject go = child.m_GameObject;
                if (!includeInactive && !go.m_ActiveSelf) continue;
                T found = go.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || ActiveInTree) CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform.m_Children.ToArray())
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                    child.m_GameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.ActiveInTree) continue;
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>The first object active in the hierarchy with this name.</summary>
        public static GameObject Find(string name)
        {
            // Names are compared whole, so a path such as "Parent/Child" matches nothing here.
            // Unity instead follows a name that contains '/' as a path down the hierarchy.
            foreach (GameObject go in EngineHost.AllObjects())
                if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
