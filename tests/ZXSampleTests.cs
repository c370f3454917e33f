/*
 * Checks how ZXSample turns left and right ranges into side position x and height z, how it treats
 * a zero or large range sum, and what the copy constructor, setZX and ZXClear carry over.
 */
using System;
using Xunit;

namespace ZXApp.Tests
{
    public class ZXSampleTests
    {
        [Fact]
        public void RangesGiveSidePositionAndHeight()
        {
            ZXSample zx = new ZXSample(10, 30);
            // x is (right − left) / (left + right): (30 − 10) / 40 = 0.5.
            Assert.Equal(0.5, zx.x, 9);
            Assert.Equal((Math.Sqrt(236) - 4) / 12, zx.z, 9);

            zx.setRanges(30, 10);
            Assert.Equal(-0.5, zx.x, 9);
        }

        [Fact]
        public void ZeroSumKeepsXAndMeanRangeIsCappedAt240()
        {
            ZXSample zx = new ZXSample(10, 30);
            // With a zero sum x keeps its earlier 0.5 rather than dividing by zero.
            zx.setRanges(0, 0);
            Assert.Equal(0.5, zx.x, 9);
            Assert.Equal(1, zx.z, 9);

            zx.setRanges(300, 300);
            Assert.Equal(0, zx.x, 9);
            Assert.Equal(0, zx.z, 9);
        }

        [Fact]
        public void CopiesTakeVarOnlyThroughSetZXAndClearEmpties()
        {
            ZXSample zx = new ZXSample(10, 30);
            zx.var = 2;

            ZXSample copy = new ZXSample(zx);
            Assert.Equal(new[] { 10, 30 }, copy.range);
            Assert.Equal(zx.x, copy.x);
            Assert.Equal(zx.z, copy.z);
            // The copy constructor leaves var at 0; setZX below copies it.
            Assert.Equal(0, copy.var);

            ZXSample set = new ZXSample();
            set.setZX(zx);
            Assert.Equal(new[] { 10, 30 }, set.range);
            Assert.Equal(2, set.var);

            set.ZXClear();
            // Cleared ranges read −1.
            Assert.Equal(new[] { -1, -1 }, set.range);
            Assert.Equal(0, set.x);
            Assert.Equal(0, set.z);
        }
    }
}
