/*
 * Accumulates a running count and a summed duration of processed items under a lock, and returns a
 * LatencyCalculation snapshot of both totals on request.
 */
using System;

namespace Velledex.CCS.Diagnostics
{
    public class LatencyCalculator
    {
        public string Id { get { return m_id; } }
        private readonly string m_id;

        private int m_currentTotal;
        private TimeSpan m_currentAmountOfTime;

        private readonly object m_Lock = new object();

        public LatencyCalculator(string id)
        {
            m_id = id;
            m_currentTotal = 0;
            m_currentAmountOfTime = new TimeSpan(0, 0, 0);
        }

        public void Add(TimeSpan processTime)
        {
            lock (m_Lock)
            {
                // Count and time are updated together inside the lock, so each Add contributes
                // exactly one item and its time.
                m_currentTotal++;
                m_currentAmountOfTime += processTime;
            }
        }

        public LatencyCalculation GetCalculation()
        {
            return new LatencyCalculation(m_currentTotal, m_currentAmountOfTime);
        }
    }
}
