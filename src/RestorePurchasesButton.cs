/*
 * Button that restores store purchases and exists only on iPhone; on other platforms the object
 * destroys itself in Awake before the base setup runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
	public sealed class RestorePurchasesButton : OnlineButton<RestorePurchasesButton>
	{
		protected override void Awake()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				enabled = true;
				base.Awake();
				SetEnabled();
				return;
			}
			
			enabled = false;
			DestroyImmediate(gameObject);
		}
		
		protected override void OnClick()
		{
			Audio.instance.PlayButton();
            Debug.Log("ATTEMPTING TO RESTORE PURCHASES");
            Store.RestorePurchases();
		}
	}
}
