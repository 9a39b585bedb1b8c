/*
 * Typed statistic that holds one value, merges with another instance of the same type through a
 * caller-supplied adder, and reduces its value to a reportable result through a calculation
 * function given a total item count.
 */
using System;

namespace Velledex.CCS.Diagnostics
{
    public class DiagnosticStatistic<TType> : DiagnosticStatistic
    {
        private readonly Func<int, TType, object> m_calcFunction;
        private readonly Func<TType, TType, TType> m_adderFunction;

        public DiagnosticStatistic(string id, Func<TType, TType, TType> adderFunction, Func<int, TType, object> calcFunction) : base(id)
        {
            m_adderFunction = adderFunction;
            m_calcFunction = calcFunction;
        }

        public void Store(TType data)
        {
            Data = data;
        }

        public TType Data { get { return m_data; } private set { m_data = value; } }
        private TType m_data;

        public override DiagnosticStatistic CombineWith(DiagnosticStatistic item)
        {
            // The cast throws InvalidCastException if item was built with a different type
            // argument.
            DiagnosticStatistic<TType> stat = (DiagnosticStatistic<TType>)item;

            TType newData = m_adderFunction(stat.Data, this.Data);
            // Combining returns a new statistic with the same functions, leaving both inputs
            // unchanged.
            var dStat = new DiagnosticStatistic<TType>(Id, m_adderFunction, m_calcFunction);
            dStat.Store(newData);
            return dStat;
        }

        public override object GetCalculation(int totalItems)
        {
            return m_calcFunction(totalItems, this.Data);
        }
    }
}
