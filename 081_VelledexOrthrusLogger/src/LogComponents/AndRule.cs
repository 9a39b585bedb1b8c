/*
 * Combines two rules so an entry passes only when both allow it. Rule2 is not consulted once Rule1
 * refuses, and ToString shows both joined by &&.
 */
namespace Velledex.Orthrus.Logger.LogComponents
{
    public class AndRule : IOrthrusLoggingRule
    {
        public AndRule(IOrthrusLoggingRule rule1, IOrthrusLoggingRule rule2)
        {
            this.Rule1 = rule1;
            this.Rule2 = rule2;
        }

        public IOrthrusLoggingRule Rule1 { get; set; }

        public IOrthrusLoggingRule Rule2 { get; set; }

        public override string ToString()
        {
            return $"{this.Rule1} && {this.Rule2}";
        }

        public bool ShouldAllow(OrthrusLogEntry entry)
        {
            return this.Rule1.ShouldAllow(entry) && this.Rule2.ShouldAllow(entry);
        }
    }
}
