/*
 * Keeps a sliding history of two-channel range readings and classifies hand gestures from it. Each
 * addSample call turns a reading pair into a ZXSample, scores its change from the previous reading
 * as a variance, appends it to the queue (oldest first, trimmed below 256 entries) and updates
 * smoothed values in zxFilt. The getters read the newest, smoothed or indexed samples, and the
 * window statistics summarise recent samples. testLeftSwipe, testRightSwipe and testHover scan the
 * whole queue, and each resets GestSpeed, which getSpeed then reports for the last test run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZXApp
{
    public class ZXQueue
    {
        /// <summary>
        /// Queue capacity, and also the fixed-point scale for the filtered ranges in zxFilt. A
        /// sample is dropped as soon as the count reaches this value, so at most 255 samples are
        /// kept.
        /// </summary>
        private const int MAXQ_SIZE = 256;
        /// <summary>
        /// A variance below this marks a sample as calm for hover detection.
        /// </summary>
        private const double HOVER_THS = 0.1;
        /// <summary>
        /// The smallest change in x between neighbouring samples that counts as a step against the
        /// swipe direction.
        /// </summary>
        private const double SWIPE_THS = 0.10;
        /// <summary>
        /// Direction codes returned by testHover; it also returns 0 for no hover and 10 for a hover
        /// with no direction yet.
        /// </summary>
        private const int HOV_LEFT = 3;
        private const int HOV_RIGHT = 4;
        private const int HOV_UP = 5;
        public int Gesture;
        /// <summary>
        /// Speed of the last recognised gesture, set by the swipe and hover tests and read through
        /// getSpeed; it is 0 whenever the last test returned false, 0 or 10.
        /// </summary>
        private int GestSpeed;

        /// <summary>
        /// Sample history with the oldest at index 0 and the newest at the end; the index-based
        /// getters read it in that order.
        /// </summary>
        public Queue<ZXSample> q = new Queue<ZXSample>();

        /// <summary>
        /// Copy of the newest sample; calcVariance compares each incoming sample against it before
        /// it is overwritten.
        /// </summary>
        public ZXSample zxLast = new ZXSample();
        /// <summary>
        /// Smoothed sample: its ranges are held multiplied by MAXQ_SIZE, and its x and z are
        /// running averages.
        /// </summary>
        public ZXSample zxFilt = new ZXSample();

        /// <summary>
        /// Divisor for the integer range filter: each update moves the stored value one eighth of
        /// the way toward the new reading.
        /// </summary>
        private int R_FILTER = 8;
        private double X_FILTER = 0.1;
        private double Z_FILTER = 0.1;

        public ZXQueue()
        {
            q.Clear();
            zxLast.ZXClear();
            zxFilt.ZXClear();

        }

        /// <summary>
        /// Empties the history and resets zxLast, but leaves zxFilt unchanged, so the smoothed
        /// values carry over into the next sequence.
        /// </summary>
        public void Clear()
        {
            q.Clear();
            zxLast.ZXClear();
        }

        /// <summary>
        /// Sets the z smoothing weight used in FilterZX; a value of 1 makes the filtered z follow
        /// the newest z exactly, and smaller values smooth more.
        /// </summary>
        public void setZFilter(double val)
        {
            Z_FILTER = val;
        }


        /// <summary>
        /// Order matters here: the variance must be computed against zxLast before zxLast is
        /// overwritten, and FilterZX must run afterwards because it reads the updated zxLast.
        /// </summary>
        public void addSample(int r1, int r2)
        {
            ZXSample zx = new ZXSample(r1, r2);
            zx.var = calcVariance(zx, zxLast);
            zxLast.setZX(zx);
            q.Enqueue(zx);
            // Trimming after the enqueue keeps the queue below MAXQ_SIZE by dropping the oldest
            // sample.
            if (q.Count >= MAXQ_SIZE)
            {
                q.Dequeue();
            }
            FilterZX();
        }

        public void addSample(ZXSample zx)
        {
            // Works on a copy, so the caller's object is neither stored nor changed, and the copy
            // receives a freshly computed variance.
            ZXSample zxnew = new ZXSample(zx);
            zxnew.var = calcVariance(zxnew, zxLast);
            zxLast.setZX(zxnew);
            q.Enqueue(zxnew);
            if (q.Count >= MAXQ_SIZE)
            {
                q.Dequeue();
            }
            FilterZX();
        }

        private void FilterZX()
        {
            // Integer low-pass in fixed point. Example: from a stored 0 and a reading of 100, the
            // step is (25600 - 0) / 8 = 3200, which getFiltRange reports as 12.
            zxFilt.range[0] = zxFilt.range[0] + (zxLast.range[0] * MAXQ_SIZE - zxFilt.range[0]) / R_FILTER;
            zxFilt.range[1] = zxFilt.range[1] + (zxLast.range[1] * MAXQ_SIZE - zxFilt.range[1]) / R_FILTER;

            // Exponential smoothing with weight X_FILTER or Z_FILTER. Example: with weight 0.1, a
            // jump in x from 0 to 1 moves the filtered x to 0.1.
            zxFilt.x = zxFilt.x + (zxLast.x - zxFilt.x) * X_FILTER;
            zxFilt.z = zxFilt.z + (zxLast.z - zxFilt.z) * Z_FILTER;
        }

        /*
         * Variance = (X1 - X2)^2 /  X1 + X2
         */
        private double calcVariance(ZXSample zx1, ZXSample zx2)
        {
            // The first sample after an empty queue has no predecessor in the history, so it
            // scores 0.
            if (q.Count == 0)
            {
                return 0;
            }
            double range0_diff = zx1.range[0] - zx2.range[0];
            double range1_diff = zx1.range[1] - zx2.range[1];
            double tot_range = zx1.range[0] + zx2.range[0] + zx1.range[1] + zx2.range[1];
            // Avoids dividing by a zero or negative sum of ranges, as with two all-zero readings.
            if (tot_range <= 0)
            {
                return 0;
            }

            // Squared change in both channels over the summed ranges. Example: going from 100,100
            // to 110,90 gives (100 + 100) / 400 = 0.5.
            return (range0_diff * range0_diff + range1_diff * range1_diff) / tot_range;
        }

        public int getLastRange(int r)
        {
            return zxLast.range[r];
        }

        /// <summary>
        /// Index 0 is the oldest sample. ElementAt enumerates the queue from its head on each call,
        /// so every indexed access costs time proportional to the position read.
        /// </summary>
        public int getRange(int i, int r)
        {
            return q.ElementAt<ZXSample>(i).range[r];
        }

        /// <summary>
        /// Undoes the MAXQ_SIZE scaling, truncating toward zero.
        /// </summary>
        public int getFiltRange(int r)
        {
            return zxFilt.range[r] / MAXQ_SIZE;
        }

        public double getLastX()
        {
            return zxLast.x;
        }
        public double getLastZ()
        {
            return zxLast.z;
        }

        public double getLastVar()
        {
            return zxLast.var;
        }
        public double getFiltX()
        {
            return zxFilt.x;
        }
        public double getFiltZ()
        {
            return zxFilt.z;
        }
        public double getX(int i)
        {
            return q.ElementAt<ZXSample>(i).x;
        }

        public double getZ(int i)
        {
            return q.ElementAt<ZXSample>(i).z;
        }

        public double getVar(int i)
        {
            return q.ElementAt<ZXSample>(i).var;
        }
       
        /// <summary>
        /// Energy is the sum of both ranges; the tests use 32 as the boundary between low and high
        /// energy.
        /// </summary>
        public int getEnergy(int i)
        {
            return q.ElementAt<ZXSample>(i).range[0] + q.ElementAt<ZXSample>(i).range[1];
        }

        /// <summary>
        /// Returns 0 for an empty queue, because the maximum starts at 0.
        /// </summary>
        public double getMaxEnergy()
        {
            int count = q.Count<ZXSample>();
            int max=0;
            for (int i = 0; i < count; i++ )
            {
                if (getEnergy(i) > max)
                    max = getEnergy(i);
            }
            return max;
        }

        public int getSampleCount()
        {
            return q.Count<ZXSample>();
        }

        /// <summary>
        /// Returns 1 when more than 80 percent of samples have x above 0.25, -1 when more than 80
        /// percent are below -0.25, and 0 otherwise. The percentage uses integer division, so 8 of
        /// 10 gives 80, which does not pass.
        /// </summary>
        public int getIncPosition()
        {
            if (q.Count <= 1)
                return 0;
            int count = q.Count<ZXSample>();
            int i, left = 0, right = 0;
            for (i = 0; i < count; i++)
            {
                if (getX(i) > 0.25)
                    right++;
                if (getX(i) < -0.25)
                    left++;

            }
            if ( right*100/count > 80)
                return 1;
            if (left * 100 / count > 80)
                return -1;
         
            return 0;

        }

        /// <summary>
        /// True only if at least nc samples exist and the newest nc all have x between -0.5 and 0.5
        /// inclusive; an nc of 0 gives true.
        /// </summary>
        public Boolean isCenter(int nc)
        {
            int i, s, count = q.Count<ZXSample>();
            if (count < nc)
            {
                return false;
            }

            s = count - nc;
            for (i = s; i < count; i++)
            {
                if (getX(i) > 0.5)
                {
                    return false;
                }
                if (getX(i) < -0.5)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Largest variance among the newest nc samples, or among all samples if nc exceeds the
        /// count; the result is -1 only for an empty queue and at least 0 otherwise.
        /// </summary>
        public double getMaxVar(int nc)
        {
            int i, s, count = q.Count<ZXSample>();
            double var = 0;
            if (count < 1)
            {
                return -1;
            }

            s = count - nc;
            if (s < 0)
                s = 0;
            for (i = s; i < count; i++)
            {
                if (getVar(i) > var)
                    var = getVar(i);

            }
            return var;
        }

        // Get a reference value for variance -- average of the variance from 
        // samples that are between 10 and 30 from the current (most recent) sample
        public double getRefVar()
        {
            int i, s, count = q.Count<ZXSample>();
            double vref;
            if (count < 30)
            {
                return 0.5;
            }
            s = count - 30;
            vref = 0;
            for (i = s; i < (count - 10); i++)
            {
                vref += getVar(i);
            }
            // Example: an average of 0.2 gives 0.3. Any average of 0.4 or more gives the 0.5 cap,
            // which is also the result with fewer than 30 samples.
            vref = (vref / 20) + 0.1;
            if (vref > 0.5)
                vref = 0.5;
            return vref;
        }
       



        // Get the Z value of the last n samples that do not have a serious variance
        public double getTailValue(double vRef)
        {
            int i, s, count = q.Count<ZXSample>();
            double total=0;
            int nc;
            if (count < 20)
            {
                return -1;
            }

            // Averages z over those of the newest 20 samples whose variance is below vRef; -1
            // means there are fewer than 20 samples or none below vRef.
            s = count - 20;
            nc = 0;
            
            for (i = s; i < count; i++)
            {
                double var = getVar(i);
                if (var < vRef)
                {
                    total += getZ(i);
                    nc++;
                }

            }
            if (nc == 0)
            {
                return -1;
            }
            else
            {
                total /= nc;
                return total;
            }
        }

        public int getSpeed()
        {
            return GestSpeed;
        }

        /// <summary>
        /// Accepts a swipe in which x falls overall, judged over the whole queue, which must hold
        /// from 2 to 75 samples.
        /// </summary>
        public Boolean testLeftSwipe()
        {
            int i, count = q.Count<ZXSample>(), bigdips=0;
            double delta;
            GestSpeed = 0;
            if (count < 2)
            {
                return false;
            }

            if (count > 75)
            {
                return false;
            }
        
            /* Test leftright movement */
            double totalxdelta=0;
            Boolean lookForX = false;
            Boolean detectedSwipe = false;

            // Each step compares sample i with sample i-1. detectedSwipe latches once any earlier
            // sample has energy above 32; until then, low-energy steps with x below 0.75 are
            // skipped, so a quiet lead-in is ignored.
            for (i = 1; i < count; i++)
            {
                if (getEnergy(i-1) > 32)
                    detectedSwipe = true;

                if (!detectedSwipe && getEnergy(i-1) < 32 && getX(i-1) < 0.75)
                    continue;

               // Once we find the start
               if (lookForX && (getEnergy(i) > 32))
                   return false;

               delta = getX(i) - getX(i - 1);

                    
               // A rise in x above SWIPE_THS goes against the swipe. With high energy it counts as
               // a dip, and the third dip rejects the swipe; with low energy after the swipe has
               // begun it marks the end, after which any high-energy sample rejects.
               if (delta > SWIPE_THS)
               {
                   if (getEnergy(i) > 32)
                   {
                       bigdips++;
                       if (bigdips >= 3)
                           return false;
                   }
                   else
                   {
                       if (detectedSwipe)
                        lookForX = true;

                   }
               }
               else
               {
                   // Only steps that are not rises above the threshold add to the net movement.
                   totalxdelta += delta;
               }
            }

            // The net fall in x must reach at least 0.25.
            if (totalxdelta > -0.25)
                return false;

            // Speed is inversely proportional to the sample count: 40 samples give 5, and 75 give
            // 2.
            GestSpeed = 200 / count;
            return true;
        }

        /// <summary>
        /// Mirrors testLeftSwipe for x rising overall, with the same sample-count limits and energy
        /// rules.
        /// </summary>
        public Boolean testRightSwipe()
        {
            int i, count = q.Count<ZXSample>(), bigdips=0;
            double delta;
            GestSpeed = 0;
            if (count < 2)
            {
                return false;
            }

            if (count > 75)
            {
                return false;
            }

            // This test also requires the oldest sample to start at an x of -0.25 or less.
            if (getX(0) > -0.25)
                return false;

            /* Test leftright movement */
            double totalxdelta = 0;
            Boolean lookForX = false;
            Boolean detectedSwipe = false;

            for (i = 1; i < count; i++)
            {
                if (getEnergy(i-1) > 32)
                    detectedSwipe = true;

                // Here the quiet lead-in skip applies to low-energy steps with x above -0.75.
                if (!detectedSwipe && getEnergy(i-1) < 32 && getX(i - 1) > -0.75)
                    continue;

                // Once we find the start
               if (lookForX && (getEnergy(i) > 32))
                   return false;

               delta = getX(i) - getX(i - 1);
                
               // A fall in x beyond SWIPE_THS plays the part that a rise plays in testLeftSwipe.
               if (delta < -SWIPE_THS)
               {
                   if (getEnergy(i) > 32)
                   {
                       bigdips++;
                       if (bigdips >= 3)
                           return false;
                   }
                   else
                   {
                       if (detectedSwipe)
                        lookForX = true;

                   }

               }
               else
               {
                   totalxdelta += delta;
               }
            }

            // The net rise in x must reach at least 0.25.
            if (totalxdelta < 0.25)
                return false;

            GestSpeed = 200 / count;
       
            return true;
        }

        // Determines if there has been a hover, and which way
        public int testHover()
        {
            // Returns 0 for no hover, 10 for a hover with no direction decided, or HOV_LEFT,
            // HOV_RIGHT or HOV_UP once the hand has left a calm run. The arrays hold exit samples;
            // at most 26 are written, because more than 25 exit samples return earlier.
            int i, j, k, count;
            double[] x = new double[30], r1 = new double[30], r2 = new double[30];
            double s = 0, sxy, sx, sy, sx2, sy2;
            long m, mn;
            double r,rsum;

            GestSpeed = 0;
            count = q.Count<ZXSample>();
            if (count < 25)
            {
                return 0;
            }
            /* It is a hover if there were 15 consecutive flat variance samples */
            j = 0;
            // Scans from the newest sample back to index 1, counting consecutive samples with
            // variance below HOVER_THS and x strictly between -0.5 and 0.5; any other sample
            // restarts the count. On reaching 15, the loop breaks with i at the oldest sample of
            // that run.
            for (i = count-1; i > 0; i--)
            {
                if (getVar(i) < HOVER_THS)
                {
                    if (getX(i) >= 0.5)
                    {
                        j = 0;
                        continue;
                    }
                    else if (getX(i) <= -0.5)
                    {
                        j = 0;
                        continue;
                    }

                    j++;
                    if (j >= 15)
                    {
                        break;
                    }
                    continue;
                }
                j = 0;
            }
            // Without a break, j is the length of the calm run that reaches index 1: under 10
            // means no hover, and 10 to 14 means an undirected hover.
            if (j < 10)
            {
                return 0;
            }
            if (j < 15)
            {
                return 10;
            }
            /* Trim off the variable front */
            while (i < count)
            {
                // Walks forward from the oldest sample of the run to the first sample with
                // variance above HOVER_THS; a variance of exactly HOVER_THS counts as calm here,
                // though not in the backward scan.
                if (getVar(i) > HOVER_THS)
                    break;
                i++;
            }
            
            j = i;
            // More than 25 samples after the calm run are treated as a hover with no direction.
            if ((count - j) > 25)
                return 10;

            // No sample after the calm run: the hand is still hovering, with no direction yet.
            if (j == count)
                return 10;

            // When exactly one sample follows the run, its x beyond ±0.5 decides the direction,
            // otherwise its range[1] - range[0] beyond ±16 does, at speed 50. Failing both, the
            // speed is cleared and 10 is returned.
            if (j >= (count -1))
            {
                /* only left the inital sample */
                GestSpeed = 50;
                if (getX(j) > 0.50)
                    return HOV_RIGHT;
                if (getX(j) < -0.50)
                    return HOV_LEFT;
                    
                s = getRange(j, 1) - getRange(j, 0);
                if (s > 16.0)
                {
                    return HOV_RIGHT;
                }
                else if (s < -16.0)
                {
                    return HOV_LEFT;
                }
                GestSpeed = 0;

                return 10;
            }
            else
            {
                // Speed falls as the number of exit samples grows: 4 exit samples give 25.
                GestSpeed = 100 / (count - j);
            }

            k = 0;
            // Collects x of the exit samples up to the first one with energy below 32. s keeps the
            // range difference of the last collected sample and stays 0 if none was collected.
            for (i = j; i < count; i++)
            {
                if (getEnergy(i) < 32)
                    break;
                x[k] = getX(i);
                s = getRange(i, 1) - getRange(i, 0);
                k++;

            }
            // If the first exit sample has energy below 32, k stays 0 and r is read as 0.
            r = k > 0 ? x[k - 1] : 0;
            // With two or fewer collected samples, the last x decides first. Next, both newest
            // ranges above 1 means up, then the sign of s beyond ±16 decides; anything else is up.
            if (k <= 2)
            {
                // try compensating for possible missed sample due 
                // to fast movement
                if (r > 0.5)
                {
                    return HOV_RIGHT;
                }
                if (r < -0.5)
                {
                    return HOV_LEFT;
                }
                if (getRange(count - 1, 0) > 1 && getRange(count - 1, 1) > 1)
                {
                   return HOV_UP;
                }
    

                if (s > 16.0)
                {
                    return HOV_RIGHT;
                }
                else if (s < -16.0)
                {
                    return HOV_LEFT;
                }

                return HOV_UP;
            }
            k = 0;
            sxy = 0;
            sx = 0;
            sy = 0;
            sx2 = 0;
            sy2 = 0;
            rsum = 0;
            // Starts one sample earlier, at the last calm sample, and stops at low energy or a
            // zero range. It gathers sums for a least-squares fit between range[0] and range[1],
            // plus the total signed difference range[1] - range[0].
            for (i = j - 1; i < count; i++)
            {
                if (getEnergy(i) < 32)
                    break;
                m = getRange(i, 0);
                if (m == 0)
                    break;
                mn = getRange(i, 1);
                if (mn == 0)
                    break;
                r1[k] = m;
                r2[k] = mn;
                x[k] = getX(i);
                sxy += r1[k] * r2[k];
                sx += r1[k];
                sy += r2[k];
                sx2 += r1[k] * r1[k];
                sy2 += r2[k] * r2[k];
                rsum = rsum + (r2[k] - r1[k]);
                k++;

            }
            if (k > 2)
            {
                double d1, d2, slope;
                // d1 and d2 are k times the sum of squared deviations of range[0] and range[1];
                // the channel with the larger spread becomes the predictor in the fit.
                d1 = (k * sx2 - sx * sx);
                d2 = (k * sy2 - sy * sy);
                rsum = Math.Abs(rsum / k);

                if ( Math.Abs(d1) > Math.Abs(d2) )
                {
                    // Least-squares slope of range[1] against range[0]: a slope under 0.2 is read
                    // as right, and one above 0.8 as up.
                    slope = k * sxy - sx * sy;
                    slope /= d1;

                    if (slope < 0.2)
                    {
                        return HOV_RIGHT;
                    }
                    else if (slope > 0.8)
                    {
                        return HOV_UP;
                    }
                    // In between, the slope is weighed against the mean absolute range gap.
                    // Example: slope 0.5 with a gap of 80 gives 0.4, which is right. A zero gap
                    // gives an infinite ratio and therefore up.
                    if (slope * 64 / rsum < 0.5)
                        return HOV_RIGHT;
                    else
                        return HOV_UP;
                }
                // Otherwise the fit runs the other way, range[0] against range[1], with left in
                // place of right and a ratio threshold of 2.0.
                slope = k * sxy - sx * sy;
                slope /= d2;
                if (slope < 0.2)
                {
                    return HOV_LEFT;
                }
                else if (slope > 0.8)
                {
                    return HOV_UP;
                }

                // As above, reached only for slopes from 0.2 to 0.8.
                if (slope * 64 / rsum < 2.0)
                    return HOV_LEFT;
                else
                    return HOV_UP;

            }

            // try compensating for possible missed sample due 
            // to fast movement
            if (r > 0.1)
                return HOV_RIGHT;

            if (r < -0.1)
                return HOV_LEFT;

            // As a last fallback, the range difference of the last exit sample decides; failing
            // that, the speed is cleared and the hover has no direction.
            if (s > 16.0)
            {
                return HOV_RIGHT;
            }
            else if (s < -16.0)
            {
                return HOV_LEFT;
            }

            GestSpeed = 0;

            return 10;
 
       }
    }
}
