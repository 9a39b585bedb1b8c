/*
 * Abstract base that requires derived accumulators to implement reset and printable diagnostics.
 */
using System;

namespace Velledex.CCS.Diagnostics
{
  public abstract class CustomAccumulator
  {

    public abstract void Reset();

    public abstract String GetPrintableDiagnostics();

  }
}
