/*
 * Exercises the helper classes that run without a booted scene: PriorityChain ordering and removal
 * while it is being walked, Pool's first-in-first-out behaviour, Sequence after Clear,
 * PiecewiseCurve interpolation and clamping, hex colour parsing, GetNote, and Sample. Item gives
 * each entry a fixed priority so a test can pick an exact order. Names flattens a walk into a
 * comma-joined string so a whole order compares in one assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroMex;
using Xunit;

namespace Tests
{
    /// <summary>The rules of the classes that need no boot.</summary>
    public class RulesTests
    {
        private sealed class Item : IPrioritized
        {
            public readonly string name;
            private readonly int priority;

            public Item(string name, int priority)
            {
                this.name = name;
                this.priority = priority;
            }

            public int GetPriority()
            {
                return priority;
            }
        }

        /// <summary>
        /// Joins names with commas, so for example the items b, a walked in that order become
        /// "b,a".
        /// </summary>
        private static string Names(IEnumerable<Item> items)
        {
            return string.Join(",", items.Select(i => i.name));
        }

        [Fact]
        public void PriorityChainKeepsLowestFirstAndEqualsInArrivalOrder()
        {
            var chain = new PriorityChain<Item>();
            // b and c share priority 5 and b is added first, so the expected "b,c" shows that
            // equal priorities keep arrival order. The values -3 and 1000 test the two ends.
            chain.Add(new Item("b", 5));
            chain.Add(new Item("a", -3));
            chain.Add(new Item("c", 5));
            chain.Add(new Item("z", 1000));
            chain.Add(new Item("m", 0));

            Assert.Equal("a,m,b,c,z", Names(chain));
        }

        [Fact]
        public void PriorityChainRemovesEveryCopyAndSurvivesRemovalWhileWalking()
        {
            var chain = new PriorityChain<Item>();
            var twice = new Item("t", 1);
            var head = new Item("h", 0);
            var tail = new Item("e", 9);
            chain.Add(head);
            chain.Add(twice);
            // The same instance is added twice, and the walk must still yield both copies.
            chain.Add(twice);
            chain.Add(tail);

            var seen = new List<Item>();
            foreach (Item item in chain)
            {
                seen.Add(item);
                // Removes items while the foreach is running. The expected h,t,t,e shows the walk
                // still yields both copies of t, and the final Empty check shows nothing is left.
                chain.Remove(item);
            }

            Assert.Equal("h,t,t,e", Names(seen));
            Assert.Empty(chain);
        }

        [Fact]
        public void PoolIsFirstInFirstOutAndThrowsWhenEmpty()
        {
            var pool = new Pool<int>();
            pool.Add(1);
            pool.Add(2);
            pool.Add(3);

            // Peek returns the oldest value without removing it, so the walk that follows still
            // sees 1,2,3.
            Assert.Equal(1, pool.Peek());
            Assert.Equal(new[] { 1, 2, 3 }, pool);
            // Array elements are evaluated left to right, so the three Pops happen in order and
            // must come out as 1,2,3.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { pool.Pop(), pool.Pop(), pool.Pop() });
            Assert.True(pool.IsEmpty());
            Assert.Throws<InvalidOperationException>(() => pool.Pop());

            pool.Add(4);
            // Clear on a non-empty pool leaves it empty, and the pool keeps working afterwards: 5
            // is the only value popped.
            pool.Clear();
            Assert.True(pool.IsEmpty());
            pool.Add(5);
            Assert.Equal(5, pool.Pop());
        }

        [Fact]
        public void SequenceReusesItsNodesAfterClear()
        {
            var sequence = new Sequence<string>();
            sequence.Add("a");
            sequence.Add("b");
            sequence.Add("c");
            Assert.Equal(new[] { "a", "b", "c" }, sequence.ToArray());

            sequence.Clear();
            Assert.Empty(sequence);
            Assert.Equal(0, sequence.GetLength());

            // After Clear, the walk and GetLength show only d, with none of a, b or c.
            sequence.Add("d");
            Assert.Equal(new[] { "d" }, sequence.ToArray());
            Assert.Equal(1, sequence.GetLength());
        }

        [Fact]
        public void PiecewiseCurveInterpolatesAndClampsAtBothEnds()
        {
            float x = 0;
            // The numbers after the getter are read as x,y pairs (0,0),(10,1),(20,5). The lambda
            // captures x, so each assignment below changes the input to the next sample.
            var curve = new PiecewiseCurve(() => x, 0, 0, 10, 1, 20, 5);

            x = 5;
            // x=5 lies halfway between (0,0) and (10,1), which gives 0.5. x=15 lies halfway
            // between 1 and 5, which gives 3. That second value is read through the float
            // conversion.
            Assert.Equal(0.5f, curve.Sample(), 4);
            x = 15;
            Assert.Equal(3f, (float)curve, 4);
            x = -1;
            // Inputs below the first x give the first y, and inputs above the last x give the last
            // y.
            Assert.Equal(0f, curve.Sample());
            x = 30;
            Assert.Equal(5f, curve.Sample());
        }

        [Fact]
        public void HexToColorReadsRrGgBbInEitherCase()
        {
            // FF becomes 1, hex 80 = 128 becomes 128/255, and 00 becomes 0. Alpha is fixed at 1.
            var color = "FF8000".HexToColor();
            Assert.Equal(1f, color.r, 4);
            Assert.Equal(128 / 255f, color.g, 4);
            Assert.Equal(0f, color.b, 4);
            Assert.Equal(1f, color.a);
            // Non-hex digits throw FormatException.
            Assert.Throws<FormatException>(() => "zz0000".HexToColor());
        }

        [Fact]
        public void GetNoteGivesScaleStepsAndOneElsewhere()
        {
            // Steps 1, 4 and 6 give 9/8, 3/2 and 15/8. Step 0 and the out-of-range step 7 both
            // give 1.
            Assert.Equal(9f / 8f, Utilities.GetNote(1));
            Assert.Equal(1.5f, Utilities.GetNote(4));
            Assert.Equal(15f / 8f, Utilities.GetNote(6));
            Assert.Equal(1f, Utilities.GetNote(0));
            Assert.Equal(1f, Utilities.GetNote(7));
        }

        [Fact]
        public void SampleDrawsDistinctValuesAndShufflesTheSource()
        {
            // A fixed seed makes the draws repeat on every run.
            UnityEngine.Random.InitState(7);
            int[] source = { 1, 2, 3, 4, 5 };

            int[] all = Utilities.Sample(source, 5);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, all.OrderBy(v => v).ToArray());
            // The result equals the source array in order, which shows the source itself was
            // shuffled in place.
            Assert.Equal(all, source);

            // This draw comes from the already shuffled source, so only distinctness and
            // membership are checked, not exact values.
            int[] some = Utilities.Sample(source, 2);
            Assert.Equal(2, some.Distinct().Count());
            Assert.All(some, v => Assert.Contains(v, new[] { 1, 2, 3, 4, 5 }));
        }
    }
}
