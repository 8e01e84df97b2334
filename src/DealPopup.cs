/*
 * Offers a discounted premium deal on the car selection screen at level intervals. A premium
 * player never sees it: the object destroys itself in Awake, and again after a purchase that makes
 * the player premium. Show and Hide switch the popup canvas and the dimmed background together.
 * Show plays two tweens, a spring fade on the background and a scale-in of the panel, and Hide
 * plays them backward.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

namespace PriroMex
{
	public sealed class DealPopup : Singleton<DealPopup>
	{
		private CanvasGroup canvas;
		private Animatronic.Tween maskTimer;
		public CanvasGroup background;
		private Animatronic.Tween scaleTimer;
		public Transform panel;
		public Button buyButton;
		public Button noThanksButton;
		public Text oldPrice;
		public Text newPrice;

		protected override void Awake()
		{
			if (Premium.IsPremium())
			{
				// Returning before base.Awake skips the singleton setup for the destroyed object.
				DestroyImmediate(gameObject);
				return;
			}

			base.Awake();
			canvas = GetComponent<CanvasGroup>();
			canvas.alpha = 0;
			canvas.blocksRaycasts = false;
			canvas.interactable = false;
			maskTimer = new Animatronic.Tween(5, Animatronic.Tween.EasingType.Spring, OnMaskChanged);
			background.alpha = 0;
			background.interactable = false;
			background.blocksRaycasts = false;
			scaleTimer = new Animatronic.Tween(2, Animatronic.Tween.EasingType.MagicalSinus, OnScaleChanged);
			panel.transform.localScale = Vector3.zero;
			buyButton.onClick.AddListener(Premium.BuyDeal);
			noThanksButton.onClick.AddListener(Hide);
		}

		protected override void OnShowSelectCar()
		{
			base.OnShowSelectCar();
			// Prices come from the store, so nothing is shown until the store is initialized.
			if (Store.IsInitialized())
			{
				oldPrice.text = Premium.GetPrice();
				// The text already in newPrice serves as a translatable format string, filled with
				// the deal price.
				newPrice.text = string.Format(Translator.Translate(newPrice.text), Premium.GetPriceDeal());
                long first_display = GameConfig.DEAL_FIRST;
                long frequency = GameConfig.DEAL_FREQUENCY;

                // Remote config values replace the GameConfig defaults once the command center is
                // ready.
                if (GameAnalytics.IsCommandCenterReady())
                {
                    first_display = Analytics.GetConfigValuesByKey("deal_first");
                    frequency = Analytics.GetConfigValuesByKey("deal_frequency");
                }

                // Example: with first 5 and frequency 3, level 4 gives 0, level 7 gives 3 and
                // level 10 gives 6, so the popup shows at levels 4, 7 and 10.
                int level = ((int)Neuron.GetCurrentLevel() - (int)first_display + 1);
                if (level >= 0 && level % frequency == 0)
                {
                    Show();
                }
			}
		}

		protected override void OnRefresh(LevelInfo level)
		{

		}
		
		private void Show()
		{
			canvas.alpha = 1;
			canvas.blocksRaycasts = true;
			canvas.interactable = true;
			maskTimer.PlayForward();
			background.alpha = 1;
			background.interactable = true;
			background.blocksRaycasts = true;
			scaleTimer.PlayForward();
		}
		
		private void Hide()
		{
			canvas.alpha = 0;
			canvas.blocksRaycasts = false;
			canvas.interactable = false;
			maskTimer.PlayBackward();
			background.alpha = 0;
			background.interactable = false;
			background.blocksRaycasts = false;
			scaleTimer.PlayBackward();
		}
		
		private void OnMaskChanged(float value)
		{
			// Unity's object bool check skips the update once the background has been destroyed.
			if (background)
			{
				background.alpha = value;
			}
		}
		
		private void OnScaleChanged(float value)
		{
			if (panel)
			{
				panel.transform.localScale = new Vector3(value, value, value);
			}
		}

        protected override void OnPurchased(string s)
        {
            if (Premium.IsPremium())
            {
                Destroy(gameObject);
            }
        }
    }
}
