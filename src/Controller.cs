/*
 * Runs the game loop as a coroutine. It waits for a car choice, loads the saved level, and
 * announces refresh, level start and each sub-level through Neuron's static events, then polls the
 * static wins and loses flags. Sub-level results arrive through OnSubLevelEnded, which moves to
 * the next sub-level, declares a win, or offers a reward-video relive before declaring a loss.
 * Progress is saved in DataBase's user JSON under "level" and "sub_level". After each level,
 * Replay waits for RefreshReady and then starts itself again.
 */
using PriroMex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

namespace PriroMex
{
    public class Controller : Singleton<Controller>
    {
        /// <summary>
        /// Cached current level; 0 means not loaded yet, so GetLevelInt reads it from the saved
        /// JSON.
        /// </summary>
        private static int level = 0;
        private static int subLevel = 0;        //mini level
        private static int selectCar = 1;

        private bool sentStart;

	    private static readonly TriggerSignal onSelectCarToStart = new TriggerSignal ();
        private static readonly TriggerSignal onTapToStart = new TriggerSignal();
        private static readonly TriggerSignal onRefreshReady = new TriggerSignal();
        private static readonly TriggerSignal onAnimationStopped = new TriggerSignal();
        private static bool loses;
        private static bool wins;

        private const string JAVA_CLASS_NAME = "com.unity3d.player.UnityPlayer";

        // level start at 0 
        public static void ResetLevelC()
        {
            level = 0;
            subLevel = 0;
        }

        /// <summary>
        /// Loads level from the JSON only while the cache is 0, so a saved level of 0 is re-read on
        /// every call; sub_level is re-read on every call regardless.
        /// </summary>
        public static int GetLevelInt()
        {
            if (level==0)
            {
                level = (int)(Singleton<DataBase>.instance.userInfoJson.GetNumber("level"));
            }
            subLevel = (int)(Singleton<DataBase>.instance.userInfoJson.GetNumber("sub_level"));
        
            return level;
        }

        public static float GetLevelFloat()
        {
            return GetLevelInt();
        }

        public static int GetSelectCar()
        {
            return selectCar;
        }

        /// <summary>
        /// Chains notify lower priorities first, so with 1000 this controller's handlers run after
        /// neurons that keep the default of 0.
        /// </summary>
        public override int GetPriority()
        {
            return 1000;
        }

        protected override void OnInitialize()
        {
            StartCoroutine(Replay());
        }

	    protected override void OnLevelStarted ()
	    {
		    sentStart = true;
            // D5 pads the number with zeros, e.g. level 7 gives "Level 00007".
            Analytics.SendProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Start, "Level " + level.ToString ("D5"));
	    }

        LevelInfo currentLevel;
        protected override void OnRefresh(LevelInfo level)
        {
            base.OnRefresh(level);
            // Kept for OnSubLevelEnded, which compares the sub-level count against it, so Refresh
            // must run before any sub-level ends.
            currentLevel = level;
        }

        protected override void OnSubLevelStarted(int number)
        {
            base.OnSubLevelStarted(number);
        }

        protected override void OnSubLevelEnded(bool success)
        {
            base.OnSubLevelEnded(success);
            if (success)
            {
                level = (int)Neuron.GetCurrentLevel();
                subLevel++;
                // Neuron.SubLevelEnded has already incremented its counter before dispatching, so
                // with sub_level 3 the third success gives 3 >= 3 and wins the level.
                if (Neuron.GetCurrentSubLevel() >= currentLevel.sub_level)
                {
                    Wins();
                }
                else
                {
                    StartCoroutine(SubLevelEnd());
                }

                // The key is removed and then added again so that it holds the new count before
                // saving; this runs on both the win branch and the next-sub-level branch.
                Singleton<DataBase>.instance.userInfoJson.Remove("sub_level");
                Singleton<DataBase>.instance.userInfoJson.Add("sub_level", subLevel);
                Singleton<DataBase>.instance.SaveUserInfo();

            }
            else
            {
                StartCoroutine(ShowAdWindow());
            }
        }

        IEnumerator ShowAdWindow()
        {
            yield return new WaitForSeconds(1f);
            // If the relive panel cannot be shown, Show returns false and the level is lost at
            // once; otherwise ShowAdCallback decides.
            if (!Singleton<RelivePanel>.instance.Show(ShowAdCallback))
            {
                Loses();
            }
        }

        void ShowAdCallback(bool accepted)
        {
            if (accepted)
            {
                Singleton<Ads>.instance.ShowRewardedVideo(VideoAdCallback, VideoAdFallback);
            }
            else
            {
                Loses();
            }
        }

        /// <summary>
        /// When the rewarded video cannot run, the player still gets the relive, as if the video
        /// had rewarded them.
        /// </summary>
        void VideoAdFallback()
        {
            VideoAdCallback(true);
        }

        void VideoAdCallback(bool rewarded)
        {
            if (rewarded)
            {
                Singleton<ChaseCar>.instance.Relive();
                // Re-arms the guard in Neuron.SubLevelEnded, so the next crash in this sub-level
                // is reported again.
                Neuron.SetIsSubLevelPlaying(true);
                Analytics.SendResourceEvent(
                    GameAnalyticsSDK.GAResourceFlowType.Source,
                    "relive",
                    1,
                    "reward",
                    "videoAd"
                    );
            }
            else
            {
                Loses();
            }
        }

        IEnumerator SubLevelEnd()
        {
            // After a 2 second pause the next sub-level enters its ready stage, and it starts 3.3
            // seconds later.
            yield return new WaitForSeconds(2f);
            Neuron.SubLevelReadyToStart(subLevel);
            yield return new WaitForSeconds(3.3f);
            Neuron.SubLevelStarted(subLevel);
        }
    
        protected override void OnLevelEnded (bool success)
	    {
		    // sentStart pairs each end report with one start; a second LevelEnded without a new
		    // LevelStarted sends nothing.
		    if (sentStart) {
			    sentStart = false;
                if (success)
                {
                    Analytics.SendProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Level " + level.ToString("D5"));
                    // This runs inside Neuron.LevelEnded, before Replay increments level, so the
                    // number of the finished level is passed.
                    CallActivity(
                             "finshLevel",
                             level
                         );
                }
                else
                {
                    Analytics.SendProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Level " + level.ToString("D5"));
                }
		    }
	    }

        private void CallActivity(string methodName, params object[] args)
        {
            try
            {
                // Calls the named method on the current Android activity; any exception, e.g. when
                // not running on Android, is only logged.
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

        IEnumerator Replay ()
        {
            // Cleared before the level begins so that flags from the previous round cannot end the
            // new one immediately.
            loses = false;//clear state 
            wins = false;
            Neuron.ShowSelectCar();
            // Suspends on the signal that SelectCarToStart triggers after it stores the chosen
            // car.
            yield return onSelectCarToStart;
            LevelInfo levelInfo = Neuron.GetCurrentLevel();
            levelInfo = (levelInfo != null && levelInfo.success) ? new LevelInfo(GetLevelInt()) : new LevelInfo(GetLevelInt());

            Neuron.Refresh(levelInfo);
            yield return new WaitForSeconds(0.5f);
            Neuron.ReadyToStart();
            Neuron.LevelStarted();
            // Each level restarts at sub-level 0, whatever sub_level GetLevelInt loaded.
            subLevel = 0;
            Neuron.SubLevelReadyToStart(subLevel);
            yield return new WaitForSeconds(1.8f);
            Neuron.SubLevelStarted(subLevel);
            // Polls once per frame; Wins and Loses, called from the sub-level handler or the
            // relive path, set these flags.
            while (!loses && !wins)
            {
                yield return null;
            }

            Neuron.LevelEnded(wins);

            subLevel = 0;
            if (wins)
            {
                // A win advances the saved level and resets sub_level; a loss keeps the level and
                // only resets sub_level, so the same level is played again.
                level++;
                Singleton<DataBase>.instance.userInfoJson.Remove("level");
                Singleton<DataBase>.instance.userInfoJson.Add("level", level);
                Singleton<DataBase>.instance.userInfoJson.Remove("sub_level");
                Singleton<DataBase>.instance.userInfoJson.Add("sub_level", 0);
                Singleton<DataBase>.instance.SaveUserInfo();

                yield return new WaitForSeconds(4f);
            }
            else
            {
                Singleton<DataBase>.instance.userInfoJson.Remove("sub_level");
                Singleton<DataBase>.instance.userInfoJson.Add("sub_level", 0);
                Singleton<DataBase>.instance.SaveUserInfo();

                yield return new WaitForSeconds(1f);
            }
            // The next round waits for RefreshReady, then a new Replay coroutine starts while this
            // one finishes.
            Confetti.InitiateTransition();
            yield return onRefreshReady;
            StartCoroutine (Replay ());
        }
        public static void Loses()
        {
            loses = true;
        }
        public static void Wins()
        {
            wins = true;
        }

        public static bool HasWon()
        {
            return wins;
        }

        public static void TapToStart()
        {
            onTapToStart.Trigger();
        }

        public static void AnimationStopped()
        {
            onAnimationStopped.Trigger();
        }

        public static void RefreshReady()
        {
            onRefreshReady.Trigger();
        }

        public static void SelectCarToStart(int carNumber)
        {
            selectCar = carNumber;
            onSelectCarToStart.Trigger();
        }
    }
}
