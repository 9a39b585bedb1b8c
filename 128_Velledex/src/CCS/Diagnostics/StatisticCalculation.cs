/*
 * Pairs a DiagnosticStatistic with the number of items it covers, so calculations can be summed
 * with + and then printed against that count.
 */
namespace Velledex.CCS.Diagnostics
{
    public class StatisticCalculation
    {
        private readonly DiagnosticStatistic _statistic;

        private int _numberOfItems;

        public int TotalItems
        {
            get
            {
                return _numberOfItems;
            }
            set
            {
                _numberOfItems = value;
            }
        }

        public StatisticCalculation(DiagnosticStatistic statistic)
        {
            _statistic = statistic;
            // A new calculation counts as one item; the + operator then overwrites this with the
            // sum.
            TotalItems = 1;
        }

        public DiagnosticStatistic Statistic
        {
            get
            {
                return _statistic;
            }
        }

        /// <summary>
        /// Builds a new calculation from CombineWith and adds the counts: two fresh calculations
        /// give 2, and adding a third gives 3; a null operand throws on its Statistic access.
        /// </summary>
        public static StatisticCalculation operator +(StatisticCalculation left, StatisticCalculation right)
        {
            return new StatisticCalculation(
                left.Statistic.CombineWith(right.Statistic))
            {
                TotalItems = left.TotalItems + right.TotalItems
            };
        }

        public string GetPrintableCalculation()
        {
            // The summed item count is passed to GetCalculation.
            return $"{Statistic.GetCalculation(TotalItems)}";
        }
    }
}
