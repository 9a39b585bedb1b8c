/*
 * A NonValueItem that holds just the name passed to its base constructor.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class UnitRelation : NonValueItem
    {
        public UnitRelation(string name) : base(name)
        {
        }
    }
}
