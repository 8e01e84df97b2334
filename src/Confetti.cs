/*
 * Plays screen-wide effects: a full-screen mask fade for level transitions, particle bursts for
 * win, fail and new cars, and vibration. InitiateTransition fades the mask in. At full cover the
 * level is refreshed through Controller.RefreshReady, sometimes after an interstitial, and the
 * mask fades out again. The remove flag picks the fade direction inside the single tween callback.
 * loseCount, reset on a win and raised on each loss, decides whether the interstitial is skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriroMex
{
	public class Confetti : Singleton<Confetti>
	{
		private Animatronic.Tween timer;
		public SpriteRenderer mask;
		private bool remove = true;
		private int loseCount;
		
		protected override void Awake()
		{
			base.Awake();
			
			// Two-unit eased tween feeding OnMaskChanged; playing it forward with remove true
			// fades the mask out at launch.
			timer = new Animatronic.Tween(2, Animatronic.Tween.EasingType.EaseInOut, OnMaskChanged);
			timer.PlayForward();
		}
		
		protected override void OnRefresh(LevelInfo level)
		{

		}

		protected override void OnLevelEnded(bool win)
		{
            if (win)
            {
                loseCount = 0;
            }
            else
            {
                loseCount++;
            }
		}

		public static void InitiateTransition()
		{
			Confetti.instance.remove = false;
			Confetti.instance.timer.PlayForward();
		}
		
		/// <summary>
		/// With remove set, tween value 0 to 1 maps to mask alpha 1 to 0 (fade out); otherwise
		/// alpha follows the value (fade in).
		/// </summary>
		private void OnMaskChanged(float value)
		{
			if (remove)
			{
				mask.color = new Color(1, 1, 1, 1 - value);
				return;
			}
			
			mask.color = new Color(1, 1, 1, value);
			// Full cover reached: switch back to fade-out mode. Restart at once when the app rater
			// will show or after an odd loss count; otherwise show an interstitial and restart
			// from its callback. Example: loseCount 1 skips the ad, 2 shows it.
			if (value == 1)
			{
				remove = true;
				if (AppRater.instance.willShow())
				{
					Restart();
					return;
				}
				if (loseCount % 2 == 1)
				{
                    Restart();
                    return;
				}
				Ads.instance.ShowInterstitial(Restart);
			}
		}
		
		private void Restart()
		{
			Controller.RefreshReady();
			timer.PlayForward();
		}

        public override int GetPriority()
        {
            return 2000;
        }

		protected override void OnSubLevelEnded(bool win)
		{
			base.OnSubLevelEnded(win);
			if (win)
			{
				// The win burst plays only for sub-levels before the level's last one.
				if (Neuron.GetCurrentSubLevel() < Neuron.GetCurrentLevel().sub_level)
				{
					ShowWinEffect();
				}
			}
			else
			{
				Transform fail = transform.Find("fail");
				Vector3 position = ChaseCar.instance.transform.position;
				// Moves the fail effect to the chase car's x and y while keeping the effect's own
				// depth.
				fail.position = new Vector3(position.x, position.y, fail.position.z);
				foreach (ParticleSystem o in fail.GetComponentsInChildren<ParticleSystem>(true))
				{
					o.Play(true);
				}

                Device.Vibrate(GameConfig.VIBRATION_ON_LOSE, true);
			}
		}
		
		public void ShowWinEffect()
		{
			Audio.instance.PlayWinSound();
			foreach (ParticleSystem o in base.transform.Find("win").GetComponentsInChildren<ParticleSystem>(true))
			{
				o.Play();
			}

            Device.Vibrate(GameConfig.VIBRATION_ON_WIN, true);
		}

		public void ShowNewCarEffect()
		{
			StartCoroutine(PlayNewCarEffect());
		}

		private IEnumerator PlayNewCarEffect()
		{
			// Short delay before the new-car burst and vibration.
			yield return new WaitForSeconds(0.25f);
			foreach (ParticleSystem o in transform.Find("new").GetComponentsInChildren<ParticleSystem>(true))
			{
				o.Play();
			}
            Device.Vibrate(GameConfig.VIBRATION_ON_CHANGE_CAR, true);
        }
	}
}
