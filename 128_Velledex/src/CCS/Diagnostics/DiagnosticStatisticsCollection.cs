/*
 * Thread-safe set of statistics keyed by name. Callers fetch or create a typed statistic by name
 * and store data into it. Merge folds each statistic, as a StatisticCalculation, into a shared
 * dictionary and sums it with any entry already stored under the same name. Reset empties the set.
 */
using System;
using System.Collections.Concurrent;

namespace Velledex.CCS.Diagnostics
{
    public class DiagnosticStatisticsCollection
    {
        public string Id { get { return m_id; } }

        private readonly string m_id;
        private readonly ConcurrentDictionary<string, DiagnosticStatistic> m_collection = new ConcurrentDictionary<string, DiagnosticStatistic>();

        public DiagnosticStatisticsCollection(string id)
        {
            m_id = id;
        }

        public DiagnosticStatistic<TType> GetStatistics<TType> (string nameOfStatistic, Func<TType, TType, TType> adderFunction, Func<int, TType, object> calcFunction)
        {
            DiagnosticStatistic statistic = null;
            // A name seen for the first time gets a new statistic built from the supplied
            // functions. Later calls ignore the functions passed and return the stored statistic.
            if ( !m_collection.TryGetValue(nameOfStatistic, out statistic))
            {
                statistic = new DiagnosticStatistic<TType>(nameOfStatistic, adderFunction, calcFunction);
                m_collection.TryAdd(nameOfStatistic, statistic);
            }

            // The cast throws if the name was first registered with a different type argument.
            return (DiagnosticStatistic<TType>)statistic;
        }

        /// <summary>
        /// Statistics already handed out stay usable, but they are no longer reached by Merge.
        /// </summary>
        public void Reset()
        {
            m_collection.Clear();
        }

        public void Merge (ConcurrentDictionary<string, StatisticCalculation> collection)
        {
            foreach (var item in m_collection)
            {
                // A missing key is seeded with a calculation of this statistic. An existing key
                // has another calculation added to it through StatisticCalculation's + operator.
                collection.AddOrUpdate(
                    item.Key,
                    new StatisticCalculation(item.Value),
                    (a_nameOfStat, a_item) =>
                    {
                        a_item += new StatisticCalculation(item.Value);
                        return a_item;
                    });
            }      
        }       
    }
}
