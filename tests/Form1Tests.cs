/*
 * Drives Form1 end to end: each click test writes a camera log and a loop log of tab-separated
 * rows built by Cam and Loop, presses button1, and checks the lines the form wrote through
 * Trace.WriteLine. Click attaches a listener for one click only, so each test's assertions see
 * only that run's output. A separate test calls LoopClassToString directly with codes inside and
 * outside the labelled range.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CheckPATLogs1.Tests
{
    public class Form1Tests
    {
        /// <summary>
        /// Keeps only WriteLine calls and drops Write, so each entry is one full printed line.
        /// </summary>
        class Lines : TraceListener
        {
            public List<string> All = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { All.Add(message); }
        }

        /// <summary>
        /// Builds a local wall-clock time as Unix milliseconds, so converting it back in the same
        /// time zone gives the same hour.
        /// </summary>
        static long Ms(int hour, int minute)
        {
            return new DateTimeOffset(new DateTime(2024, 3, 5, hour, minute, 0, DateTimeKind.Local)).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Builds a camera row of twelve tab fields: the lane code at 0 (lane 3 gives 2933), P with
        /// hour and minute at 6 (4:20 gives P420), the timestamp at 8 and the class at 11.
        /// </summary>
        static string Cam(int lane, int hour, int minute)
        {
            return string.Format("{0}\t\t\t\t\t\tP{1}{2}\t\t{3}\t\t\tCar", 2930 + lane, hour, minute, Ms(hour, minute));
        }

        /// <summary>
        /// Builds a loop row of eight tab fields: the lane code at 3, the timestamp at 5 and the
        /// speed at 7.
        /// </summary>
        static string Loop(int lane, int hour, int minute, int speed)
        {
            return string.Format("1\t1\t\t{0}\t\t{1}\t2\t{2}", 2930 + lane, Ms(hour, minute), speed);
        }

        // Writes both logs under the names the program reads, clicks button1 and returns what it printed.
        static List<string> Click(string[] cams, string[] loops)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            // The log paths are absolute, so they need an E: drive, and any files already there
            // are overwritten.
            File.WriteAllLines(@"e:\08_selea_test.csv", cams);
            File.WriteAllLines(@"e:\08_famas_test.csv", loops);
            Lines lines = new Lines();
            Trace.Listeners.Add(lines);
            try
            {
                using (Form1 form = new Form1())
                {
                    form.Show();
                    ((Button)form.Controls["button1"]).PerformClick();
                }
            }
            finally
            {
                // The listener is removed even when the click throws, so later tests don't collect
                // this run's lines.
                Trace.Listeners.Remove(lines);
            }
            return lines.All;
        }

        [Fact]
        public void ClickPrintsCountsTotalsSpotCheckAndTable()
        {
            List<string> lines = Click(
                new[] { Cam(3, 7, 0), Cam(1, 4, 20), Cam(1, 4, 10), Cam(3, 4, 15), Cam(1, 7, 5), Cam(2, 5, 0) },
                new[] { Loop(0, 2, 0, 50), Loop(1, 4, 20, 80), Loop(1, 4, 10, 60), Loop(3, 4, 15, 90),
                        Loop(1, 7, 5, 70), Loop(3, 7, 30, 100), Loop(3, 7, 0, 110), Loop(2, 5, 0, 40) });

            // Hourly rows give loop counts for lanes 0, 1 and 3, so the lane 2 loop at hour 5
            // leaves that row as 5\t0\t0\t0.
            Assert.Contains("2\t1\t0\t0", lines);
            Assert.Contains("4\t0\t2\t1", lines);
            Assert.Contains("5\t0\t0\t0", lines);
            Assert.Contains("7\t0\t1\t2", lines);
            Assert.Contains("Total loops:\t8\tLane 0:\t1\tLane 1:\t3\tLane 3:\t3", lines);
            Assert.Contains("Total Cams:\t6\t\t\t\t\tLane 1:\t3\tLane 3:\t2", lines);
            // The spot check is lane 1 at hour 4: two cams, and loops at 60 and 80 that average
            // 70.
            int spot = lines.IndexOf("TEST LANE 1HOUR 4");
            Assert.Equal("Cams: 2\tLoops: 2\t70", lines[spot + 1]);
            // Each table row holds the hour, then cams, loops and average speed for lane 1 and for
            // lane 3. At hour 7, lane 3 averages (100+110)/2 = 105.
            Assert.Equal(new[] { "4\t2\t2\t70\t1\t1\t90", "7\t1\t1\t70\t2\t1\t105" }, lines.Skip(spot + 2));
        }

        [Fact]
        public void DroppedRowsOneLaneHoursEmptySpotCheckAndShortCameraLine()
        {
            List<string> lines = Click(
                new[] { Cam(1, 4, 10), Cam(3, 6, 0) },
                new[] { "x\t0\tjunk\tjunk\tjunk\tjunk\tjunk\tjunk", Loop(1, 5, 0, 60), Loop(3, 6, 0, 90) });

            // The junk loop row is left out of every count, while the lane 1 loop at hour 5 still
            // counts.
            Assert.Contains("Total loops:\t2\tLane 0:\t0\tLane 1:\t1\tLane 3:\t1", lines);
            // The lane 1 cam at hour 4 has no loop in that hour, so the spot check shows zero
            // loops and an average of 0.
            Assert.Equal("Cams: 1\tLoops: 0\t0", lines.Last());

            // This camera row has nine fields, not the twelve that Cam builds, and reading it
            // throws.
            Assert.ThrowsAny<IndexOutOfRangeException>(() => Click(new[] { "2931\t\t\t\t\t\tAAA\t\t0" }, new string[0]));
        }

        [Fact]
        public void LoopClassToStringLabelsCodesZeroToNine()
        {
            using (Form1 form = new Form1())
            {
                string[] labels = { "Unknow", "Motorbike", "Car", "Car trailer", "Van", "Small truck", "Long Truck", "Lorry trailer", "Lorry", "Bus" };
                Assert.Equal(labels, Enumerable.Range(0, 10).Select(form.LoopClassToString));
                // Codes outside 0 to 9 give NC.
                Assert.Equal("NC", form.LoopClassToString(10));
                Assert.Equal("NC", form.LoopClassToString(-1));
            }
        }
    }
}
