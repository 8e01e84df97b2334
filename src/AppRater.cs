/*
 * Shows a store review prompt through Sdkbox.Review after enough finished levels. OnLevelEnded
 * counts level ends in PlayerPrefs and remembers whether the last one succeeded. When the car
 * selection screen opens, willShow decides; if it returns true, the prompt is shown and the count
 * is reset. The review component is set up in Start, marked uninitialised on pause and set up
 * again on resume.
 */
using System;
using UnityEngine;
 
namespace PriroMex
{
    public sealed class AppRater : Singleton<AppRater>
    {
        bool inited;
        const string PREF_LAUNCH_COUNT = "R0FNRV9DT1VOVF9LRVk=";
        /// <summary>
        /// Level ends since the last prompt; loaded in Awake and saved after each change so it
        /// survives restarts.
        /// </summary>
        static int launchCount;
        public Sdkbox.Review review;
        static bool lastLevelSuccess;
        protected override void Awake()
        {
            base.Awake();
            launchCount = PlayerPrefs.GetInt(PREF_LAUNCH_COUNT, 0);
        }
 
        void Start()
        {
            LoadSDKBox();
        }
 
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                inited = false;
            } else
            {
                LoadSDKBox();
            }
        }
 
        void LoadSDKBox()
        {
            if (!inited)
            {
                try
                {
                    review.settings.IOSAppId = "YOUR_IOS_APP_ID";
                    // The component's limits are zeroed and TryPromptWhenInit is off; willShow
                    // decides when to prompt.
                    review.settings.DayLimit = 0;
                    review.settings.LaunchLimit = 0;
                    review.settings.UserEventLimit = 0;
                    review.settings.DayForReminding = 0;
                    review.settings.LaunchForReminding = 0;
                    review.settings.AmazonMarket = false;
                    review.settings.TryPromptWhenInit = false;

                    review.prompt.title = "Like the game?";
                    review.prompt.message = "Please take a moment to rate us.";
                    review.prompt.cancelButtonTitle = "No, thanks";
                    review.prompt.rateButtonTitle = "Rate";
                    review.prompt.rateLaterButtonTitle = "Later";

                    review.init();

                    inited = true;
                }
                catch (System.Exception ex)
                {
                    Debug.LogWarning("There was an error trying to initialize the app rater. Exception was thrown : " + ex.ToString());
                    // inited stays false, so RunSDKBox does nothing and the next resume tries
                    // again.
                    inited = false;
                }
            }
        }
        
        void RunSDKBox()
        {
            if (inited)
            {
                try
                {
                    Debug.Log("(APP RATER) Displaying");
                    review.Show(true);
                }
                catch
                {
              
                }
            }
        }

        protected override void OnLevelEnded(bool success)
        {
            lastLevelSuccess = success;

            launchCount += 1;
            PlayerPrefs.SetInt(PREF_LAUNCH_COUNT, launchCount);
            PlayerPrefs.Save();
        }

        protected override void OnShowSelectCar()
        {
            base.OnShowSelectCar();
            if (willShow())
            {
                RunSDKBox();
                // The count is reset after a prompt attempt, even if RunSDKBox did nothing.
                launchCount = 0;
                PlayerPrefs.SetInt(PREF_LAUNCH_COUNT, launchCount);
                PlayerPrefs.Save();
            }
        }

        protected override void OnRefresh(LevelInfo state)
        {
            base.OnRefresh(state);
            
        }

        /// <summary>
        /// True only after a successful level. Example: rate frequency 3 and first level 2; the
        /// prompt shows at level 2, or once three level ends have accumulated since the last reset.
        /// The GameConfig values are replaced by remote ones when the GameAnalytics command center
        /// is ready.
        /// </summary>
        public bool willShow()
        {
            if (lastLevelSuccess)
            {
                long valRateFrequency = GameConfig.RATE_FREQUENCY;
                long valFirstLevel = GameConfig.RATE_FIRST;
                if (GameAnalyticsSDK.GameAnalytics.IsCommandCenterReady())
                {
                    valRateFrequency = Analytics.GetConfigValuesByKey("rate_frequency");
                    valFirstLevel = Analytics.GetConfigValuesByKey("rate_first");
                }

                if (launchCount >= valRateFrequency || Controller.GetLevelInt() == valFirstLevel)
                {
                    return true;
                }
            }
            return false;
        }
    }
 
 
}
