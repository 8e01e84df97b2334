using System.Collections.Generic;
using PriroMex;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Branches under the jobs that a run of the game never reaches: the ad network stand-in always
    /// rewards a shown video, and only runs on Android.
    /// </summary>
    public class BranchTests
    {
        [Fact]
        public void RewardedVideoClosedWithoutRewardFailsAfterOneSecondUnlessTheRewardFollows()
        {
            RuntimePlatform platform = Application.platform;
            EngineHost.SetPlatform(RuntimePlatform.Android);
            Ads.Setup();
            Ads ads = Ads.instance;
            var results = new List<bool>();
            try
            {
                EngineHost.Step();
                // The stand-in network sends its events to the object by name: renamed, it misses
                // them and the test sends the network's events itself.
                ads.gameObject.name = "Ads under test";

                ads.ShowRewardedVideo(results.Add);
                EngineHost.Step();
                ads.RewardedVideoAdClosedEvent();
                GameRun.Frames(30);
                Assert.Empty(results);
                GameRun.Frames(40);
                Assert.Equal(new[] { false }, results);

                results.Clear();
                ads.ShowRewardedVideo(results.Add);
                EngineHost.Step();
                ads.RewardedVideoAdClosedEvent();
                EngineHost.Step();
                ads.RewardedVideoAdRewardedEvent();
                EngineHost.Step();
                Assert.Equal(new[] { true }, results);
                GameRun.Frames(90);
                Assert.Equal(new[] { true }, results);
            }
            finally
            {
                Object.DestroyImmediate(ads.gameObject);
                EngineHost.SetPlatform(platform);
            }
        }

        [Fact]
        public void RewardedVideoFailsAtOnceWhenTheNativeCallsThrowOffAndroid()
        {
            RuntimePlatform platform = Application.platform;
            EngineHost.SetPlatform(RuntimePlatform.LinuxPlayer);
            Ads.Setup();
            Ads ads = Ads.instance;
            var results = new List<bool>();
            try
            {
                // Start loads a video through the Java bridge, which throws off Android.
                EngineHost.Step();
                Assert.False(ads.HasRewardedVideo());
                ads.ShowRewardedVideo(results.Add);
                Assert.Equal(new[] { false }, results);
                GameRun.Frames(90);
                Assert.Equal(new[] { false }, results);
            }
            finally
            {
                Object.DestroyImmediate(ads.gameObject);
                EngineHost.SetPlatform(platform);
            }
        }
    }
}
