/*
 * Holds compile-time build settings and flags. Because these are const, their values are copied
 * into every call site that uses them, so changing one means rebuilding all code that uses it.
 * IsDebug returns the same debug flag through a method.
 */
using PriroMex;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Boomlagoon.JSON;

#pragma warning disable 0618 // Ignore deprecation warnings

namespace PriroMex
{
    public static class BuildConfig
    {
        public const bool DEBUG_BUILD = false;
        public const bool RESET_ON_START_WHEN_DEBUG = false;

        public const string NAME = "Tap Car";
        public const string BUNDLE = "com.priromex.tapcar";
        public const string BUNDLE_ID = "YOUR_APP_STORE_ID";
        public const string VERSION = "1.0.0";
        public const int BUILD = 1;

        public const bool isToutTiao = true;

        public static bool IsDebug()
        {
            return DEBUG_BUILD;
        }
    }
}
