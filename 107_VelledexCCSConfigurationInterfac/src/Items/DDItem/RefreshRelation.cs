/*
 * A NonValueItem that holds just the name passed to its base constructor.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class RefreshRelation : NonValueItem
    {
        public RefreshRelation(string name) : base(name)
        {
        }
    }
}
