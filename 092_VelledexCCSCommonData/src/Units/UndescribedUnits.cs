/*
 * Wraps a raw unsigned unit value that is fixed at construction.
 */
namespace Velledex.CCS.Common.Data.Units
{
    public class UndescribedUnits
    {
        public uint Value { get; private set; }

        public UndescribedUnits(uint value)
        {
            Value = value;
        }
    }
}
