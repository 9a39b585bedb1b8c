namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// The default values a template gives, one per referenced item.
    /// </summary>
    public class WrapperDefaultValuesClass : WrapperDefaultValues
    {
        private readonly WrapperDefaultValue[] _values;

        internal WrapperDefaultValuesClass(WrapperDefaultValue[] values)
        {
            _values = values;
        }

        public void GetDefaultValueCount(out uint count)
        {
            count = (uint)_values.Length;
        }

        public void GetDefaultValue(uint Index, out WrapperDefaultValue dv)
        {
            dv = _values[Index];
        }
    }

    /// <summary>
    /// One default value of a template: the item it is for and the value.
    /// </summary>
    public class WrapperDefaultValueClass : WrapperDefaultValue
    {
        private readonly WrapperReference _reference;
        private readonly WrapperValueArgument _value;

        internal WrapperDefaultValueClass(WrapperReference reference, WrapperValueArgument value)
        {
            _reference = reference;
            _value = value;
        }

        public void GetReference(out WrapperReference dvReference)
        {
            dvReference = _reference;
        }

        public void GetValue(out WrapperValueArgument value)
        {
            value = _value;
        }
    }
}
