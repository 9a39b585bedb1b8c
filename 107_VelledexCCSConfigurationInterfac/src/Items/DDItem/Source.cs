/*
 * A NonValueItem whose only data is the name given to its base.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class Source : NonValueItem
    {
        public Source(string name) : base(name)
        {
        }
    }
}
