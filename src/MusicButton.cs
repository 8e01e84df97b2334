/*
 * Toggles music from a button with "on" and "off" child images. UpdateState shows only the on
 * image while music is on and enables both images while it is off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
	public class MusicButton : Singleton<MusicButton>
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
			Device.SwitchMusic();
			UpdateState();
		}
		
		private void UpdateState()
		{
			if (Device.IsMusicOn())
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
