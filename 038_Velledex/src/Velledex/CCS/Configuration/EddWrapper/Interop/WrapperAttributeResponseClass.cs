namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// The attributes an engine answered for one item: the status of the whole request and one row
    /// per attribute, in the order of the reply.
    /// </summary>
    public class WrapperAttributeResponseClass : WrapperAttributeResponse
    {
        private readonly AttributeRowMember[] _rows;
        private readonly EddWrapperErrorStruct _status;

        internal WrapperAttributeResponseClass(AttributeRowMember[] rows, EddWrapperErrorStruct status)
        {
            _rows = rows;
            _status = status;
        }

        public EddWrapperErrorStruct GetAttributeResponseStatus()
        {
            return _status;
        }

        public uint GetAttributeCount()
        {
            return (uint)_rows.Length;
        }

        public void GetAttributeRow(uint nIndex, out WrapperAttributeEnum attrEnum, out WrapperValueArgument value,
            out EddWrapperErrorStruct erReturn)
        {
            var row = _rows[nIndex];
            attrEnum = row.AttrEnum;
            value = row.Value;
            erReturn = row.Error;
        }
    }

    /// <summary>
    /// One attribute of a reply with its own error; the value is null when the engine sent none.
    /// </summary>
    internal class AttributeRowMember
    {
        public WrapperAttributeEnum AttrEnum { get; }
        public EddWrapperErrorStruct Error { get; }
        public WrapperValueArgument Value { get; }

        public AttributeRowMember(WrapperAttributeEnum attrEnum, EddWrapperErrorStruct error, WrapperValueArgument value)
        {
            AttrEnum = attrEnum;
            Error = error;
            Value = value;
        }
    }
}
