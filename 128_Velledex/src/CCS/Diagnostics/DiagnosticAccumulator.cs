/*
 * Named counter that starts at zero, grows by one per Increment call and prints its id and count
 * as one line.
 */
using System;

namespace Velledex.CCS.Diagnostics
{
  public class DiagnosticAccumulator
  {
    private readonly String id;
    private int current;

    public String Id { get { return id; } }

    public int Current
    {
      get { return current; }
      private set { current = value; }
    }

    public DiagnosticAccumulator(String id)
    {
      this.id = id;
      this.Current = 0;
    }

    public void Increment()
    {
      Current += 1;
    }

    public String GetPrintableDiagnostics()
    {
      // For id "hits" with count 3 this yields "Accumulator [hits] - 3".
      return String.Format("Accumulator [{0}] - {1}", Id, Current);
    }
  }

}
