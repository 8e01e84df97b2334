/*
 * Button, enabled in Start, that opens the settings bar and plays the click sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
	public sealed class SettingButton : OnlineButton<SettingButton>
	{
		private void Start()
		{
			SetEnabled();
		}
		
		protected override void OnClick()
		{
			SettingsBar.instance.Show();
			Audio.instance.PlayButton();
		}
	}
}
