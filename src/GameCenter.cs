using UnityEngine;

namespace PriroMex {
    /// <summary>
    /// Singleton through Essential. The static members are called without holding the instance.
    /// </summary>
    public class GameCenter : Essential<GameCenter> {
        private static bool initDone;

        protected override void Awake() {
            base.Awake();
        }


        private void Start() {
        }

        private static void OnLoginResult(bool success, string error) {
        }

        public static void Show() {
        }

        public static void SendScore(string leaderBoardID, int score) {
        }

        private static void OnLogin(bool success) {
        }
    }
}
