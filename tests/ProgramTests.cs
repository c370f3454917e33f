/*
 * Runs Program.Main against a scripted standard input and checks what it writes to standard output
 * and standard error. The console streams are swapped for the call and restored in the finally
 * block.
 */
using System;
using System.IO;
using Xunit;

namespace ZXApp.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainPrintsPositionsAndNamesEachGesture()
        {
            StringWriter input = new StringWriter();
            for (int i = 0; i < 20; i++)
            {
                // Readings run from (10, 170), where x = 160/180 ≈ 0.89, to (162, 18), where x =
                // −0.8. That is a leftward pass, which the empty line below closes.
                input.WriteLine((10 + 8 * i) + " " + (170 - 8 * i));
                if (i == 10)
                    input.WriteLine("10 x");
            }
            input.WriteLine();
            // Without a newline this last reading is still read, and end of input then closes it
            // as its own run.
            input.Write("100 100");
            StringWriter output = new StringWriter(), error = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out, oldError = Console.Error;
            Console.SetIn(new StringReader(input.ToString()));
            Console.SetOut(output);
            Console.SetError(error);
            try
            {
                Program.Main();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                Console.SetError(oldError);
            }

            string[] lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            // Twenty positions, the swipe, one more position and the final verdict; the bad line
            // adds nothing here.
            Assert.Equal(23, lines.Length);
            Assert.Equal("x 0.89 z 0.74", lines[0]);
            Assert.Equal("swipe left, speed 10", lines[20]);
            Assert.Equal("x 0.00 z 0.71", lines[21]);
            Assert.Equal("no gesture", lines[22]);
            Assert.Equal("bad reading: 10 x", error.ToString().Trim());
        }
    }
}
