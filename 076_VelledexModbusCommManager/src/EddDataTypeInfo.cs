namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// EddDataTypeInfo is a structure that describes EDD types and their physical size.
    /// </summary>
    public struct EddDataTypeInfo
    {
        /// <summary>
        /// Refers to EDD spec.
        /// </summary>
        public EddVariableType EddDataType;

        /// <summary>
        /// physical size of data
        /// </summary>
        public int Size;
    }
}
