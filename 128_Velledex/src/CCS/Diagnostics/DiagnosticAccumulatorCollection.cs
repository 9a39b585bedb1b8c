/*
 * Keeps named counters in a concurrent dictionary and creates one the first time its name is
 * requested. Merge adds each counter's current value into a shared dictionary of
 * AccumulatorCalculation totals. Reset drops every counter, so later requests start new ones at
 * zero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Velledex.CCS.Diagnostics
{
  public class DiagnosticAccumulatorCollection
  {
    private readonly string id;
    private readonly ConcurrentDictionary<String, DiagnosticAccumulator> accumulators = new ConcurrentDictionary<string, DiagnosticAccumulator>();

    public string Id { get { return id; } }

    public DiagnosticAccumulatorCollection(string id)
    {
      this.id = id;
    }

    public DiagnosticAccumulator GetAccumulator(String nameOfAccumulator)
    {
      DiagnosticAccumulator accumulator;

      if (!accumulators.TryGetValue(nameOfAccumulator, out accumulator))
      {
        accumulator = new DiagnosticAccumulator(nameOfAccumulator);
        accumulators.TryAdd(nameOfAccumulator, accumulator);
      }

      return accumulator;
    }

    public void Merge(ConcurrentDictionary<string, AccumulatorCalculation> collection)
    {
      foreach (KeyValuePair<string, DiagnosticAccumulator> accumulator in accumulators)
      {
        // A key that is not yet present gets the counter's value. An existing entry is summed with
        // it, so 5 plus a counter at 3 becomes 8.
        collection.AddOrUpdate(accumulator.Key, new AccumulatorCalculation(accumulator.Value.Current), (key, existing) => existing + new AccumulatorCalculation(accumulator.Value.Current));
      }
    }

    public void Reset()
    {
      // Accumulators that callers still hold stay usable but are no longer included by Merge.
      accumulators.Clear();
    }
  }

}
