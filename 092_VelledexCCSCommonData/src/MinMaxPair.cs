/*
 * Holds a minimum and maximum as untyped objects set once by the constructor, with no check on
 * their order.
 */
namespace Velledex.CCS.Common.Data
{
    public class MinMaxPair
    {
        public object MinValue { get; private set; }
        public object MaxValue { get; private set; }

        public MinMaxPair(object minValue, object maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }
}
