/*
 * Wraps one TimeValueEnum value, which is set in the constructor and read-only afterwards.
 */
namespace Velledex.CCS.Common.Data.Units
{
    public class TimeValueUnits
    {
        public TimeValueEnum Value { get; private set; }

        public TimeValueUnits(TimeValueEnum value)
        {
            Value = value;
        }
    }
}
