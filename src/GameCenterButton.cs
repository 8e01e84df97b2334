/*
 * Shows the platform leaderboard on click and reports the current level as the score, both on
 * click and after each won level. Awake chooses the leaderboard id: the iOS constant on iPhone,
 * the Android constant elsewhere. Until Awake runs, LEADERBOARD_ID keeps its empty default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroMex
{
	public class GameCenterButton : Singleton<GameCenterButton>
	{
        private Button button;

        public static string LEADERBOARD_ID = "";
        public const string IOS_LEADERBOARD_ID = "tap_car_max_level";
        public const string AND_LEADERBOARD_ID = "YOUR_ANDROID_LEADERBOARD_ID";

        protected override void Awake()
        {
            base.Awake();

            button = GetComponent<Button>();

            button.onClick.AddListener(OnClick);

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                LEADERBOARD_ID = IOS_LEADERBOARD_ID;
            }
            else
            {
                LEADERBOARD_ID = AND_LEADERBOARD_ID;
            }
        }

        private void OnClick()
        {
            Audio.instance.PlayButton();
            GameCenter.Show();
            // A score is sent only when a current level exists.
            if (Neuron.GetCurrentLevel() != null)
            {
                GameCenter.SendScore(LEADERBOARD_ID, (int)Neuron.GetCurrentLevel());
            }
        }

        protected override void OnLevelEnded(bool win)
        {
            if (win)
            {
                GameCenter.SendScore(LEADERBOARD_ID, (int)Neuron.GetCurrentLevel());
            }
        }
    }
}
