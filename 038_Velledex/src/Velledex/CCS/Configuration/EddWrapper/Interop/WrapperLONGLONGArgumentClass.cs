/*
 * Wraps a VariantXP as a signed 64-bit argument. GetLONGLONG and SetLONGLONG both go through the
 * variant's VtInt64 member, and the base class records the LONGLONG type.
 */
namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public class WrapperLONGLONGArgumentClass
        : WrapperValueArgumentClass

        , IWrapperLONGLONGArgument
        , WrapperLONGLONGArgument
    {
        private readonly EddWrapperXProto.VariantXP _value;

        /// <summary>
        /// FromType creates this argument for LONGLONG rows.
        /// </summary>
        internal WrapperLONGLONGArgumentClass(EddWrapperXProto.VariantXP value)
            : base(WrapperArgumentTypeEnumerations.WrapperArgumentTypeLONGLONG)
        {
            _value = value;
        }

        public long GetLONGLONG()
        {
            return _value.VtInt64;
        }

        public void SetLONGLONG(long value)
        {
            _value.VtInt64 = value;
        }
    }
}
