// The engine stand-in: UnityEngine.Object, the base of every engine object. A destroyed object
// compares equal to null (==, != and the bool conversion); Instantiate clones a GameObject tree,
// Destroy acts at the end of the frame, DestroyImmediate at once; DontDestroyOnLoad and
// FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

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

        public int GetInstanceID()
        {
            return id;
        }

        public override string ToString()
        {
            return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        public static void Destroy(Object obj)
        {
            EngineHost.ScheduleDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
        }

        // Only one scene is ever loaded and none is unloaded, so every object already survives.
        public static void DontDestroyOnLoad(Object target)
        {
            if (ReferenceEquals(target, null))
            {
                throw new ArgumentNullException(nameof(target));
            }
        }

        // Live scene objects active in the hierarchy (and inactive ones when asked), not prefabs.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var found = new List<T>();
            if (typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                found.AddRange(EngineHost.objects.Where(go => Findable(go, includeInactive)).OfType<T>());
            }
            found.AddRange(EngineHost.components.Where(c => Findable(c.gameObject, includeInactive)).OfType<T>());
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        static bool Findable(GameObject go, bool includeInactive)
        {
            return go.IsAlive && !go.IsAsset && (includeInactive || go.activeInHierarchy);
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

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component component)
            {
                source = component.gameObject;
            }
            if (source == null)
            {
                throw new NotSupportedException("Instantiate stand-in: only GameObjects and components can be cloned, not " + original.GetType().Name);
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            EngineHost.Wake(copy);
            return original is GameObject ? copy : map[original];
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
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(FieldFlags))
                {
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        // References into the source tree go to their clones; arrays and lists of engine objects
        // are copied; an event gets a fresh instance (listeners added at run time are not copied);
        // any other reference is shared.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object clone) ? clone : o;
                case UnityEventBase e:
                    return Activator.CreateInstance(e.GetType(), true);
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++)
                    {
                        if (arrayCopy.GetValue(i) is Object)
                        {
                            arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), map), i);
                        }
                    }
                    return arrayCopy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    listCopy.Add(Remap(item, map));
                }
                return listCopy;
            }
            return value;
        }
    }
}
