/*
 * Collects diagnostics under string ids and prints them as one report. Events go through Record,
 * which passes each event to a handler registered for its exact type; handlers get this collector
 * and can fetch or create accumulators, latency calculators, statistics and custom accumulators.
 * All stores are concurrent dictionaries that fill lazily when something asks for an id or name.
 * GetPrintableDiagnostics merges every store into a text report, and Reset clears the values but
 * keeps the registrations. A static Current instance lets code record events without holding a
 * reference.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Diagnostics
{
    public class DiagnosticCollector : IDiagnosticCollector
    {
        /// <summary>
        /// Marks the start of the reporting window. It is set at construction and again by Reset,
        /// so the printed elapsed time covers the span since the last reset.
        /// </summary>
        private DateTime _startTime = DateTime.UtcNow;
        private readonly ConcurrentDictionary<string, DiagnosticAccumulatorCollection> _accumulators = new ConcurrentDictionary<string, DiagnosticAccumulatorCollection>();
        private readonly ConcurrentDictionary<string, LatencyCalculatorCollection> _calculatorCollections = new ConcurrentDictionary<string, LatencyCalculatorCollection>();
        private readonly ConcurrentDictionary<string, DiagnosticStatisticsCollection> _statisticCollections = new ConcurrentDictionary<string, DiagnosticStatisticsCollection>();
        /// <summary>
        /// Holds one handler per event type, keyed by the exact type argument given to AddHandler
        /// and Record.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Func<string, DiagnosticEvent, DiagnosticCollector, bool>> _handlers = new ConcurrentDictionary<Type, Func<string, DiagnosticEvent, DiagnosticCollector, bool>>();
        /// <summary>
        /// Holds the factories for custom accumulators, keyed by type. The instances they create
        /// are stored by name in _customAccumulations.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Func<CustomAccumulator>> _customAccumulators = new ConcurrentDictionary<Type, Func<CustomAccumulator>>();
        private readonly ConcurrentDictionary<string, CustomAccumulator> _customAccumulations = new ConcurrentDictionary<string, CustomAccumulator>();

        /// <summary>
        /// Holds one process-wide instance shared by all callers. It stays null until the host
        /// assigns it.
        /// </summary>
        private static IDiagnosticCollector _current;
        public static IDiagnosticCollector Current
        {
            get
            {
                return _current;
            }
            set
            {
                _current = value;
            }
        }

        public static void StaticRecord<TEvent>(string name, TEvent eventToRecord) where TEvent : DiagnosticEvent
        {
            // When no Current collector is set, the event is dropped without error.
            if (Current != null)
            {
                Current.Record(name, eventToRecord);
            }
        }

        public string GetPrintableDiagnostics()
        {
            var builder = new StringBuilder();

            var delta = DateTime.UtcNow - _startTime;

            // Each kind of collection gets its own fresh dictionary. Every collection merges into
            // it, so the report has one line per key in that dictionary, not one line per id.
            var accumulatorCalculations = new ConcurrentDictionary<string, AccumulatorCalculation>();
            var calculatorCalculations = new ConcurrentDictionary<string, LatencyCalculation>();
            var statisticCalculations = new ConcurrentDictionary<string, StatisticCalculation>();

            foreach (var accumulator in _accumulators.Values)
            {
                accumulator.Merge(accumulatorCalculations);
            }

            foreach (var calculator in _calculatorCollections.Values)
            {
                calculator.Merge(calculatorCalculations);
            }

            foreach (var statistic in _statisticCollections.Values)
            {
                statistic.Merge(statisticCalculations);
            }

            foreach (var calculation in accumulatorCalculations)
            {
                // Accumulator results also get the elapsed span, which the other kinds do not.
                builder.AppendLine("Total for [" + calculation.Key + "] = " + calculation.Value.GetPrintableCalculation(delta));
            }

            foreach (var calculation in calculatorCalculations)
            {
                builder.AppendLine("Total for [" + calculation.Key + "] = " + calculation.Value.GetPrintableCalculation());
            }

            foreach (var calculation in statisticCalculations)
            {
                builder.AppendLine("Total for [" + calculation.Key + "] = " + calculation.Value.GetPrintableCalculation());
            }

            foreach (var customAccumulator in _customAccumulations)
            {
                // A custom accumulator that returns null still prints, as a blank line.
                builder.AppendLine(customAccumulator.Value.GetPrintableDiagnostics() ?? string.Empty);
            }

            // Sections always come in this order: accumulators, latency calculators, statistics,
            // custom accumulators, then elapsed time.
            builder.AppendLine(string.Format("Elapsed Time = {0}", delta));

            return builder.ToString();
        }

        /// <summary>
        /// Resets the values in every existing object but removes none of them. Handlers and
        /// factories stay registered, so objects obtained earlier keep working.
        /// </summary>
        public void Reset()
        {
            _startTime = DateTime.UtcNow;
            _accumulators.Values.ToList().ForEach(item => item.Reset());
            _calculatorCollections.Values.ToList().ForEach(item => item.Reset());
            _statisticCollections.Values.ToList().ForEach(item => item.Reset());
            _customAccumulations.Values.ToList().ForEach(item => item.Reset());
        }

        public void ResetAccumulators(string id)
        {
            // Keys are unique, so at most one collection matches. An id that has not been used yet
            // does nothing.
            _accumulators.Where(x => x.Key == id).ToList().ForEach(item => item.Value.Reset());
        }

        public void ResetCustomAccumulators(string id)
        {
            _customAccumulations.Where(x => x.Key == id).ToList().ForEach(item => item.Value.Reset());
        }

        public void ResetLatencyCalculators(string id)
        {
            _calculatorCollections.Where(x => x.Key == id).ToList().ForEach(item => item.Value.Reset());
        }

        public void ResetStatisticsCollection(string id)
        {
            _statisticCollections.Where(x => x.Key == id).ToList().ForEach(item => item.Value.Reset());
        }

        public void Record<TEvent>(string name, TEvent eventToRecord) where TEvent : DiagnosticEvent
        {
            // The lookup uses the static type argument TEvent, not the event's runtime type. So a
            // derived event recorded as its base type reaches the base type's handler. Events with
            // no handler are ignored, and the handler's bool result is not used here.
            if (_handlers.TryGetValue(typeof(TEvent), out Func<string, DiagnosticEvent, DiagnosticCollector, bool> handler))
            {
                handler(name, eventToRecord, this);
            }
        }

        public void AddCustomAccumulator<TTypeOfAccumulator>(Func<TTypeOfAccumulator> factory) where TTypeOfAccumulator : CustomAccumulator
        {
            // TryAdd keeps the first factory registered for a type; later registrations for the
            // same type are ignored.
            _customAccumulators.TryAdd(typeof(TTypeOfAccumulator), factory);
        }

        public void AddHandler<TEvent>(Func<string, DiagnosticEvent, DiagnosticCollector, bool> handler) where TEvent : DiagnosticEvent
        {
            // The first handler for an event type wins; later calls with the same type leave it
            // unchanged.
            _handlers.TryAdd(typeof(TEvent), handler);
        }

        public DiagnosticAccumulator GetAccumulator(string id, string nameOfAccumulator)
        {
            return GetAccumulatorCollection(id).GetAccumulator(nameOfAccumulator);
        }

        private DiagnosticAccumulatorCollection GetAccumulatorCollection(string id)
        {
            // Creates the collection for an id the first time it is asked for. Later calls return
            // the stored one.
            if (!_accumulators.TryGetValue(id, out DiagnosticAccumulatorCollection accumulatorCollection))
            {
                accumulatorCollection = new DiagnosticAccumulatorCollection(id);
                _accumulators.TryAdd(id, accumulatorCollection);
            }

            return accumulatorCollection;
        }

        public LatencyCalculator GetLatencyCalculator(string id, string nameofCalculator)
        {
            return GetLatencyCalculatorCollection(id).GetLatencyCalculator(nameofCalculator);
        }

        private LatencyCalculatorCollection GetLatencyCalculatorCollection(string id)
        {
            if (!_calculatorCollections.TryGetValue(id, out LatencyCalculatorCollection calculationCollection))
            {
                calculationCollection = new LatencyCalculatorCollection(id);
                _calculatorCollections.TryAdd(id, calculationCollection);
            }

            return calculationCollection;
        }

        /// <summary>
        /// The adder and calc functions go to the collection's GetStatistics together with the
        /// name.
        /// </summary>
        public DiagnosticStatistic<TType> GetStatistic<TType>(string id, string nameOfStatistic, Func<TType, TType, TType> adderFunction, Func<int, TType, object> calcFunction)
        {
            return GetStatisticCollection(id).GetStatistics(nameOfStatistic, adderFunction, calcFunction);
        }

        private DiagnosticStatisticsCollection GetStatisticCollection(string id)
        {
            if (!_statisticCollections.TryGetValue(id, out DiagnosticStatisticsCollection collection))
            {
                collection = new DiagnosticStatisticsCollection(id);
                _statisticCollections.TryAdd(id, collection);
            }

            return collection;
        }

        public TTypeOfAccumulator GetCustomAccumulator<TTypeOfAccumulator>(string nameOfAccumulator) where TTypeOfAccumulator : CustomAccumulator
        {
            CustomAccumulator result;
            // Custom accumulators are cached by name, so the factory runs only when a name is
            // first requested.
            if (!_customAccumulations.TryGetValue(nameOfAccumulator, out result))
            {
                if (!_customAccumulators.TryGetValue(typeof(TTypeOfAccumulator), out Func<CustomAccumulator> factory))
                {
                    // Fails when no factory was registered for this type with
                    // AddCustomAccumulator.
                    throw new InvalidOperationException(string.Format("Unable to find custom accumulator of type [{0}]", typeof(TTypeOfAccumulator)));
                }
                
                result = factory();
                _customAccumulations.TryAdd(nameOfAccumulator, result);
            }

            // The cached object is cast to the requested type. If the name was first created
            // through a different, unrelated type, the cast throws InvalidCastException.
            return (TTypeOfAccumulator)result;
        }
    }
}
