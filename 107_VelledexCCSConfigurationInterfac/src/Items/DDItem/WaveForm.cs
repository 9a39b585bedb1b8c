/*
 * A NonValueItem whose only data is the name given to its base.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class WaveForm : NonValueItem
    {
        public WaveForm(string name) : base(name)
        {
        }
    }
}
