/*
 * A component whose Start calls SetupAnalytics; LogNextLevel and LogLevelEnd are private to it.
 */
using UnityEngine;

namespace PriroMex {
    public class FirebaseHandler : Essential<FirebaseHandler> {
        private void Start() {
            SetupAnalytics();
        }

        private void SetupAnalytics() {
        }

        private void LogNextLevel() {
        }

        private void LogLevelEnd() {
        }
    }
}
