// Stands in for the SDKBOX Review plug-in (the rating prompt): Show writes the prompt to the screen.
using System;
using UnityEngine;

namespace Sdkbox
{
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

        // The game shows the prompt only after init, with TryPromptWhenInit off.
        public void init()
        {
        }

        /// <summary>The stand-in counts no days, launches or events, so force makes no difference.</summary>
        public void Show(bool force)
        {
            Console.Out.WriteLine("RATING PROMPT: " + prompt.title + " - " + prompt.message
                + " [" + prompt.rateButtonTitle + "] [" + prompt.rateLaterButtonTitle + "] [" + prompt.cancelButtonTitle + "]");
        }
    }
}
