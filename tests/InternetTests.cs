/*
 * Checks that Device, set up alongside Audio, tells every Neuron of an internet change through
 * OnInternetStateChanged only when the state really changes. The test flips the engine's
 * reachability, steps 150 frames after each flip to give Device time to notice, and destroys the
 * three objects it made.
 */
using System.Collections.Generic;
using PriroMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// In-process: the start has no command to cut the network, so the engine's internet
    /// state is switched here and Device, as the game sets it up, tells the neurons.
    /// </summary>
    public class InternetTests
    {
        private sealed class Listener : Neuron
        {
            public readonly List<bool> heard = new List<bool>();

            protected override void OnInternetStateChanged(bool connected)
            {
                heard.Add(connected);
            }
        }

        [Fact]
        public void DeviceTellsTheNeuronsOfEachChangeOnly()
        {
            Essential<Audio>.Setup();
            Essential<Device>.Setup();
            Listener listener = new GameObject().AddComponent<Listener>();
            try
            {
                // This first setting may or may not differ from the starting state, so the
                // listener holds either 2 or 3 entries.
                EngineHost.SetInternet(NetworkReachability.ReachableViaLocalAreaNetwork);
                GameRun.Frames(150);
                bool before = Device.HasInternet();
                EngineHost.SetInternet(NetworkReachability.NotReachable);
                GameRun.Frames(150);
                Assert.False(Device.HasInternet());
                // Carrier data and then LAN are both reachable, so no event comes between them,
                // and the last two entries are false then true.
                EngineHost.SetInternet(NetworkReachability.ReachableViaCarrierDataNetwork);
                GameRun.Frames(150);
                EngineHost.SetInternet(NetworkReachability.ReachableViaLocalAreaNetwork);
                GameRun.Frames(150);

                Assert.True(before);
                Assert.Equal(new[] { false, true }, listener.heard.GetRange(listener.heard.Count - 2, 2));
                Assert.InRange(listener.heard.Count, 2, 3);
            }
            finally
            {
                Object.DestroyImmediate(listener.gameObject);
                Object.DestroyImmediate(Device.instance.gameObject);
                Object.DestroyImmediate(Audio.instance.gameObject);
            }
        }
    }
}
