// The engine stand-in: UnityEngine.Object, the base of every engine object. A destroyed object
// compares equal to null (==, != and the bool conversion); Instantiate clones a GameObject tree,
// Destroy acts at the end of the frame, DestroyImmediate at once; DontDestroyOnLoad and
// FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;

        readonly int id = ++nextId;
        string objectName = "";
        internal bool destroyed;
        internal bool destroying;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        // Alive: not destroyed (a component also needs a live GameObject).
        internal virtual bool IsAlive
        {
            get { return !destroyed; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || !o.IsAlive;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        // The game instantiates GameObjects only.
        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate((GameObject)original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Cloner.Instantiate(original as GameObject);
        }

        public static void Destroy(Object obj)
        {
            EngineHost.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
        }

        // Only one scene is ever loaded and none is unloaded, so every object already survives.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // The components of live scene objects active in the hierarchy, not prefabs (the game looks
        // for components only).
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.components.Where(c => c.owner.IsAlive && !c.owner.IsAsset && c.owner.activeInHierarchy).OfType<T>().ToArray();
        }
    }

    public class ScriptableObject : Object
    {
    }

    // Instantiate: clones the tree (names kept), active flags, local transforms and every component
    // with a copy of its instance fields; references into the source tree point into the clone.
    internal static class Cloner
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject Instantiate(GameObject source)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            EngineHost.Wake(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform from = source.transformValue;
            var copy = new GameObject(source.name, from is RectTransform);
            copy.activeSelfValue = source.activeSelfValue;
            copy.transformValue.CopyLocal(from);
            map[source] = copy;
            map[from] = copy.transformValue;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                    EngineHost.Attach(copy, clone);
                    map[c] = clone;
                }
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transformValue.parentValue = copy.transformValue;
                copy.transformValue.children.Add(childCopy.transformValue);
            }
            return copy;
        }

        // Every instance field of every class between the component's type and Component.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(FieldFlags))
                {
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        // References into the source tree go to their clones; any other value is shared (the
        // prefabs' components hold no arrays, lists or events).
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            return value is Object o && map.TryGetValue(o, out Object clone) ? clone : value;
        }
    }
}
