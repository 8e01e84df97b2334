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
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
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

        // The object itself always; children only while active in the hierarchy, unless asked.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transformValue, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default(T);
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
        public void SendMessage(string methodName, object value)
        {
            EngineHost.SendMessage(this, methodName, value, SendMessageOptions.RequireReceiver);
        }

        // A live scene object active in the hierarchy, by name; the first created wins.
        public static GameObject Find(string name)
        {
            return EngineHost.objects.FirstOrDefault(go => go.IsAlive && !go.IsAsset && go.activeInHierarchy && go.name == name);
        }
    }
}
