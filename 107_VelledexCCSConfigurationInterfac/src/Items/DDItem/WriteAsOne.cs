/*
 * A NonValueItem that holds just the name passed to its base constructor.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class WriteAsOne : NonValueItem
    {
        public WriteAsOne(string name) : base(name)
        {
        }
    }
}
