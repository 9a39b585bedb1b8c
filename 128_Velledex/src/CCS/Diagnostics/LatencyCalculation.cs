/*
 * Immutable snapshot of an item count and a total elapsed time. Snapshots add component-wise and
 * print as the average time per item.
 */
using System;

namespace Velledex.CCS.Diagnostics
{
    public class LatencyCalculation
    {
        public LatencyCalculation(int currentTotal, TimeSpan currentAmountOfTime)
        {
            TotalItems = currentTotal;
            TotalTime = currentAmountOfTime;
        }

        public int TotalItems { get { return m_amountOfItems; } private set { m_amountOfItems = value; } }
        int m_amountOfItems;

        public TimeSpan TotalTime { get { return m_amountOfTime; } private set { m_amountOfTime = value; } }
        TimeSpan m_amountOfTime;

        public static LatencyCalculation operator +(LatencyCalculation left, LatencyCalculation right)
        {
            return new LatencyCalculation(left.TotalItems + right.TotalItems, left.TotalTime + right.TotalTime);
        }

        public string GetPrintableCalculation()
        {
            // With zero items the double division throws no exception. It gives NaN when the time
            // is also zero and infinity otherwise.
            var secondsPerItem = TotalTime.TotalSeconds / TotalItems;

            string units = "sec";

            // Averages under one second switch to milliseconds. For example, 3 items over 0.6 s
            // print as "200 ms", and 3 items over 6 s print as "2 sec".
            if (secondsPerItem < 1)
            {
                secondsPerItem *= 1000;
                units = "ms";
            }

            return string.Format("{0} {1}", secondsPerItem, units);
        }
    }
}
