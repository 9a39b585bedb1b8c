/*
 * Wraps a VariantXP as an unsigned 64-bit argument. GetULONGLONG and SetULONGLONG both go through
 * the variant's VtUint64 member, and the base class records the ULONGLONG type.
 */
namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public class WrapperULONGLONGArgumentClass
        : WrapperValueArgumentClass

            , IWrapperULONGLONGArgument
            , WrapperULONGLONGArgument
    {
        private readonly EddWrapperXProto.VariantXP _value;

        /// <summary>
        /// FromType creates this argument for ULONGLONG rows.
        /// </summary>
        internal WrapperULONGLONGArgumentClass(EddWrapperXProto.VariantXP value)
            : base(WrapperArgumentTypeEnumerations.WrapperArgumentTypeULONGLONG)
        {
            _value = value;
        }

        public ulong GetULONGLONG()
        {
            return _value.VtUint64;
        }

        public void SetULONGLONG(ulong value)
        {
            _value.VtUint64 = value;
        }
    }
}
