/*
 * Generic base for menu buttons that scale in on the car selection screen and scale out when a
 * level starts. Derived classes supply OnClick, which runs only while the button is marked
 * visible. They call SetEnabled or SetDisabled to switch the Button component and tint the first
 * child's image. One tween drives the first child's scale in both directions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
	[RequireComponent(typeof(Button))]
	public abstract class OnlineButton<derived> : Singleton<derived> where derived : OnlineButton<derived>
	{
		protected Button button;
		private Image image;
		public Color offColor;
		public Color onColor;
		private Animatronic.Tween timer;
		private Transform child;
		private bool visible;

		protected abstract void OnClick();

		protected override void Awake()
		{
			base.Awake();
			button = GetComponent<Button>();
			button.onClick.AddListener(_OnClick);
			image = transform.GetChild(0).GetComponent<Image>();
			timer = new Animatronic.Tween(2, Animatronic.Tween.EasingType.MagicalSinus, OnScaleChanged);
			child = transform.GetChild(0);
			// Each button starts disabled and tinted offColor until a derived class enables it.
			SetDisabled();
		}
		
		private void _OnClick()
		{
			// Clicks are ignored after a level start has begun the scale-out.
			if (visible)
			{
				OnClick();
			}
		}
		
		protected void SetEnabled()
		{
			button.enabled = true;
			image.color = onColor;
		}
		
		protected void SetDisabled()
		{
			button.enabled = false;
			image.color = offColor;
		}
		
		protected override void OnShowSelectCar()
		{
			base.OnShowSelectCar();
			timer.PlayForward();
			visible = true;
		}
		
		protected override void OnRefresh(LevelInfo level)
		{
			// A refresh brings the button back only if a level start hid it, so the tween is not
			// replayed while it is already shown.
			if (!visible)
			{
				timer.PlayForward();
				visible = true;
			}
		}
		
		protected override void OnLevelStarted()
		{
			if (visible)
			{
				visible = false;
				timer.PlayBackward();
			}
		}
		
		private void OnScaleChanged(float value)
		{
			if (child)
			{
				child.localScale = new Vector3(value, value, value);
			}
		}
	}
}
