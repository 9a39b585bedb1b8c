/*
 * Keeps named latency calculators in a concurrent dictionary and creates each one on first
 * request. It merges their snapshots into a caller-owned per-name total, so several collections
 * can be folded into one dictionary.
 */
using System.Collections.Concurrent;

namespace Velledex.CCS.Diagnostics
{
    public class LatencyCalculatorCollection
    {
        public string Id { get { return m_id; } }

        private readonly string m_id;

        public LatencyCalculatorCollection(string id)
        {
            m_id = id;
            
        }

        private readonly ConcurrentDictionary<string, LatencyCalculator> m_collection = new ConcurrentDictionary<string, LatencyCalculator>();

        public LatencyCalculator GetLatencyCalculator(string nameofCalculator)
        {
            LatencyCalculator calc = null;
            // A name seen for the first time gets a new calculator. Later calls return the stored
            // one.
            if (m_collection.TryGetValue(nameofCalculator, out calc) == false)
            {
                calc = new LatencyCalculator(nameofCalculator);
                m_collection.TryAdd(nameofCalculator, calc );
            }

            return calc;
        }

        public void Reset()
        {
            m_collection.Clear();
        }

        public void Merge(ConcurrentDictionary<string, LatencyCalculation> perCalculatorTotal)
        {
            foreach (var item in m_collection)
            {
                // A missing key is seeded with this calculator's snapshot. An existing key has the
                // snapshot added to it: for example, 2 items over 1 s plus 3 items over 2 s gives
                // 5 items over 3 s.
                perCalculatorTotal.AddOrUpdate(
                    item.Key,
                    item.Value.GetCalculation(),
                    (a_nameOfStat, a_item) =>
                    {
                        a_item += item.Value.GetCalculation();
                        return a_item;
                    });
            }           
        }       
    }
}
