/*
 * Signs the local user in to Unity's Social service at Start and keeps the result in initDone.
 * Show and SendScore do nothing until a sign-in has succeeded, and a failed result leaves the flag
 * false.
 */
using UnityEngine;

namespace PriroMex {
    public class GameCenter : Essential<GameCenter> {
        private static bool initDone;

        protected override void Awake() {
            base.Awake();
        }


        private void Start() {
            Social.localUser.Authenticate(OnLoginResult);
        }

        private static void OnLoginResult(bool success, string error) {
            OnLogin(success);
            if (!success) {
                Debug.Log("GameCenter login failed: " + error);
            }
        }

        public static void Show() {
            if (initDone) {
                Social.ShowLeaderboardUI();
            }
        }

        public static void SendScore(string leaderBoardID, int score) {
            if (initDone) {
                // The callback only logs whether the report went through; nothing is retried on
                // failure.
                Social.ReportScore(score, leaderBoardID, success => Debug.Log("GameCenter score sent: " + success));
            }
        }

        private static void OnLogin(bool success) {
            initDone = success;
        }
    }
}
