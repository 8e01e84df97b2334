/*
 * Offers a revive through a rewarded video with a countdown bar. Show returns false when no video
 * is ready or an offer was already made since the last refresh. Otherwise it stores the callback,
 * shows the panel and enables the component, so Update drains the bar. A button press or the
 * countdown reaching zero invokes the callback with true or false, then Restore hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public class RelivePanel : Singleton<RelivePanel>
    {
        private CanvasGroup mainPanel;
        public Image progressImage;
        public Text remainTitle;

        private Action<bool> callback = null;
        private bool shown = false;

        public Button okBtn;
        public Button noBtn;

        /// <summary>
        /// Countdown length in seconds; speed is 1 / cd_time, so y falls from 1 to 0 over that
        /// time.
        /// </summary>
        private float cd_time = 5;
        private float y = 1.0f;
        private float speed = 0;

        protected override void Awake()
        {
            base.Awake();

            okBtn.onClick.AddListener(DoContinue);
            noBtn.onClick.AddListener(DoNoThanks);

            mainPanel = GetComponent<CanvasGroup>();
            // Disabled so Update does not run until Show enables it.
            this.enabled = false;
        }

        protected override void OnRefresh(LevelInfo level)
        {
            shown = false;
        }

        public bool Show(Action<bool> callback)
        {
            // The remaining percentage is 100 minus the chase car's progress; progress 70 shows
            // 30.
            remainTitle.text = string.Format(Translator.Translate("Remain Progress"), 100 - ChaseCar.instance.progress);

            if (Ads.instance.HasRewardedVideo() && shown == false)
            {
                this.callback = callback;
                mainPanel.alpha = 1;
                mainPanel.interactable = true;
                mainPanel.blocksRaycasts = true;

                this.enabled = true;

                shown = true;

                y = 1;
                speed = 1.0f / cd_time;
                return true;
            }

            return false;
        }

        private void Restore()
        {
            mainPanel.alpha = 0;
            mainPanel.interactable = false;
            mainPanel.blocksRaycasts = false;
            this.enabled = false;
            // With the callback cleared, a later button press invokes nothing.
            this.callback = null;
            this.y = 1;
            this.speed = 1.0f / cd_time;
        }

        public void DoContinue()
        {
            if (this.callback != null)
            {
                this.callback.Invoke(true);
            }
            Restore();
        }

        private void DoNoThanks()
        {
            if (this.callback != null)
            {
                this.callback.Invoke(false);
            }
            Restore();
        }

        /// <summary>
        /// Example: at 60 frames per second each frame lowers y by about 0.0033, so it reaches 0
        /// after 5 seconds and the offer is declined.
        /// </summary>
        private void Update()
        {
            y -= speed * Time.deltaTime;
            if (y <= 0)
            {
                DoNoThanks();
            }
            progressImage.fillAmount = y;
        }
    }
}
