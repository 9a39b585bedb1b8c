/*
 * Declares two enums whose upper-case members are aliases with the same values, and a COM-imported
 * class whose methods have no managed body and are called through the runtime by dispatch ID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public enum BlockEnumType
    {
        Resource,
        Transducer,
        Function,

        // Other spellings of the members above.
        FUNCTION = Function,
        RESOURCE = Resource,
        TRANSDUCER = Transducer,
    }

    public enum AxisScalingEnumerations
    {
        Linear,
        Log,

        // Other spellings of the members above.
        SCALE_LINEAR = Linear,
        SCALE_LOGARITHMIC = Log,
    }

    /// <summary>
    /// ComImport with this Guid means the runtime creates the object through COM rather than
    /// running managed code.
    /// </summary>
    [ComImport()]
    [Guid("88C975E2-4F19-406F-91F0-8030746311E0")]
    [ClassInterface(ClassInterfaceType.None)]
    public class BlockReferenceClass : IBlockReference, BlockReference
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void GetBlockReferenceKeys(out uint nBlockIndex, [Out] out BlockEnumType type);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void GetBlockCharacteristicsRow([In] CharRecordMember membertype, [MarshalAs(UnmanagedType.Struct)] out object value);
    }
}
