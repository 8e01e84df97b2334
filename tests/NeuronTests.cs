/*
 * Checks that Neuron's static event calls reach each live neuron's protected overrides in
 * ascending priority order, that destroyed neurons are no longer called, and how SubLevelEnded
 * depends on the playing flag and the current sub-level. Each Probe appends to one shared static
 * log, so both tests clear it at the start and again in finally. MakeProbe must set the priority
 * while the object is inactive so that registration sees it. The finally blocks also restore
 * Neuron's static sub-level state so one test does not leave it changed for the next.
 */
using System.Collections.Generic;
using PriroMex;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Neuron's dispatch of events to the live neurons' protected overrides.</summary>
    public class NeuronTests
    {
        /// <summary>Hears Swipe, which no game neuron does, and SubLevelEnded.</summary>
        private sealed class Probe : Neuron
        {
            /// <summary>
            /// Shared by every probe, so the order of entries is the order of dispatch across
            /// probes.
            /// </summary>
            public static readonly List<string> heard = new List<string>();
            public int priority;

            public override int GetPriority()
            {
                return priority;
            }

            protected override void OnSwipe(Vector2 position)
            {
                heard.Add(name);
            }

            protected override void OnSubLevelEnded(bool success)
            {
                // Records the sub-level as read inside the handler, which shows whether a success
                // advanced it before handlers ran.
                heard.Add(name + " " + success + " " + GetCurrentSubLevel());
            }
        }

        /// <summary>A probe whose priority is set before its Awake registers it.</summary>
        private static Probe MakeProbe(string name, int priority)
        {
            var go = new GameObject(name);
            // Unity holds back Awake for a component added to an inactive object until that object
            // is activated, which leaves a window to set the priority.
            go.SetActive(false);
            Probe probe = go.AddComponent<Probe>();
            probe.priority = priority;
            go.SetActive(true);
            return probe;
        }

        [Fact]
        public void ProtectedOverridesAreCalledLowestPriorityFirstAndNotOnceDestroyed()
        {
            Probe.heard.Clear();
            Probe late = MakeProbe("late", 5);
            Probe early = MakeProbe("early", -2);
            Probe middle = MakeProbe("middle", 0);
            try
            {
                // Probes were made in the order late, early, middle, so the expected early(-2),
                // middle(0), late(5) comes from priority and not from creation order.
                Neuron.Swipe(Vector2.zero);
                Assert.Equal(new[] { "early", "middle", "late" }, Probe.heard);

                // DestroyImmediate takes effect at once, unlike Destroy, which waits for the end
                // of the frame, so the very next Swipe already runs without middle.
                Object.DestroyImmediate(middle.gameObject);
                Probe.heard.Clear();
                Neuron.Swipe(Vector2.zero);
                Assert.Equal(new[] { "early", "late" }, Probe.heard);
            }
            finally
            {
                // Only late and early remain here, because middle was destroyed inside the try
                // block.
                Object.DestroyImmediate(late.gameObject);
                Object.DestroyImmediate(early.gameObject);
                Probe.heard.Clear();
            }
        }

        [Fact]
        public void SubLevelEndedIsIgnoredUnlessOnePlaysAndASuccessAdvancesBeforeHandlers()
        {
            Probe.heard.Clear();
            Probe probe = MakeProbe("probe", 0);
            try
            {
                // Forces the not-playing state whatever an earlier test left, so this
                // SubLevelEnded must be ignored and must not move the sub-level.
                Neuron.SetIsSubLevelPlaying(false);
                int before = Neuron.GetCurrentSubLevel();
                Neuron.SubLevelEnded(true);
                Assert.Empty(Probe.heard);
                Assert.Equal(before, Neuron.GetCurrentSubLevel());

                Neuron.SubLevelReadyToStart(2);
                // ReadyToStart(2) makes a sub-level play, so this success reaches the handler,
                // which sees level 3. The second call is ignored because the first cleared the
                // playing flag, which leaves a single entry.
                Neuron.SubLevelEnded(true);
                Neuron.SubLevelEnded(true);
                Assert.False(Neuron.IsSubLevelPlaying());
                Assert.Equal(new[] { "probe True 3" }, Probe.heard);

                Neuron.SubLevelReadyToStart(3);
                // A failure reaches handlers but keeps the sub-level at 3.
                Neuron.SubLevelEnded(false);
                Assert.Equal(new[] { "probe True 3", "probe False 3" }, Probe.heard);
            }
            finally
            {
                Object.DestroyImmediate(probe.gameObject);
                Neuron.SetIsSubLevelPlaying(false);
                Neuron.ResetLevel();
                Probe.heard.Clear();
            }
        }
    }
}
