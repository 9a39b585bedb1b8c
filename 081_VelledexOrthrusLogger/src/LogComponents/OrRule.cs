/*
 * Combines two rules so an entry passes when either allows it. Rule2 is consulted only when Rule1
 * refuses, and ToString joins both with ||.
 */
namespace Velledex.Orthrus.Logger.LogComponents
{
    public class OrRule : IOrthrusLoggingRule
    {
        public OrRule(IOrthrusLoggingRule rule1, IOrthrusLoggingRule rule2)
        {
            this.Rule1 = rule1;
            this.Rule2 = rule2;
        }

        public IOrthrusLoggingRule Rule1 { get; set; }

        public IOrthrusLoggingRule Rule2 { get; set; }

        public override string ToString()
        {
            return $"{this.Rule1} || {this.Rule2}";
        }

        public bool ShouldAllow(OrthrusLogEntry entry)
        {
            return this.Rule1.ShouldAllow(entry) || this.Rule2.ShouldAllow(entry);
        }

    }
}
