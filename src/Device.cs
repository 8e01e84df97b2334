/*
 * Keeps device-wide state in static fields: sound, music and vibration flags, a polled internet
 * flag and a fixed 60 fps frame rate. Awake loads the three flags through Data, and Audio is
 * synced for sound and music. Each Switch call flips a flag, saves it under the same key it was
 * loaded from and, for audio, resyncs. Update polls reachability every two seconds and tells
 * Neuron only about changes; pause and resume go to Neuron too. Vibrate gates every haptic request
 * on the vibration flag before mapping it to a plugin call.
 */
using UnityEngine;

namespace PriroMex {
    public sealed class Device : Essential<Device> {
        private const int FRAME_RATE = 60;
        /// <summary>
        /// Starts false, so a first check that finds a connection raises
        /// InternetStateChanged(true), while starting offline raises nothing.
        /// </summary>
        private static bool hasInternet;
        /// <summary>
        /// Starts at 0, so the first Update checks at once.
        /// </summary>
        private static float internetCheckTimer;
        private static float volume;
        private static bool soundOn;
        private static bool musicOn;
        private static bool vibrationOn;

        protected override void Awake() {
            base.Awake();
            LoadSound();
            LoadVibration();
            LoadMusic();
            // Unity ignores targetFrameRate while vSync is on, so vSync is turned off first; the
            // fixed step of 1/60 s gives one physics step per frame.
            SetupFrameRate();
        }

        private void Update() {
            CheckInternet();
        }

        private void SetupFrameRate() {
            QualitySettings.vSyncCount = 0;
            Time.fixedDeltaTime = 1f / FRAME_RATE;
            Application.targetFrameRate = FRAME_RATE;
        }

        private static void CheckInternet() {
            internetCheckTimer -= Time.deltaTime;
            // Fires at zero or below, and 2 is added rather than assigned so an overshoot carries
            // over: a timer at -0.01 becomes 1.99.
            if (!(internetCheckTimer > 0)) {
                internetCheckTimer += 2f;
                // Any reachability other than NotReachable counts, carrier or local network alike;
                // it says nothing about reaching a server.
                var value = Application.internetReachability != NetworkReachability.NotReachable;
                if (hasInternet != value) {
                    hasInternet = value;
                    Neuron.InternetStateChanged(value);
                }
            }
        }

        public static bool HasInternet() {
            return hasInternet;
        }

        private void OnApplicationPause(bool pause) {
            if (pause) {
                Neuron.ApplicationPause();
            } else {
                Neuron.ApplicationResume();
            }
        }

        public static void Log(string message) {
            Debug.Log("TAPCAR : " + message);
        }

        public static bool IsMusicOn() {
            return musicOn;
        }

        private static void LoadMusic() {
            // The key must match the one SwitchMusic saves under.
            musicOn = Data.LoadBool("musicOn", true);
            Audio.instance.SyncMusic();
        }

        public static void SwitchMusic() {
            if (musicOn) {
                musicOn = false;
                Data.SaveBool("musicOn", false);
            } else {
                musicOn = true;
                Data.SaveBool("musicOn", true);
            }

            Audio.instance.SyncMusic();
        }
        
        public static bool IsSoundOn() {
            return soundOn;
        }

        private static void LoadSound() {
            soundOn = Data.LoadBool("soundOn", true);
            Audio.instance.SyncSound();
        }

        public static void SwitchSound() {
            if (soundOn) {
                soundOn = false;
                Data.SaveBool("soundOn", false);
            } else {
                soundOn = true;
                Data.SaveBool("soundOn", true);
            }

            Audio.instance.SyncSound();
        }

        public static bool IsAudioSupported() {
            return SystemInfo.supportsAudio;
        }

        public static bool IsVibrationOn() {
            return vibrationOn;
        }

        private static void LoadVibration() {
            vibrationOn = Data.LoadBool("vibrationOn", true);
        }

        public static void SwitchVibrations() {
            // Flips and saves in one step, unlike the if/else form of the audio switches.
            vibrationOn = !vibrationOn;
            Data.SaveBool("vibrationOn", vibrationOn);

            // A Warning pulse confirms vibration was just turned on; passing true allows the
            // plain-vibrate fallback.
            if (vibrationOn) {
                Vibrate(HapticStrength.Warning, true);
            }
        }

        public static void Vibrate(HapticStrength type, bool fallback = false) {
            // Nothing happens when vibration is off or the strength is None.
            if (vibrationOn && type != HapticStrength.None) {
                // IsHapticFeedbackSupported returns true, so this branch is taken, and the
                // fallback flag matters only if that changes.
                if (IsHapticFeedbackSupported()) {
                    DoVibrateFeedback(type);
                } else if (fallback) {
                    Handheld.Vibrate();
                }
            }
        }

        public static bool IsVibrationSupported() {
            return SystemInfo.supportsVibration;
        }

        public static bool IsHapticFeedbackSupported() {
            return true;
        }

        private static void DoVibrateFeedback(HapticStrength type) {
            // Only Android is handled, so on other platforms this method produces no vibration.
            if (Application.platform == RuntimePlatform.Android) {
                // A strength not listed here leaves the switch and reaches the plain
                // Handheld.Vibrate below.
                switch (type) {
                    case HapticStrength.Micro:
                        HapticPlugin.Haptic(HapticFeedbackType.Selection);
                        return;

                    case HapticStrength.Light:
                        HapticPlugin.Haptic(HapticFeedbackType.LightImpact);
                        return;

                    case HapticStrength.Medium:
                        HapticPlugin.Haptic(HapticFeedbackType.MediumImpact);
                        return;

                    case HapticStrength.Heavy:
                        HapticPlugin.Haptic(HapticFeedbackType.HeavyImpact);
                        return;

                    case HapticStrength.Success:
                        HapticPlugin.Haptic(HapticFeedbackType.Success);
                        return;

                    case HapticStrength.Failure:
                        HapticPlugin.Haptic(HapticFeedbackType.Failure);
                        return;

                    case HapticStrength.Warning:
                        HapticPlugin.Haptic(HapticFeedbackType.Warning);
                        return;
                }

                // Fallback
                Handheld.Vibrate();
            }
        }
    }
}
