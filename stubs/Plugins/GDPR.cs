// Stands in for the GDPR consent plug-in: its user has answered the form with consent to all three.
// Setting a consent to a new value raises its event; Open writes the form to the screen.
using System;
using UnityEngine.Events;

public static class GDPR
{
    static bool age = true;
    static bool analytics = true;
    static bool personalizedAds = true;

    public static readonly UnityEvent<bool> onAgeConsentChanged = new UnityEvent<bool>();
    public static readonly UnityEvent<bool> onAnalyticsConsentChanged = new UnityEvent<bool>();
    public static readonly UnityEvent<bool> onPersonalizedAdsConsentChanged = new UnityEvent<bool>();

    public static bool ageConsent
    {
        get { return age; }
        set { Set(ref age, value, onAgeConsentChanged); }
    }

    public static bool analyticsConsent
    {
        get { return analytics; }
        set { Set(ref analytics, value, onAnalyticsConsentChanged); }
    }

    public static bool personalizedAdsConsent
    {
        get { return personalizedAds; }
        set { Set(ref personalizedAds, value, onPersonalizedAdsConsentChanged); }
    }

    static void Set(ref bool consent, bool value, UnityEvent<bool> changed)
    {
        if (consent != value)
        {
            consent = value;
            changed.Invoke(value);
        }
    }

    public static void Open()
    {
        Console.Out.WriteLine("CONSENT FORM: age " + Word(age) + ", analytics " + Word(analytics)
            + ", personalized ads " + Word(personalizedAds));
    }

    static string Word(bool consent)
    {
        return consent ? "yes" : "no";
    }
}
