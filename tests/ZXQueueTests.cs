/*
 * Exercises ZXQueue with synthetic reading sequences and checks its history, per-sample variance,
 * smoothing, history statistics, and the swipe and hover classifiers with the speeds they report.
 * The helpers describe sequences by side position: addX keeps the range sum at 200 so the
 * requested x comes straight back, swipe spaces positions evenly, and hover follows a calm run
 * with chosen exit readings. Tests start from a new queue or call Clear before reuse.
 */
using System;
using Xunit;

namespace ZXApp.Tests
{
    public class ZXQueueTests
    {
        // Adds n readings of (left, right).
        private static void add(ZXQueue zxq, int n, int left, int right)
        {
            for (int i = 0; i < n; i++)
                zxq.addSample(left, right);
        }

        // Adds one reading of range sum 200 at side position x.
        private static void addX(ZXQueue zxq, double x)
        {
            // With left = 100 − 100x and right = 100 + 100x the sum is 200, so (right − left) /
            // 200 = x; x = 0.3 gives (70, 130).
            zxq.addSample((int)Math.Round(100 - 100 * x), (int)Math.Round(100 + 100 * x));
        }

        // A swipe of n samples at range sum 200, from x0 to x1.
        private static ZXQueue swipe(int n, double x0, double x1)
        {
            ZXQueue zxq = new ZXQueue();
            for (int i = 0; i < n; i++)
                addX(zxq, x0 + (x1 - x0) * i / (n - 1));
            return zxq;
        }

        // A hover: calm readings of (100,100), then the exit readings, left and right in turn.
        private static ZXQueue hover(int calm, params int[] exit)
        {
            ZXQueue zxq = new ZXQueue();
            add(zxq, calm, 100, 100);
            // exit must hold an even count of values, read as (left, right) pairs.
            for (int i = 0; i < exit.Length; i += 2)
                zxq.addSample(exit[i], exit[i + 1]);
            return zxq;
        }

        [Fact]
        public void AddSampleKeepsHistoryWithVarianceAgainstPrevious()
        {
            ZXQueue zxq = new ZXQueue();
            zxq.addSample(12, 16);
            ZXSample zx = new ZXSample(10, 20);
            zx.var = 5;
            // The queue works out var itself, so the 5 set above does not show in the results.
            zxq.addSample(zx);
            // The queue holds a copy: later changes by the caller do not reach it.
            zx.setRanges(50, 50);

            Assert.Equal(2, zxq.getSampleCount());
            Assert.Equal(0, zxq.getVar(0));
            // Squared range changes over both range sums: ((10 − 12)² + (20 − 16)²) / (28 + 30) =
            // 20/58. The first sample, with nothing before it, has 0.
            Assert.Equal(20.0 / 58, zxq.getVar(1), 9);
            Assert.Equal(20.0 / 58, zxq.getLastVar(), 9);
            // Index 0 is the oldest sample and the second argument picks left or right range;
            // energy is the range sum, 10 + 20 = 30.
            Assert.Equal(16, zxq.getRange(0, 1));
            Assert.Equal(30, zxq.getEnergy(1));
            Assert.Equal(10, zxq.getLastRange(0));
            Assert.Equal(new ZXSample(10, 20).x, zxq.getLastX());
            Assert.Equal(new ZXSample(10, 20).z, zxq.getLastZ());
            Assert.Equal(new ZXSample(12, 16).x, zxq.getX(0));
            Assert.Equal(new ZXSample(12, 16).z, zxq.getZ(0));
        }

        [Fact]
        public void HistoryKeeps255AndClearRestartsVariance()
        {
            ZXQueue zxq = new ZXQueue();
            for (int i = 0; i < 300; i++)
                zxq.addSample(i, 10);
            Assert.Equal(255, zxq.getSampleCount());
            // Only the newest 255 of 300 readings remain, so the oldest left range kept is 300 −
            // 255 = 45.
            Assert.Equal(45, zxq.getRange(0, 0));
            Assert.Equal(299, zxq.getLastRange(0));

            zxq.Clear();
            Assert.Equal(0, zxq.getSampleCount());
            Assert.Equal(-1, zxq.getLastRange(0));
            zxq.addSample(100, 100);
            Assert.Equal(0, zxq.getLastVar());

            // A zero range sum gives variance 0 rather than dividing by zero.
            add(zxq, 2, 0, 0);
            Assert.Equal(0, zxq.getLastVar());
        }

        [Fact]
        public void SmoothedCopyFollowsEachSample()
        {
            ZXQueue zxq = new ZXQueue();
            zxq.setZFilter(0.5);
            // (0, 100) has x = 1; smoothing from zero keeps one step's share, 0.1 × 1 for x and
            // the set 0.5 for z.
            zxq.addSample(0, 100);
            Assert.Equal(0.1, zxq.getFiltX(), 9);
            Assert.Equal(zxq.getLastZ() * 0.5, zxq.getFiltZ(), 9);
            Assert.Equal(12, zxq.getFiltRange(1));

            zxq = new ZXQueue();
            zxq.addSample(0, 100);
            // Without setZFilter the z factor is 0.1 as well.
            Assert.Equal(zxq.getLastZ() * 0.1, zxq.getFiltZ(), 9);
        }

        [Fact]
        public void IncPositionNeedsOver80PercentBeyondQuarter()
        {
            ZXQueue zxq = new ZXQueue();
            // (50, 150) has x = 0.5, beyond a quarter, yet a lone such sample scores 0.
            add(zxq, 1, 50, 150);
            Assert.Equal(0, zxq.getIncPosition());

            add(zxq, 80, 50, 150);
            add(zxq, 19, 100, 100);
            // 81 of 100 samples beyond a quarter passes and exactly 80 does not; the mirror (150,
            // 50), at x = −0.5, gives −1.
            Assert.Equal(1, zxq.getIncPosition());

            zxq.Clear();
            add(zxq, 80, 50, 150);
            add(zxq, 20, 100, 100);
            Assert.Equal(0, zxq.getIncPosition());

            zxq.Clear();
            add(zxq, 81, 150, 50);
            add(zxq, 19, 100, 100);
            Assert.Equal(-1, zxq.getIncPosition());
        }

        [Fact]
        public void IsCenterChecksOnlyTheLastSamples()
        {
            ZXQueue zxq = new ZXQueue();
            add(zxq, 1, 20, 180);
            add(zxq, 3, 60, 140);
            // (60, 140) at x = 0.4 counts as centred and (20, 180) at x = 0.8 does not; asking for
            // five of four samples also gives false.
            Assert.True(zxq.isCenter(3));
            Assert.False(zxq.isCenter(4));
            Assert.False(zxq.isCenter(5));

            add(zxq, 1, 180, 20);
            Assert.False(zxq.isCenter(1));
        }

        [Fact]
        public void HistoryStatistics()
        {
            ZXQueue zxq = new ZXQueue();
            add(zxq, 20, 100, 100);
            for (int i = 0; i < 5; i++)
            {
                zxq.addSample(50, 50);
                zxq.addSample(100, 100);
            }
            double calmZ = new ZXSample(100, 100).z;

            Assert.Equal(200, zxq.getMaxEnergy());
            // A swing between (50, 50) and (100, 100) has variance (50² + 50²) / (100 + 200) =
            // 5000/300, the largest stored.
            Assert.Equal(5000.0 / 300, zxq.getMaxVar(3), 9);
            Assert.Equal(0, zxq.getMaxVar(0));
            // Samples 30 to 11 back are all calm: the last ten, noisy ones, are left out.
            Assert.Equal(0.1, zxq.getRefVar(), 9);
            // The tail value equals the z of the calm (100, 100) readings.
            Assert.Equal(calmZ, zxq.getTailValue(0.1), 9);
        }

        [Fact]
        public void HistoryStatisticsOnShortOrNoisyHistory()
        {
            ZXQueue zxq = new ZXQueue();
            // An empty queue gives energy 0, maximum variance −1 and reference variance 0.5.
            Assert.Equal(0, zxq.getMaxEnergy());
            Assert.Equal(-1, zxq.getMaxVar(5));
            Assert.Equal(0.5, zxq.getRefVar());

            add(zxq, 19, 100, 100);
            // Nineteen calm samples give no tail value: −1.
            Assert.Equal(-1, zxq.getTailValue(1));

            zxq.Clear();
            for (int i = 0; i < 15; i++)
            {
                zxq.addSample(50, 50);
                zxq.addSample(100, 100);
            }
            // With only alternating readings the reference variance stays 0.5 and the tail value
            // is −1.
            Assert.Equal(0.5, zxq.getRefVar());
            Assert.Equal(-1, zxq.getTailValue(0.1));
        }

        [Fact]
        public void SwipesLeftAndRightWithSpeed()
        {
            ZXQueue zxq = swipe(20, 0.8, -0.8);
            Assert.False(zxq.testRightSwipe());
            Assert.True(zxq.testLeftSwipe());
            // A 20-sample pass across ±0.8 reports speed 10 either way.
            Assert.Equal(10, zxq.getSpeed());

            zxq = swipe(20, -0.8, 0.8);
            Assert.False(zxq.testLeftSwipe());
            Assert.True(zxq.testRightSwipe());
            Assert.Equal(10, zxq.getSpeed());
        }

        [Fact]
        public void SwipeRules()
        {
            ZXQueue zxq = swipe(76, 0.8, -0.8);
            // The same pass over 76 samples is too slow and speed reads 0; 75 samples still count,
            // with speed 2.
            Assert.False(zxq.testLeftSwipe());
            Assert.Equal(0, zxq.getSpeed());
            zxq = swipe(75, 0.8, -0.8);
            Assert.True(zxq.testLeftSwipe());
            Assert.Equal(2, zxq.getSpeed());

            // A right swipe must start left of -0.25.
            Assert.False(swipe(20, -0.2, 0.8).testRightSwipe());

            // Three big steps back with the hand present reject the swipe; two do not.
            double[] xs = { 0.8, 0.6, 0.75, 0.5, 0.65, 0.3, 0.45, 0.0, -0.3, -0.6 };
            // The hand moves back by 0.15 three times (0.6 → 0.75, 0.5 → 0.65, 0.3 → 0.45); the
            // second run swaps 0.45 for 0.3, leaving two.
            zxq = new ZXQueue();
            foreach (double x in xs)
                addX(zxq, x);
            Assert.False(zxq.testLeftSwipe());
            zxq.Clear();
            foreach (double x in xs)
                addX(zxq, x == 0.45 ? 0.3 : x);
            Assert.True(zxq.testLeftSwipe());
        }

        [Fact]
        public void HoverThatLeavesRight()
        {
            ZXQueue zxq = hover(25, 80, 100, 60, 100, 40, 100);
            // The left range falls to 40 with the right at 100, so x reaches 60/140 ≈ 0.43 and the
            // hover leaves right (4) at speed 33.
            Assert.Equal(4, zxq.testHover());
            Assert.Equal(33, zxq.getSpeed());
        }

        [Fact]
        public void HoverWithNoDirection()
        {
            ZXQueue zxq = hover(24);
            // Twenty-four calm samples and nothing after them give 0.
            Assert.Equal(0, zxq.testHover());

            // Still hovering: no sample after the calm run.
            add(zxq, 6, 100, 100);
            Assert.Equal(10, zxq.testHover());
            Assert.Equal(0, zxq.getSpeed());

            // A calm run of 11, then noise.
            zxq.Clear();
            add(zxq, 12, 100, 100);
            for (int i = 0; i < 7; i++)
            {
                zxq.addSample(50, 50);
                zxq.addSample(100, 100);
            }
            Assert.Equal(10, zxq.testHover());
        }

        [Fact]
        public void HoverNamesTheWayTheHandLeaves()
        {
            // The right range shrinking means leaving left (3); both shrinking together near the
            // centre means leaving up (5).
            Assert.Equal(3, hover(25, 100, 80, 100, 60, 100, 40).testHover());
            Assert.Equal(5, hover(25, 90, 91, 70, 74, 50, 56).testHover());
            // Up with the right range spreading more than the left: the mirror of the case above.
            Assert.Equal(5, hover(25, 91, 90, 74, 70, 56, 50).testHover());

            // One exit sample far right.
            ZXQueue zxq = hover(25, 20, 180);
            // One exit sample at x = 0.8 is enough to leave right, at speed 50.
            Assert.Equal(4, zxq.testHover());
            Assert.Equal(50, zxq.getSpeed());

            // The hand leaves fast: the first exit sample is already weak.
            zxq = hover(26, 10, 10, 0, 0);
            Assert.Equal(5, zxq.testHover());
            Assert.Equal(50, zxq.getSpeed());
        }
    }
}
