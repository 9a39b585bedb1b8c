/*
 * Wraps a fixed integer count that can be summed with + and printed as a rate over an elapsed
 * time.
 */
using System;

namespace Velledex.CCS.Diagnostics
{
  public class AccumulatorCalculation
  {
    private readonly int current;

    public int Current
    {
      get { return current; }
    }

    public AccumulatorCalculation(int value)
    {
      current = value;
    }

    public static AccumulatorCalculation operator +(AccumulatorCalculation left, AccumulatorCalculation right)
    {
      return new AccumulatorCalculation(left.Current + right.Current);
    }

    public String GetPrintableCalculation(TimeSpan totalTime)
    {
      double rate = Current / totalTime.TotalSeconds;
      string unit = "sec";

      // Each step up in unit happens only while the rate is below one; for example 30 over 3600
      // seconds is 0.0083/sec, then 0.5/min, then 30/hour.
      if (rate < 1)
      {
        rate *= 60;
        unit = "min";

        if (rate < 1)
        {
          rate *= 60;
          unit = "hour";

          if (rate < 1)
          {
            rate *= 24;
            unit = "day";
          }
        }
      }

      return String.Format("{0}/{1}", rate, unit);
    }
  }

}
