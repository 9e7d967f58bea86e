/*
 * Measures repeated timed sections: each Start/Stop pair resumes and pauses one Stopwatch, so its
 * elapsed time is the sum of all sections. Count tracks how many sections were started and Stop
 * records the longest single section; GetFullReport puts count, total seconds, sections per second
 * and the longest section on one line.
 */
using System;
using System.Diagnostics;

namespace BrisaVo.App.Tools.Logs
{
    //example:
    //     TrackPoint monitor = new TrackPoint();
    //
    //     monitor.Start();
    //     Thread.Sleep(100);
    //     monitor.Stop();
    //
    //     monitor.Start();
    //     Thread.Sleep(110);
    //     monitor.Stop();
    //
    //     System.Console.WriteLine(monitor.GetFullReport());
    //
    //     Output: Count = 2; Elapsed = 0,2113493 s; PerSecond = 9,4639673455176; Max = 0,101344
    //
    //for more precise results pre-run is required
    public class TrackPoint
    {       

      public int Count { get; private set; }

      private readonly Stopwatch _stopwatch = new Stopwatch();
        private long _lastTicks;
        private long _max;


        public void Start()
        {          
            // Count rises on Start, so a section that is started but never stopped is still
            // counted.
            Count++;
            _stopwatch.Start();
        }

        public void Stop()
        {
            _stopwatch.Stop();

            // The stopwatch keeps summing across pairs, so the latest section is the total now
            // minus the total at the previous Stop; totals of 1000 and then 2100 ticks give a
            // section of 1100.
            var section = _stopwatch.ElapsedTicks - _lastTicks;
            if (section > _max)
            _max = section;
            _lastTicks = _stopwatch.ElapsedTicks;

        }

        public double GetCountPerSecond()
        {
            var seconds = _stopwatch.Elapsed.TotalSeconds;
            // The division is in double, so with no elapsed time it gives NaN or infinity instead
            // of throwing.
            return Count / seconds;
        }

        public string GetFullReport()
        {

            var maxSec = TimeSpan.FromTicks(_max).TotalSeconds;

            return string.Format("Count={0:###,###,###,##0} Elapsed={1:#0.0000}s PerSecond={2:#0.00} Max={3:#0.0000}",
                    Count, _stopwatch.Elapsed.TotalSeconds, GetCountPerSecond(), maxSec);

        }

        public void Reset()
        {
            Count = 0;
            _lastTicks = 0;
            _stopwatch.Reset();
        }
    }
}
