/*
 * Holds one two-channel range reading, with x and z derived from it and a variance that ZXQueue
 * assigns.
 */
using System;

namespace ZXApp
{
    public class ZXSample
    {
        public double x;
        public double z;
        public double var;
        public int[] range = new int[2];
        
        public ZXSample()
        {
            range[0] = -1;
            range[1] = -1;
            x = 0;
            z = 0;
        }

        /// <summary>
        /// Resets ranges, x and z but leaves var unchanged.
        /// </summary>
        public void ZXClear()
        {
            range[0] = -1;
            range[1] = -1;
            x = 0;
            z = 0;

        }
        public ZXSample(int r1, int r2)
        {
            range[0] = r1;
            range[1] = r2;
            CalculateCoordinates();
        }

        /// <summary>
        /// Copies ranges, x and z but not var, which stays 0; setZX copies var as well.
        /// </summary>
        public ZXSample(ZXSample zx)
        {
            range[0] = zx.range[0];
            range[1] = zx.range[1];
            x = zx.x;
            z = zx.z;
        }

        public void setRanges(int r1, int r2)
        {
            range[0] = r1;
            range[1] = r2;
            CalculateCoordinates();
        }
        public void setZX(ZXSample zx)
        {
            range[0] = zx.range[0];
            range[1] = zx.range[1];
            x = zx.x;
            z = zx.z;
            var = zx.var;
        }
        public void CalculateCoordinates()
        {
            double total = range[0] + range[1];
            if (total > 0)
            {
                // For non-negative ranges, x runs from -1 to 1. It keeps its current value when
                // the ranges sum to 0 or less.
                x = (range[1] - range[0]) / total;
            }
            total /= 2;
            if (total > 240)
                total = 240;
            // The mean range is capped at 240, so 256 minus it stays at least 16. Means of 0, 100
            // and 240 give z of 1, about 0.71 and 0.
            z = (Math.Sqrt(256 - total) - 4) / 12;


        }
    }

}
