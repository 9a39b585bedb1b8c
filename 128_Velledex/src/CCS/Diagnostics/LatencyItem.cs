/*
 * Times a single operation. Start records the UTC wall-clock start and runs a stopwatch, and Stop
 * halts the stopwatch. The end time is the recorded start plus the measured elapsed time. Reading
 * any time before Start throws InvalidOperationException.
 */
using System;
using System.Diagnostics;

namespace Velledex.CCS.Diagnostics
{
    public class LatencyItem
    {
        public void Start()
        {
            m_started = true;
            m_startTime = DateTime.UtcNow;
            m_stopwatch.Start();
        }

        public DateTime StartTime { get
            {
                if (m_started == false)
                    throw new InvalidOperationException("LatencyItem has not been started");

                return m_startTime;
            } }

        public TimeSpan Elapsed { get
            {
                if (m_started == false)
                    throw new InvalidOperationException("LatencyItem has not been started");

                // Before Stop this value keeps growing. After Stop it stays fixed.
                return m_stopwatch.Elapsed;
            } }

        public void Stop()
        {
            m_stopwatch.Stop();
        }

        public DateTime GetEndTime()
        {
            if (m_started == false)
                throw new InvalidOperationException("LatencyItem has not been started");

            // The end time comes from the stopwatch instead of a second clock reading, so the end
            // minus the start always equals Elapsed.
            return StartTime + Elapsed;
        }

        private DateTime m_startTime;
        private bool m_started = false;

        private Stopwatch m_stopwatch = new Stopwatch();
    }

}
