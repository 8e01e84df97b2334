// The engine stand-in: GameObject, a named node of the scene holding components (its Transform
// first): AddComponent (Awake at once unless a scene is loading), GetComponent and the children
// searches, SetActive (activation runs waiting Awakes, deactivation stops coroutines),
// SendMessage and Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformValue;
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal readonly long serial = EngineHost.NextSerial();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        // typeof(RectTransform) among the components makes the transform a RectTransform.
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            EngineHost.objects.Add(this);
            transformValue = rect ? new RectTransform() : new Transform();
            EngineHost.Attach(this, transformValue);
            transformValue.awoken = true;
            transformValue.started = true;
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parentValue)
                {
                    if (!t.owner.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // A registered prefab and everything under it.
        internal bool IsAsset
        {
            get { return transformValue.root.owner.isAsset; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            EngineHost.HierarchyChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: " + componentType + " is not a component type that can be added");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformValue is RectTransform))
                {
                    transformValue.ReplaceWith(new RectTransform());
                }
                return transformValue;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            EngineHost.Attach(this, component);
            EngineHost.Awaken(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        // The object itself always; children only while active in the hierarchy, unless asked.
        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transformValue, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transformValue, includeInactive, found, false);
            return found.ToArray();
        }

        static bool Collect<T>(Transform t, bool includeInactive, List<T> found, bool firstOnly)
        {
            foreach (T c in t.owner.components.OfType<T>())
            {
                found.Add(c);
                if (firstOnly)
                {
                    return true;
                }
            }
            foreach (Transform child in t.children)
            {
                if ((includeInactive || child.owner.activeInHierarchy) && Collect(child, includeInactive, found, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        // Calls the method on every component of this object, whatever its access; a method
        // without parameters is called when a value is given.
        public void SendMessage(string methodName)
        {
            EngineHost.SendMessage(this, methodName, false, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            EngineHost.SendMessage(this, methodName, true, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            EngineHost.SendMessage(this, methodName, true, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            EngineHost.SendMessage(this, methodName, false, null, options);
        }

        // A live scene object active in the hierarchy, by name, or by path ("a/b"; "/a/b" from a
        // root); the first created wins.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/", StringComparison.Ordinal);
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.objects)
            {
                if (!go.IsAlive || go.IsAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transformValue;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.owner.name == parts[i])
                {
                    t = t.parentValue;
                    i--;
                }
                if (i < 0 && (!rooted || t == null))
                {
                    return go;
                }
            }
            return null;
        }
    }
}
