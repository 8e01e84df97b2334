// Stands in for the SDKBOX Review plug-in (the rating prompt): Show writes the prompt to the screen.
using System;
using UnityEngine;

namespace Sdkbox
{
    [Serializable]
    public class ReviewSettings
    {
        public string IOSAppId;
        public int DayLimit;
        public int LaunchLimit;
        public int UserEventLimit;
        public int DayForReminding;
        public int LaunchForReminding;
        public bool AmazonMarket;
        public bool TryPromptWhenInit;
    }

    [Serializable]
    public class ReviewPrompt
    {
        public string title;
        public string message;
        public string cancelButtonTitle;
        public string rateButtonTitle;
        public string rateLaterButtonTitle;
    }

    public class Review : MonoBehaviour
    {
        public ReviewSettings settings = new ReviewSettings();
        public ReviewPrompt prompt = new ReviewPrompt();

        bool initialized;

        public void init()
        {
            initialized = true;
            if (settings.TryPromptWhenInit)
            {
                Show(false);
            }
        }

        /// <summary>The stand-in counts no days, launches or events, so force makes no difference.</summary>
        public void Show(bool force)
        {
            if (!initialized)
            {
                throw new InvalidOperationException("Sdkbox.Review: Show before init");
            }
            Console.Out.WriteLine("RATING PROMPT: " + prompt.title + " - " + prompt.message
                + " [" + prompt.rateButtonTitle + "] [" + prompt.rateLaterButtonTitle + "] [" + prompt.cancelButtonTitle + "]");
        }
    }
}
