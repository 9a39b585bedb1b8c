/*
 * Pairs a variable type with a 16-bit unsigned size, both set once through the constructor.
 */
namespace Velledex.CCS.Common.Data
{
    public class ParameterTypeAndSize
    {
        public VariableTypeEnum Type { get; private set; }

        public ushort Size { get; private set; }


        public ParameterTypeAndSize(VariableTypeEnum type, ushort size)
        {
            Type = type;
            Size = size;
        }
    }
}
