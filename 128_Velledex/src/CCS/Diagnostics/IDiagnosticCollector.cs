/*
 * Declares the contract for collecting diagnostics: callers record typed events by name, register
 * accumulators and handlers, reset state per id or in full, and read a printable summary.
 */
using System;
namespace Velledex.CCS.Diagnostics
{
    public interface IDiagnosticCollector
    {
        void AddCustomAccumulator<TTypeOfAccumulator>(Func<TTypeOfAccumulator> factory) where TTypeOfAccumulator : CustomAccumulator;
        /// <summary>
        /// The handler delegate receives the concrete DiagnosticCollector, not this interface.
        /// </summary>
        void AddHandler<TEvent>(Func<string, DiagnosticEvent, DiagnosticCollector, bool> handler) where TEvent : DiagnosticEvent;
        string GetPrintableDiagnostics();
        void Record<TEvent>(string name, TEvent eventToRecord) where TEvent : DiagnosticEvent;
        void Reset();
        void ResetAccumulators(string id);
        void ResetCustomAccumulators(string id);
        void ResetLatencyCalculators(string id);
        void ResetStatisticsCollection(string id);
    }
}
