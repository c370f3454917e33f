using System;
using System.Globalization;

namespace ZXApp
{
    /// <summary>
    /// Reads the sensor's readings on standard input, a "left right" pair of ranges a line, prints
    /// the hand's position for each one, and names the gesture when an empty line or the end of
    /// input closes it.
    /// </summary>
    static class Program
    {
        public static void Main()
        {
            ZXQueue zxq = new ZXQueue();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                int left, right;
                if (parts.Length == 0)
                {
                    printGesture(zxq);
                    continue;
                }
                if (parts.Length != 2 || !int.TryParse(parts[0], out left) || !int.TryParse(parts[1], out right))
                {
                    Console.Error.WriteLine("bad reading: " + line);
                    continue;
                }
                zxq.addSample(left, right);
                Console.WriteLine(String.Format(CultureInfo.InvariantCulture, "x {0:0.00} z {1:0.00}",
                    zxq.getLastX(), zxq.getLastZ()));
            }
            printGesture(zxq);
        }

        // Hovers are tested first; a queue with no samples closes no gesture.
        static void printGesture(ZXQueue zxq)
        {
            if (zxq.getSampleCount() == 0)
                return;
            string[] hovers = { "hover left", "hover right", "hover up" };
            int hover = zxq.testHover();
            if (hover >= 3 && hover <= 5)
                Console.WriteLine(hovers[hover - 3] + ", speed " + zxq.getSpeed());
            else if (hover == 10)
                Console.WriteLine("hover");
            else if (zxq.testLeftSwipe())
                Console.WriteLine("swipe left, speed " + zxq.getSpeed());
            else if (zxq.testRightSwipe())
                Console.WriteLine("swipe right, speed " + zxq.getSpeed());
            else
                Console.WriteLine("no gesture");
            zxq.Clear();
        }
    }
}
