// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation, tags, layers, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true, dontDestroy, isPrefab;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            isPrefab = Engine.buildingPrefab;
            // Every object gets a RectTransform, while Unity gives a plain Transform to objects
            // that are not UI.
            Attach(new RectTransform());
            if (!isPrefab) Engine.objects.Add(this);
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelf_) return false;
                var p = transform.parent;
                return p == null ? !isPrefab : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            activeSelf_ = value;
            Engine.Refresh(this);
        }

        /// <summary>
        /// Plain string comparison; Unity logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = Object.NewComponent(type);
            Attach(c);
            if (c is MonoBehaviour mb) Engine.Register(mb);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (var r in Engine.objects.ToArray())
                    if (r.transform.parent == null && r.name == parts[0] && r.activeInHierarchy)
                    {
                        var t = r.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy); }
    }
}
