/*
 * Loads two tab-separated logs of vehicle records, camera plate reads and loop detector reads,
 * when the button is clicked, and writes comparisons to the debug output. Each line becomes a Cam
 * or Loop whose lane number is shifted down by a fixed offset and whose Time is derived from a
 * Unix millisecond stamp; both lists are then sorted by that stamp. From the sorted lists the
 * click handler counts loop reads per lane and local hour, fills Headway and Gap for lanes 1 and
 * 3, and prints totals, a single lane and hour check, and an hourly table for lanes 1 and 3. All
 * work runs synchronously on the UI thread, and nothing is shown on the form itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CheckPATLogs1
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One camera plate read. Stamp is Unix milliseconds, and Time is that instant in the
        /// machine's local time, so hours follow the local time zone.
        /// </summary>
        public class Cam
        {
            public int Lane { get; set; }
            public DateTime Time { get; set; }
            public long Stamp { get; set; }
            public String Plate { get; set; }
            public String Kind { get; set; }

            public override string ToString()
            {
                return string.Format("{0}\t{1}\t{2}\t{3}\t{4}", Lane, Time.ToString("yyyy-MM-dd HH:mm:ss.fff"), Stamp, Plate, Kind);
            }

            public bool IsLinked { get; set; } = false;
            public long Headway { get; set; } = 0;

            /// <summary>
            /// Headway is ms to the next read in the same lane and Gap is ms since the previous one.
            /// Both stay 0 at the ends of a lane list.
            /// </summary>
            public long Gap { get; set; } = 0;
        }

        /// <summary>
        /// One loop detector read, parsed from a loop log line; Headway and Gap have the same
        /// meaning as on Cam.
        /// </summary>
        public class Loop
        {
            public int Lane { get; set; }
            public DateTime Time { get; set; }
            public long Stamp { get; set; }
            public String Kind { get; set; }

            /// <summary>
            /// Same tab-separated layout as Cam.ToString, but with the class name and Speed in
            /// place of Plate and Kind.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}\t{1}\t{2}\t{3}\t{4}", Lane, Time.ToString("yyyy-MM-dd HH:mm:ss.fff"), Stamp, Kind, Speed);
            }

            public long Headway { get; set; } = 0;
            public long Gap { get; set; } = 0;

            public long Speed { get; set; } = 0;
        }

        /// <summary>
        /// Maps a numeric loop class code to a label; any code outside 0 to 9 returns "NC" rather
        /// than throwing.
        /// </summary>
        public String LoopClassToString(int cls)
        {
            switch (cls)
            {
                case 0: return "Unknow";
                case 1: return "Motorbike";
                case 2: return "Car";
                case 3: return "Car trailer";
                case 4: return "Van";
                case 5: return "Small truck";
                case 6: return "Long Truck";
                case 7: return "Lorry trailer"; //Lorry with Trailer
                case 8: return "Lorry";
                case 9: return "Bus";
            }
            return "NC";
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Each line must have at least 12 tab-separated fields, and fields 0 and 8 must be
            // integers, or Parse or the indexer throws and the whole click aborts.
            string[] camLines = System.IO.File.ReadAllLines(@"e:\08_selea_test.csv");

            List<Cam> cams = new List<Cam>();

            foreach (String line in camLines)
            {
                String[] tokens = line.Split('\t');
                Cam cam = new Cam() { Lane = Int32.Parse(tokens[0]) - 2930, Plate = tokens[6], Stamp = long.Parse(tokens[8]), Kind = tokens[11], Time = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(tokens[8])).ToLocalTime().DateTime };
                cams.Add(cam);
            }

            // Sorting by stamp matters later: FindAll keeps list order, so the per-lane lists are
            // in time order and neighbouring items give real spacings.
            cams.Sort((a, b) => a.Stamp.CompareTo(b.Stamp));

            List<Loop> loops = new List<Loop>();

            string[] loopLines = System.IO.File.ReadAllLines(@"e:\08_famas_test.csv");

            foreach (String line in loopLines)
            {
                String[] tokens = line.Split('\t');
                // Lines whose second field is exactly "0" are dropped before any other field is
                // parsed, so they need not hold valid numbers.
                if (tokens[1] != "0")
                {
                    Loop loop = new Loop() { Lane = Int32.Parse(tokens[3]) - 2930, Stamp = long.Parse(tokens[5]), Kind = LoopClassToString(Int32.Parse(tokens[6])), Time = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(tokens[5])).ToLocalTime().DateTime, Speed = Int32.Parse(tokens[7]) };
                    loops.Add(loop);
                }

            }

            loops.Sort((a, b) => a.Stamp.CompareTo(b.Stamp));

            // Rows are lanes 0 to 3 after the offset and columns are local hours 0 to 23; a loop
            // read with any other lane throws IndexOutOfRangeException in the loop below.
            int[,] loopCounts = new int[4, 24];


            loops.ForEach((l) =>
            {
                loopCounts[l.Lane, l.Time.Hour]++;
                if (l.Lane == 0) System.Diagnostics.Debug.WriteLine(String.Format("{0}", l.Time));
            });

            for (int i = 0; i < 24; i++)
            {
                // Prints one row per hour with the counts for lanes 0, 1 and 3 only; lane 2 is
                // counted but not printed.
                System.Diagnostics.Debug.WriteLine(String.Format("{0}\t{1}\t{2}\t{3}", i, loopCounts[0, i], loopCounts[1, i], loopCounts[3, i]));
            }




            // FindAll builds a new list holding the same Cam objects, so the Headway and Gap set
            // here are visible through cams as well.
            List<Cam> cam1 = cams.FindAll(c => c.Lane == 1);

            for (int i = 0; i < cam1.Count; i++)
            {
                // Example: stamps 1000, 1800 and 3000 give Headway 800, 1200, 0 and Gap 0, 800,
                // 1200. So 0 can also mean an end of the list, not only zero spacing.
                cam1[i].Headway = (i < cam1.Count - 1) ? (cam1[i + 1].Stamp - cam1[i].Stamp) : 0;
                cam1[i].Gap = (i > 0) ? (cam1[i].Stamp - cam1[i - 1].Stamp) : 0;
            }

            List<Cam> cam3 = cams.FindAll(c => c.Lane == 3);

            for (int i = 0; i < cam3.Count; i++)
            {
                cam3[i].Headway = (i < cam3.Count - 1) ? (cam3[i + 1].Stamp - cam3[i].Stamp) : 0;
                cam3[i].Gap = (i > 0) ? (cam3[i].Stamp - cam3[i - 1].Stamp) : 0;
            }

            List<Loop> loop1 = loops.FindAll(c => c.Lane == 1);

            for (int i = 0; i < loop1.Count; i++)
            {
                loop1[i].Headway = (i < loop1.Count - 1) ? (loop1[i + 1].Stamp - loop1[i].Stamp) : 0;
                loop1[i].Gap = (i > 0) ? (loop1[i].Stamp - loop1[i - 1].Stamp) : 0;
            }

            List<Loop> loop3 = loops.FindAll(c => c.Lane == 3);

            for (int i = 0; i < loop3.Count; i++)
            {
                loop3[i].Headway = (i < loop3.Count - 1) ? (loop3[i + 1].Stamp - loop3[i].Stamp) : 0;
                loop3[i].Gap = (i > 0) ? (loop3[i].Stamp - loop3[i - 1].Stamp) : 0;
            }

            // LINQ Count with a predicate walks the whole list once per call, so each lane total
            // here is a separate pass.
            int loopsCount = loops.Count;
            int loops0 = loops.Count(c => c.Lane == 0);
            int loops1 = loops.Count(c => c.Lane == 1);
            int loops3 = loops.Count(c => c.Lane == 3);
            int camsCount = cams.Count;
            int cams1 = cams.Count(c => c.Lane == 1);
            int cams3 = cams.Count(c => c.Lane == 3);
            System.Diagnostics.Debug.WriteLine(String.Format("Total loops:\t{0}\tLane 0:\t{1}\tLane 1:\t{2}\tLane 3:\t{3}", loopsCount, loops0, loops1, loops3));
            System.Diagnostics.Debug.WriteLine(String.Format("Total Cams:\t{0}\t\t\t\t\tLane 1:\t{1}\tLane 3:\t{2}", camsCount, cams1, cams3));

            int lane = 1;
            int hour = 4;

            System.Diagnostics.Debug.WriteLine(String.Format("TEST LANE {0}HOUR {1}", lane, hour));


            // Hour is compared against local Time, so a read counts under the hour of the
            // machine's time zone, not UTC.
            List<Cam> cc = cams.FindAll(c => c.Lane == lane && c.Time.Hour == hour);
            List<Loop> ll = loops.FindAll(c => c.Lane == lane && c.Time.Hour == hour);
            // Average throws on an empty sequence, so an hour with no loop reads reports 0
            // instead.
            double ave = ll.Count > 0 ? ll.Average(c => c.Speed) : 0;
            System.Diagnostics.Debug.WriteLine(String.Format("Cams: {0}\tLoops: {1}\t{2}", cc.Count, ll.Count, ave));


            for (int i = 0; i < 24; i++)
            {
                // Each hour rescans both full lists four times; with 24 hours that is 96 FindAll
                // passes over the data.
                List<Cam> c1 = cams.FindAll(c => c.Lane == 1 && c.Time.Hour == i);
                List<Loop> l1 = loops.FindAll(c => c.Lane == 1 && c.Time.Hour == i);
                List<Cam> c3 = cams.FindAll(c => c.Lane == 3 && c.Time.Hour == i);
                List<Loop> l3 = loops.FindAll(c => c.Lane == 3 && c.Time.Hour == i);

                // An hour is printed only when both lanes have loop reads; camera counts may still
                // be 0, and hours lacking loop data in either lane are skipped entirely.
                if (l1.Count > 0 && l3.Count > 0)
                {
                    double ave1 = l1.Average(c => c.Speed);
                    double ave3 = l3.Average(c => c.Speed);
                    System.Diagnostics.Debug.WriteLine(String.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", i, l1.Count, c1.Count, ave1, l3.Count, c3.Count, ave3));
                }
            }

            
        }
    }
}
