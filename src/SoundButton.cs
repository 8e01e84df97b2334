/*
 * Sound toggle that flips the device sound setting on click, plays the button sound and updates
 * the child images named "on" and "off". Awake subscribes the handler and draws the initial state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
    public sealed class SoundButton : Singleton<SoundButton>
    {

        Button button;

        Image imageOn;
        Image imageOff;

        protected override void Awake()
        {
            base.Awake();
            // If a child with this name is missing, Find returns null and the GetComponent call
            // throws.
            imageOn = transform.Find("on").GetComponent<Image>();
            imageOff = transform.Find("off").GetComponent<Image>();


            button = GetComponent<Button>();

            button.onClick.AddListener(OnClick);

            Refresh();
        }

        void OnClick()
        {
            Device.SwitchSound();
            Singleton<Audio>.instance.PlayButton();
            Refresh();
        }

        void Refresh()
        {
            if (Device.IsSoundOn())
            {
                imageOn.enabled = true;
                imageOff.enabled = false;
            }
            else
            {
                imageOn.enabled = true;
                imageOff.enabled = true;
            }
        }

    }


}
