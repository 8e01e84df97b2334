// The engine stand-in: the player's runtime services: Application (platform, language, internet
// state and paths, set by EngineHost), Screen (1080 x 1920), Input (mouse button 0 pressed by
// EngineHost.Press; no touches), Time (1/60 s frames), QualitySettings, SystemInfo, Handheld and
// Debug (to standard error; standard output is the screen).
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        static int frameRate = -1;

        public static RuntimePlatform platform => EngineHost.platform;

        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        public static bool isPlaying => true;

        public static NetworkReachability internetReachability => EngineHost.reachability;

        /// <summary>
        /// The setter only stores the value for the getter to return, whereas in the engine it sets
        /// the frame rate the player aims for.
        /// </summary>
        public static int targetFrameRate
        {
            get { return frameRate; }
            set { frameRate = value; }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        // The current UI culture's language by its English name ("French"); English when the
        // culture is invariant or its language is not one of the engine's.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !culture.Parent.Equals(CultureInfo.InvariantCulture) && !culture.Parent.Equals(culture))
                {
                    culture = culture.Parent;
                }
                if (culture.Equals(CultureInfo.InvariantCulture))
                {
                    return SystemLanguage.English;
                }
                string englishName = culture.EnglishName;
                string letters = new string(englishName.Where(char.IsLetter).ToArray());
                string firstWord = englishName.Split(' ', '(')[0];
                if (Enum.TryParse(letters, true, out SystemLanguage language) || Enum.TryParse(firstWord, true, out language))
                {
                    return language == SystemLanguage.Unknown ? SystemLanguage.English : language;
                }
                return SystemLanguage.English;
            }
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Input
    {
        public static Vector3 mousePosition => EngineHost.mousePosition;

        // The game asks for button 0 only.
        public static bool GetMouseButtonDown(int button) => EngineHost.mouseDown;
    }

    public static class Time
    {
        static float fixedStep = 0.02f;

        public static float deltaTime => EngineHost.DeltaTime;

        public static float time => (float)EngineHost.time;

        public static float fixedDeltaTime
        {
            get { return fixedStep; }
            set { fixedStep = value; }
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is fixed at true here, whereas the engine reports whether the device has audio
        /// output.
        /// </summary>
        public static bool supportsAudio => true;

        public static bool supportsVibration => Application.isMobilePlatform;
    }

    public static class Handheld
    {
        /// <summary>
        /// This writes a log line instead of vibrating the device as the engine does on a phone.
        /// </summary>
        public static void Vibrate()
        {
            Debug.Log("Handheld: vibrate");
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
