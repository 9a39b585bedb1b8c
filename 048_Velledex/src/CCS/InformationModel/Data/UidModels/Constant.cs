/*
 * Holds one value of any type, including null, set once at construction.
 */
namespace Velledex.CCS.InformationModel.Data.UidModels
{
    public class Constant : IXyValue
    {
        public Constant(object value)
        {
            this.Value = value;
        }

        public object Value { get; private set; }
    }
}
