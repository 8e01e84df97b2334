/*
 * Bootstraps the game's persistent system object. Setup runs before the first scene loads and
 * creates the TapCar object unless one already exists. Its Awake keeps the object across scenes,
 * loads Translator, then uses reflection to call the static Setup of every Essential<T> base found
 * in the assembly. After the first scene loads, LaunchGame initialises Neuron.
 */
using System;
using System.Reflection;
using UnityEngine;
 
namespace PriroMex
{
    public class TapCar : Singleton<TapCar>
    {
 
        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(this);
            
            name = "SYSTEM_OBJECT " + GetType().Name;
             
            Translator.Load();
            SetupEssentials();
        }
         
 
        void SetupEssentials()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            Type[] types = executingAssembly.GetTypes();
 
            foreach (Type t in types)
            {
                // Setup is looked up on the closed Essential<T> base, so each concrete subclass
                // gets its own static Setup call.
                Type type = FindGenericBase(t);
                if (type == null)
                    continue;
 
                MethodInfo method = type.GetMethod("Setup", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                method.Invoke(null, null);
            }
        }
 
        Type FindGenericBase(Type type)
        {
            // Open generic types are skipped, because a static method cannot be invoked through a
            // type whose parameters are unassigned.
            if (type.ContainsGenericParameters)
                return null;
 
            Type currentType = type.BaseType;
            while (currentType != null)
            {
                if (currentType.IsGenericType && currentType.GetGenericTypeDefinition() == typeof(Essential<>))
                    return currentType;
 
                currentType = currentType.BaseType;
            }
 
            return null;
        }
 
 
        static bool ShouldResetPlayerPrefs()
        {
            return false;
        }
 
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Setup()
        {
            // The instance check stops a second TapCar from being created, and
            // Application.isPlaying limits this to play mode.
            if (Singleton<TapCar>.instance == null && Application.isPlaying)
            {
                if (ShouldResetPlayerPrefs())
                    Data.Reset();
 
                GameObject tapCarObject = new GameObject();
                tapCarObject.AddComponent<TapCar>();
            }
        }
         
 
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void LaunchGame()
        {
            Neuron.Initialize();
        }
    }
}
