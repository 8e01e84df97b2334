/*
 * Runs the rewarded-video and interstitial ad flow. Rewarded videos are requested and shown by
 * passing function names to Neuron.CallJavaFunc. The result comes back through the public event
 * methods, which only record flags and timestamps. Update then turns those flags into calls of the
 * stored callbacks on a later frame. Interstitials are paced by comparing the time and the number
 * of levels since the last ad (lastAdLeave, lastAdLeaveLevelKey) against limits from GameConfig or
 * remote analytics values. LoadRewardedVideo must run before any show call, because inited gates
 * both show paths.
 */
using System;
using UnityEngine;

namespace PriroMex
{
    public sealed class Ads : Essential<Ads>
    {
        const string ADMOB_APPID = "YOUR_ADS_APP_ID";
        const string ADMOB_BANNERID = "YOUR_ADS_BANNER_ID";
 
        
        /// <summary>
        /// Set only by LoadRewardedVideo; while it is false, both show methods skip the ad and
        /// report straight back to the caller.
        /// </summary>
        private bool inited;
        private bool showInterstitials;
        private bool hasInternet;
        private float reloadInterstitialDelay;
        /// <summary>
        /// Set to 1 or -1 by VideoPlayAdListenerLeftApp and reset to 0 by Update after
        /// onRewardedVideoStatus is raised; 0 means nothing is pending.
        /// </summary>
        private int rewardedVideoResult;
        /// <summary>
        /// Set when an interstitial closes so that Update runs onCloseInterstitial once, on the
        /// next frame.
        /// </summary>
        private bool actionPass;

        /// <summary>
        /// 0 means idle or settled; 2 means the video was closed and awaits a decision in Update; 1
        /// means it closed without a reward and is waiting up to one second for a late reward
        /// event.
        /// </summary>
        private int rewardedVideoState;
        private bool rewarded;
        private Action onCloseInterstitial;
        private Action<bool> onRewardSuccess;
        private Action onRewardFailed;

        /// <summary>
        /// Time.time of the most recent ad show, close or reward; together with lastAdLeaveLevelKey
        /// it paces interstitials.
        /// </summary>
        private float lastAdLeave;
        private int lastAdLeaveLevelKey;
        /// <summary>
        /// Counts ended levels; subtracting lastAdLeaveLevelKey gives the number of levels played
        /// since the last ad.
        /// </summary>
        private int currentLevelKey;

        private bool isLoadingInterstitial;

        public delegate void RewardedVideoStatusHandler(bool success);
        public event RewardedVideoStatusHandler onRewardedVideoStatus;

        protected override void Awake()
        {
            base.Awake();

            GDPR.onAgeConsentChanged.AddListener(OnAgeConsentChanged);
            GDPR.onPersonalizedAdsConsentChanged.AddListener(OnPersonalizedAdsConsentChanged);
        }

        void Start()
        {
            LoadRewardedVideo();
        }

        private void OnApplicationPause(bool pause)
        {
        }

        void OnPersonalizedAdsConsentChanged(bool newVal)
        {
        }

        /// <summary>
        /// When age consent turns true, a rewarded video is requested again, which also sets
        /// inited.
        /// </summary>
        void OnAgeConsentChanged(bool newVal)
        {
            if (newVal)
                LoadRewardedVideo();
        }

        void LoadRewardedVideo()
        {
            // inited is set before the request, so show calls are allowed even if loading has not
            // finished; ShowRewardedVideo still checks HasRewardedVideo.
            inited = true;
            Neuron.CallJavaFunc("loadRewardVideo");
        }

        protected override void OnPurchased(string pid)
        {
            if (inited && Premium.IsPremium())
            {
                showInterstitials = false;
            }
        }

        protected override void OnInternetStateChanged(bool status)
        {
            hasInternet = status;
            if (status)
            {
                LoadInterstitial();
            }
        }

        protected override void OnLevelEnded(bool success)
        {
            currentLevelKey++;
        }

        public bool HasInterstitial()
        {
            if (inited)
                return false;

            return false;
        }

        /// <summary>
        /// Stays true until an interstitial passes the pacing check, so the first-ad limits are
        /// used instead of the frequency limits.
        /// </summary>
        bool isFirst = true;

        void LoadInterstitial()
        {
            if (inited && showInterstitials && !isLoadingInterstitial)
            {
                Debug.Log("(ADS) Loading interstitial");
                isLoadingInterstitial = true;
            }
        }

        public void ShowInterstitial(Action action)
        {
            Debug.Log("(ADS) ShowInterstitial");
            // These start as GameConfig defaults. When the GameAnalytics command center is ready,
            // they are replaced by remote values: the first-ad keys before any interstitial was
            // shown, the frequency keys afterwards.
            long valAdsTime = GameConfig.AD_FIRST_SECONDS;
            long valAdsLevel = GameConfig.AD_FIRST;
            if (GameAnalyticsSDK.GameAnalytics.IsCommandCenterReady())
            {
                if (isFirst)
                {
                    valAdsTime = Analytics.GetAdsValuesByKey("ad_first_seconds");
                    valAdsLevel = Analytics.GetAdsValuesByKey("ad_first");
                }
                else
                {
                    valAdsTime = Analytics.GetAdsValuesByKey("ad_frequency_seconds");
                    valAdsLevel = Analytics.GetAdsValuesByKey("ad_frequency_levels");
                }
            }
            
            // The ad is skipped only while both limits are unmet. Example: limits of 30 s and 2
            // levels, last ad at 100 s with level key 4. At 120 s with key 5 the gaps are 20 s and
            // 1 level, so action runs at once. At 135 s, or at key 6, the show path is taken.
            if (!inited || (Time.time - lastAdLeave < valAdsTime && currentLevelKey - lastAdLeaveLevelKey < valAdsLevel))
            {
                if (action != null)
                {
                    action();
                    return;
                }
            }
            else
            {
                if (!HasInterstitial() || !showInterstitials)
                {
                    if (action != null)
                    {
                        action();
                        return;
                    }
                }

                // Stored so that Update can call it after OnInterstitialClosed sets actionPass.
                onCloseInterstitial = action;

                print("---------- SHOWING INTERSTITIAL ----------");
                isFirst = false;
            }
        }

        void CheckShowInterstitial(float delay = 0)
        {
            if (hasInternet)
            {
                if (delay > 0)
                    Invoke(nameof(LoadInterstitial), delay);
                else
                    LoadInterstitial();
            }
        }

        void OnInterstitialShown()
        {
            Debug.Log("(ADS) Interstitial shown");
            // Showing or closing an interstitial restarts both pacing counters.
            lastAdLeave = Time.time;
            lastAdLeaveLevelKey = currentLevelKey;
            Analytics.SendDesignEvent("Ads:Interstitial:Shown");
        }

        void OnInterstitialClicked()
        {
            Debug.Log("(ADS) Interstitial clicked");
            Analytics.SendDesignEvent("Ads:Interstitial:Clicked");
        }

        void OnInterstitialClosed()
        {
            Debug.Log("(ADS) Interstitial closed");
            lastAdLeave = Time.time;
            lastAdLeaveLevelKey = currentLevelKey;
            actionPass = true;
            // Requests the next interstitial straight away when online.
            CheckShowInterstitial();
        }

        void OnInterstitialLoaded()
        {
            Debug.Log("(ADS) Interstitial loaded");
            isLoadingInterstitial = false;
        }

        public bool HasRewardedVideo()
        {
            return Neuron.CallJavaFuncRBool("hasRewardVideo");
        }

        /// <summary>
        /// onReward(false) is called at once when the class is not initialised or no video is
        /// ready. Otherwise the outcome arrives later through Update or
        /// DidNotCompleteRewardedVideo.
        /// </summary>
        public void ShowRewardedVideo(Action<bool> onReward, Action onRewardFailed = null)
        {
            this.onRewardFailed = onRewardFailed;
            if (!inited)
            {
                if (onReward != null)
                    onReward(false);
            }
            else
            {
                if (!HasRewardedVideo() && onReward != null)
                {
                    onReward(false);
                    return;
                }

                // Clears state left by an earlier video, so its stale reward or close flags cannot
                // settle this one.
                rewardedVideoState = 0;
                rewarded = false;
                this.onRewardSuccess = onReward;
                Neuron.CallJavaFunc("showRewardVideo");
            }
        }

        void VideoPlayAdListenerLeftApp(bool leftApp)
        {
            rewardedVideoResult = leftApp ? 1 : -1;
        }

        /// <summary>
        /// Only marks the close; Update decides the outcome, because the reward event may arrive
        /// before or after this one.
        /// </summary>
        public void RewardedVideoAdClosedEvent()
        {
            lastAdLeave = Time.time;
            lastAdLeaveLevelKey = currentLevelKey;
            rewardedVideoState = 2;
        }

        public void RewardedVideoShowShowSucceededEvent()
        {
            Debug.Log("(ADS) Rewarded video shown");
            lastAdLeave = Time.time;
            lastAdLeaveLevelKey = currentLevelKey;
            Analytics.SendDesignEvent("Ads:Rewarded Video:Shown");
        }

        public void RewardedVideoShowFailedEvent()
        {
            Debug.Log("(ADS) Rewarded video failed to show");
            // onRewardFailed is cleared after it is called and onRewardSuccess is dropped, so
            // neither fires later for this show.
            if (onRewardFailed != null)
            {
                onRewardFailed();
                onRewardFailed = null;
            }
            this.onRewardSuccess = null;
        }

        public void RewardedVideoClickedEvent()
        {
            Debug.Log("(ADS) Rewarded clicked");
            Analytics.SendDesignEvent("Ads:Rewarded Video:Clicked");
        }

        public void RewardedVideoAdRewardedEvent()
        {
            rewarded = true;
            lastAdLeave = Time.time;
            lastAdLeaveLevelKey = currentLevelKey;
        }

        /// <summary>
        /// Runs one second after a close without a reward, unless Update cancels it because the
        /// reward event arrived; it reports false to the caller.
        /// </summary>
        void DidNotCompleteRewardedVideo()
        {
            if (onRewardSuccess != null)
            {
                onRewardSuccess(false);
                onRewardSuccess = null;
            }
            this.onRewardFailed = null;
        }

        void Update()
        {
            if (reloadInterstitialDelay > 0)
            {
                CheckShowInterstitial(reloadInterstitialDelay);
                reloadInterstitialDelay = 0;
            }

            if (actionPass)
            {
                if (onCloseInterstitial != null)
                {
                    onCloseInterstitial();
                    onCloseInterstitial = null;
                }
                actionPass = false;
            }

            // Raises onRewardedVideoStatus with true when the user left the app (result 1) and
            // false otherwise.
            if (rewardedVideoResult != 0)
            {

                if (onRewardedVideoStatus != null)
                    onRewardedVideoStatus.Invoke(rewardedVideoResult == 1);

                rewardedVideoResult = 0;
            }

            // Once a close is seen, the caller gets true if a reward was already recorded;
            // otherwise state 1 starts a one-second wait. Example: a close without reward sets
            // state 1; a reward a few frames later, within that second, reaches the else-if
            // branch, cancels the pending DidNotCompleteRewardedVideo and reports true.
            if (rewardedVideoState == 2)
            {
                if (rewarded)
                {
                    if (onRewardSuccess != null)
                    {
                        onRewardSuccess(true);
                        onRewardSuccess = null;
                    }

                    this.onRewardFailed = null;
                    rewarded = false;
                    rewardedVideoState = 0;
                }
                else
                {
                    rewardedVideoState = 1;
                    Invoke("DidNotCompleteRewardedVideo", 1);
                }

            }
            else if (rewarded && rewardedVideoState == 1)
            {
                rewarded = false;
                rewardedVideoState = 0;
                CancelInvoke("DidNotCompleteRewardedVideo");
                if (onRewardSuccess != null)
                {
                    onRewardSuccess(true);
                    onRewardSuccess = null;
                }
                this.onRewardFailed = null;
            }
        }
         
    }
}
