// Stand-in for the Unity engine (UnityEngine.Object): names, destroyed-is-null, Instantiate with reference remapping, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }

        // Unity creates components without a constructor that takes arguments: then only the engine bases' constructors run
        internal static Component NewComponent(Type type)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (type.GetConstructor(all, null, Type.EmptyTypes, null) != null) return (Component)Activator.CreateInstance(type, true);
            var o = RuntimeHelpers.GetUninitializedObject(type);
            var t = type.BaseType;
            while (t.GetConstructor(all, null, Type.EmptyTypes, null) == null) t = t.BaseType;
            t.GetConstructor(all, null, Type.EmptyTypes, null).Invoke(o, null);
            return (Component)o;
        }

        internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { if ((object)obj != null && !Engine.destroyQueue.Contains(obj)) Engine.destroyQueue.Add(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // A child object marks its root here; Unity applies DontDestroyOnLoad only to root
            // GameObjects and warns for others.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            var arr = (Object[])Array.CreateInstance(type, list.Count);
            list.CopyTo(arr);
            return arr;
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Objects that are neither GameObjects nor components are copied shallowly, so list or
            // class fields stay shared with the original; Unity copies them by serialization.
            if (src == null) { var copy = (T)original.MemberwiseClone(); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<object, object>();
            var pairs = new List<(Component, Component)>();
            Engine.suspend++;
            GameObject root;
            try
            {
                root = CloneTree(src, map, pairs);
                root.name = src.name + "(Clone)";
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
                if (parent != null) root.transform.SetParent(parent, false);
            }
            finally { Engine.suspend--; }
            Engine.Refresh(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name);
            go.activeSelf_ = src.activeSelf_;
            go.layer = src.layer; go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = NewComponent(c.GetType());
                go.Attach(nc);
                if (nc is MonoBehaviour mb) Engine.Register(mb);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled_ = b.enabled_;
            // Every instance field except delegates is copied, private and non-serialized ones
            // included; Unity copies only serialized fields.
            for (var t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object && map.TryGetValue(v, out var m)) return m;
            // Events come back empty; Unity keeps the listeners set in the inspector.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            var vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var e in (IList)v) nl.Add(Remap(e, map));
                return nl;
            }
            if (!vt.IsSerializable || vt.IsPrimitive || vt.IsEnum || v is string || v is Delegate || vt.Assembly == typeof(object).Assembly) return v;
            if (map.TryGetValue(v, out var done)) return done;
            // a serializable class or struct is serialized with its component, so the clone gets its own copy
            var copy = RuntimeHelpers.GetUninitializedObject(vt);
            // One object reached through two fields stays one shared copy here; Unity's
            // serializer, without SerializeReference, gives each field its own copy.
            if (!vt.IsValueType) map[v] = copy;
            foreach (var f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, Remap(f.GetValue(v), map));
            return copy;
        }
    }
}
