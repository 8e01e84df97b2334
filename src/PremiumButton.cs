/*
 * Button that starts the premium purchase; it removes itself at startup or after a purchase once
 * the player is premium.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
	public sealed class PremiumButton : OnlineButton<PremiumButton>
	{
		protected override void Awake()
		{
			if (Premium.IsPremium())
			{
				DestroyImmediate(gameObject);
				return;
			}
			
			base.Awake();
		}
		
		private void Start()
		{
			SetEnabled();
			// Enabled and then deactivated, so the button stays hidden until it is activated
			// again.
			gameObject.SetActive(false);
		}
		
		protected override void OnClick()
		{
			Audio.instance.PlayButton();
			Premium.Buy();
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
