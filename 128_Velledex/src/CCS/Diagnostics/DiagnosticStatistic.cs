/*
 * Abstract base for named statistics that can be merged pairwise and reduced to a calculated
 * result, given a total item count.
 */
namespace Velledex.CCS.Diagnostics
{
    public abstract class DiagnosticStatistic
    {
        public string Id { get { return m_id; } }
        private readonly string m_id;

        protected DiagnosticStatistic(string id)
        {
            m_id = id;
        }
        
        public abstract DiagnosticStatistic CombineWith(DiagnosticStatistic item);

        public abstract object GetCalculation(int totalItems);
    }
}
