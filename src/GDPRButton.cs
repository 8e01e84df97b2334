/*
 * Opens the GDPR consent popup from a button, playing the click sound first and sending an
 * analytics design event for the click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public sealed class GDPRButton : Singleton<GDPRButton>
    {
        protected override void Awake()
        {
            base.Awake();
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            Audio.instance.PlayButton();
            GDPR.Open();

            Analytics.SendDesignEvent("Player:ClickedOnGDPRPopup");
        }
    }
}
