/*
 * Toggles device vibration from a button that has child images named "on" and "off". UpdateState
 * runs in Awake and after each toggle, so the images match Device.IsVibrationOn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public sealed class HapticButton : Singleton<HapticButton>
    {
        private Button button;
        private Image on;
        private Image off;

        protected override void Awake()
        {
            base.Awake();
            
            on = transform.Find("on").GetComponent<Image>();
            off = transform.Find("off").GetComponent<Image>();
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
            UpdateState();
        }
        
        private void OnClick()
        {
            Audio.instance.PlayButton();
            Device.SwitchVibrations();
            UpdateState();
        }
        
        private void UpdateState()
        {
            // When on, only the on image is enabled; when off, the on image stays enabled and the
            // off image is enabled as well.
            if (Device.IsVibrationOn())
            {
                on.enabled = true;
                off.enabled = false;
                return;
            }
            
            on.enabled = true;
            off.enabled = true;
        }
    }
}
