/*
 * Provides a static event hub for MonoBehaviours. In Awake, reflection finds each subclass method
 * that overrides a hook named "On" plus an event name, and the neuron is added to that event's
 * priority-ordered chain; OnDestroy removes it from all chains. Public static methods such as Tap,
 * Refresh or SubLevelEnded first update shared state, then call the hook on each registered neuron
 * in ascending priority order. The shared state holds the current LevelInfo, the sub-level number,
 * and whether a level or sub-level is playing. Helpers also call methods on the current Android
 * activity.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace PriroMex
{
	[DefaultExecutionOrder(-100)]
	public abstract class Neuron : MonoBehaviour, IPrioritized
    {
        /// <summary>
        /// Each event group has a name map, which Awake uses to match method names, and one chain
        /// per event that holds the neurons to notify; all three groups use the same mechanism.
        /// </summary>
        private static readonly Dictionary<string, SystemEvent> systemEventNames = new Dictionary<string, SystemEvent>();
		private static readonly Dictionary<SystemEvent, PriorityChain<Neuron>> systemNeurons = new Dictionary<SystemEvent, PriorityChain<Neuron>> ();
	
		private static readonly Dictionary<string, BaseEvent> baseEventNames = new Dictionary<string, BaseEvent>();
		private static readonly Dictionary<BaseEvent, PriorityChain<Neuron>> baseNeurons = new Dictionary<BaseEvent, PriorityChain<Neuron>> ();

        private static readonly Dictionary<string, GameEvent> gameEventNames = new Dictionary<string, GameEvent>();
		private static readonly Dictionary<GameEvent, PriorityChain<Neuron>> gameNeurons = new Dictionary<GameEvent, PriorityChain<Neuron>> ();

		public enum SystemEvent
        {
            InternetStateChanged,
            ApplicationPause,
            ApplicationResume,
            Purchased
        }

		public enum BaseEvent
		{
			Initialize,
			Tap,
		    Release,
		    Swipe,
		    Drag,
            Refresh,
            LevelStarted,
			SubLevelReadyToStart,
            SubLevelStarted,
            SubLevelEnded,
            LevelEnded,
		}

        public enum GameEvent
        {
            ShowSelectCar,
            ReadyToStart,
            BallShot,
            ColorSelected,
        }

		private const string EVENT_FORMATTER = "On{0}";

		/// <summary>
		/// Runs before any Awake can register. For every enum value it adds an "On" plus name
		/// entry, e.g. BaseEvent.Tap maps from "OnTap", and creates an empty chain.
		/// </summary>
		static Neuron ()
        {
            foreach (SystemEvent eventType in Enum.GetValues(typeof(SystemEvent)))
            {
                systemEventNames.Add(string.Format(EVENT_FORMATTER, eventType), eventType);
                systemNeurons.Add(eventType, new PriorityChain<Neuron>());
            }

            foreach (BaseEvent eventType in Enum.GetValues(typeof(BaseEvent)))
			{
                baseEventNames.Add(string.Format(EVENT_FORMATTER, eventType), eventType);
                baseNeurons.Add(eventType, new PriorityChain<Neuron>());
			}

            foreach (GameEvent eventType in Enum.GetValues(typeof(GameEvent)))
            {
                gameEventNames.Add(string.Format(EVENT_FORMATTER, eventType), eventType);
                gameNeurons.Add(eventType, new PriorityChain<Neuron>());
            }
		}

        /// <summary>
        /// Shared by all neurons; the dispatch methods below set these values before their handlers
        /// run.
        /// </summary>
        private static LevelInfo currentLevel;
        private static int currentSubLevel;
        private static bool isSubLevelPlaying;
        private static bool isPlaying;

        /// <summary>
        /// After this call, GetCurrentLevel returns null until the next Refresh.
        /// </summary>
        public static void ResetLevel()
        {
            currentLevel = null;
            currentSubLevel = 0;
        }

		/// <summary>
		/// Read once, when a neuron is inserted into a chain; lower values are notified first.
		/// </summary>
		public virtual int GetPriority()
		{
			return 0;
		}
        
        protected virtual void Awake ()
		{
			// Public and non-public instance methods are listed, so a protected override is found by
			// name.
			foreach (MethodInfo method in GetType().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				// Only overrides count. A hook that is not overridden keeps Neuron as its
				// declaring type and is skipped, so a neuron joins only the chains it handles.
				// Subclasses that override Awake must call base, or they receive no events.
				if (method.IsVirtual && method.DeclaringType != typeof(Neuron)) {
                    if (systemEventNames.ContainsKey(method.Name)) {
                        systemNeurons[systemEventNames[method.Name]].Add(this);
                    } else if (baseEventNames.ContainsKey(method.Name)) {
                        baseNeurons[baseEventNames[method.Name]].Add(this);
                    } else if (gameEventNames.ContainsKey(method.Name)) {
                        gameNeurons[gameEventNames[method.Name]].Add(this);
                    }
				}
			}
		}

		/// <summary>
		/// Removes this neuron from every chain so destroyed objects get no further calls;
		/// overrides must call base.
		/// </summary>
		protected virtual void OnDestroy ()
        {
            foreach (PriorityChain<Neuron> chain in systemNeurons.Values) {
                chain.Remove(this);
            }

			foreach (PriorityChain<Neuron> chain in baseNeurons.Values) {
				chain.Remove(this);
			}

            foreach (PriorityChain<Neuron> chain in gameNeurons.Values) {
                chain.Remove(this);
            }
		}

        public static LevelInfo GetCurrentLevel ()
        {
            return currentLevel;
        }

        public static int GetCurrentSubLevel ()
        {
            return currentSubLevel;
        }

        public static bool IsSubLevelPlaying ()
        {
            return isSubLevelPlaying;
        }

        /// <summary>
        /// Lets callers reopen a finished sub-level, as the relive path does, so that SubLevelEnded
        /// is dispatched again.
        /// </summary>
        public static void SetIsSubLevelPlaying (bool isPlaying)
        {
            isSubLevelPlaying = isPlaying;
        }

        public static bool IsPlaying ()
        {
            return isPlaying;
        }

        protected virtual void OnInternetStateChanged (bool connected)
        {
        }

		public static void InternetStateChanged (bool connected)
		{
            // Handlers run in chain order. The chain enumerator moves to the next link before each
            // call, so a handler that removes itself does not stop the loop.
            foreach (Neuron neuron in systemNeurons [SystemEvent.InternetStateChanged]) {
                neuron.OnInternetStateChanged (connected);
			}
		}

        protected virtual void OnApplicationPause ()
        {
        }

        public static void ApplicationPause ()
        {
            foreach (Neuron neuron in systemNeurons [SystemEvent.ApplicationPause]) {
                neuron.OnApplicationPause ();
            }
        }

        protected virtual void OnApplicationResume ()
        {
        }

        public static void ApplicationResume ()
        {
            foreach (Neuron neuron in systemNeurons [SystemEvent.ApplicationResume]) {
                neuron.OnApplicationResume ();
            }
        }

        protected virtual void OnPurchased (String product)
        {
        }

        public static void Purchased (String product)
        {
            foreach (Neuron neuron in systemNeurons [SystemEvent.Purchased]) {
                neuron.OnPurchased (product);
            }
        }

		protected virtual void OnInitialize ()
		{
		}

		public static void Initialize ()
		{
			foreach (Neuron neuron in baseNeurons [BaseEvent.Initialize]) {
				neuron.OnInitialize();
			}
		}

		protected virtual void OnTap (Vector2 position)
		{
		}

		public static void Tap (Vector2 position)
		{
			foreach (Neuron neuron in baseNeurons [BaseEvent.Tap]) {
				neuron.OnTap (position);
			}
		}

        protected virtual void OnRelease(Vector2 position)
        {
        }

        public static void Release(Vector2 position)
        {
            foreach (Neuron neuron in baseNeurons[BaseEvent.Release])
            {
                neuron.OnRelease(position);
            }
        }

        protected virtual void OnSwipe(Vector2 position)
        {
        }

        public static void Swipe(Vector2 position)
        {
            foreach (Neuron neuron in baseNeurons[BaseEvent.Swipe])
            {
                neuron.OnSwipe(position);
            }
        }

        protected virtual void OnDrag(Vector2 position)
        {
        }

        public static void Drag(Vector2 position)
        {
            foreach (Neuron neuron in baseNeurons[BaseEvent.Drag])
            {
                neuron.OnDrag(position);
            }
        }

        protected virtual void OnRefresh (LevelInfo level)
        {
        }

        public static void Refresh (LevelInfo level)
        {
            // Stored before dispatching so that handlers can read it through GetCurrentLevel.
            currentLevel = level;
            foreach (Neuron neuron in baseNeurons[BaseEvent.Refresh])
            {
                neuron.OnRefresh(level);
            }
        }

        protected virtual void OnLevelStarted ()
        {
        }

		public static void LevelStarted ()
		{
            // Set before the handlers run so that they see the level as playing.
            isPlaying = true;
            foreach (Neuron neuron in baseNeurons[BaseEvent.LevelStarted])
			{
                neuron.OnLevelStarted();
			}
		}

        protected virtual void OnLevelEnded (bool success)
        {
        }

		public static void LevelEnded (bool success)
		{
            isPlaying = false;
            foreach (Neuron neuron in baseNeurons[BaseEvent.LevelEnded])
			{
                neuron.OnLevelEnded(success);
			}
		}

        public static void SubLevelReadyToStart(int number)
        {
            // A sub-level counts as playing from its ready stage, so SubLevelEnded is accepted
            // even before SubLevelStarted.
            isSubLevelPlaying = true;
            currentSubLevel = number;
            foreach (Neuron neuron in baseNeurons[BaseEvent.SubLevelReadyToStart])
            {
				neuron.OnSubLevelReadyToStart(number);
            }
        }

        protected virtual void OnSubLevelReadyToStart(int number)
        {
		}

		public static void SubLevelStarted(int number)
		{
            foreach (Neuron neuron in baseNeurons[BaseEvent.SubLevelStarted])
            {
                neuron.OnSubLevelStarted(number);
            }
		}

        protected virtual void OnSubLevelStarted(int number)
        {
        }

		public static void SubLevelEnded (bool success)
		{
            // Only the first end of each sub-level is dispatched. Later calls do nothing until
            // SubLevelReadyToStart or SetIsSubLevelPlaying(true) re-arms the flag, which filters
            // out repeated collisions.
            if (isSubLevelPlaying)
            {
                isSubLevelPlaying = false;
                if (success)
                {
                    // Incremented before the handlers run, so they see the number of completed
                    // sub-levels; a failure leaves it unchanged.
                    currentSubLevel++;
				}
                foreach (Neuron neuron in baseNeurons[BaseEvent.SubLevelEnded])
				{
                    neuron.OnSubLevelEnded(success);
				}
			}
		}

        protected virtual void OnSubLevelEnded(bool success)
        {
		}

        protected virtual void OnReadyToStart()
        {
        }

        public static void ReadyToStart ()
		{
			// Game events have their own chains but are dispatched the same way as base events.
			foreach (Neuron neuron in gameNeurons [GameEvent.ReadyToStart]) {
				neuron.OnReadyToStart ();
			}
		}

        protected virtual void OnColorSelected(int number)
        {
        }

        public static void ColorSelected(int number)
        {
            foreach (Neuron neuron in gameNeurons[GameEvent.ColorSelected])
            {
                neuron.OnColorSelected(number);
            }
        }

        protected virtual void OnShowSelectCar()
        {
        }

        public static void ShowSelectCar()
        {
            foreach (Neuron neuron in gameNeurons[GameEvent.ShowSelectCar])
            {
                neuron.OnShowSelectCar();
            }
        }

        private const string JAVA_CLASS_NAME = "com.unity3d.player.UnityPlayer";

        /// <summary>
        /// Calls a method on UnityPlayer.currentActivity without waiting for a result; failures are
        /// only logged, and the using blocks dispose both Java handles.
        /// </summary>
        public static void CallJavaFunc(string methodName, params object[] args)
        {
            Debug.Log("CallJavaFunc " + methodName);
            try
            {
                using (AndroidJavaClass ajc = new AndroidJavaClass(JAVA_CLASS_NAME))
                {
                    using (AndroidJavaObject aj = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        aj.Call(methodName, args);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("callSdk error:" + e.Message);
            }
        }

        /// <summary>
        /// Returns the Java method's boolean result, or false if the call throws, so false does not
        /// tell a failed call apart from a false answer.
        /// </summary>
        public static bool CallJavaFuncRBool(string methodName, params object[] args)
        {
            Debug.Log("CallJavaFuncRBool " + methodName);
            try
            {
                using (AndroidJavaClass ajc = new AndroidJavaClass(JAVA_CLASS_NAME))
                {
                    using (AndroidJavaObject aj = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        return aj.Call<bool>(methodName, args);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("callSdk error:" + e.Message);
            }
            return false;
        }
    }
}
