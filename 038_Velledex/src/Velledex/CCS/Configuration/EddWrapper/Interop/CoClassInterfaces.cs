/*
 * Gives each interface of the engine's type library a caller-facing name by deriving an empty
 * interface from it, so every member comes from the base. There are two groups. The first group is
 * marked for COM import with a coclass and can be created. The second group is plain managed
 * interfaces that only rename their base. The 64-bit and variant argument kinds also share
 * WrapperValueArgument as a common base, and that base is itself a plain managed interface.
 */
using System.Runtime.InteropServices;
using Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    // The coclass interfaces of the engine's type library: each is the interface callers hold, over
    // its I* base, as a type-library import declares them. Where the base is a COM interface the
    // coclass interface carries the same IID. The argument kinds are value arguments too: callers
    // hand a variant or 64-bit argument on where a WrapperValueArgument is expected.

    [ComImport]
    [Guid("89C9349A-0C22-4C95-B6E0-EB8F8ABF0FA6")]
    [CoClass(typeof(BlockReferenceClass))]
    public interface BlockReference : IBlockReference
    {
    }

    [ComImport]
    [Guid("99F6B07E-61A0-44C9-98C6-E8F8200BFBE5")]
    [CoClass(typeof(BlockReferenceListClass))]
    public interface BlockReferenceList : IBlockReferenceList
    {
    }

    [ComImport]
    [Guid("A8729FC7-C251-4006-978E-422585CB8051")]
    [CoClass(typeof(WrapperAttributeResponseClass))]
    public interface WrapperAttributeResponse : IWrapperAttributeResponse
    {
    }

    [ComImport]
    [Guid("F7FA1F57-5132-41BF-87C6-6DD5B5432BC5")]
    [CoClass(typeof(WrapperDefaultValueClass))]
    public interface WrapperDefaultValue : IWrapperDefaultValue
    {
    }

    [ComImport]
    [Guid("68440AE3-004F-421C-9D74-156F5F9DB340")]
    [CoClass(typeof(WrapperDefaultValuesClass))]
    public interface WrapperDefaultValues : IWrapperDefaultValues
    {
    }

    /// <summary>
    /// With WrapperValueArgument as a second base, any reference of this type converts implicitly
    /// to WrapperValueArgument. WrapperULONGLONGArgument and WrapperVariantArgument below do the
    /// same.
    /// </summary>
    [ComImport]
    [Guid("ECEAADC0-BCB1-44FF-9BD0-85E761E6F708")]
    [CoClass(typeof(WrapperLONGLONGArgumentClass))]
    public interface WrapperLONGLONGArgument : IWrapperLONGLONGArgument, WrapperValueArgument
    {
    }

    [ComImport]
    [Guid("1F3B03B4-D885-41E9-9EAA-E8471C6C9A23")]
    [CoClass(typeof(WrapperULONGLONGArgumentClass))]
    public interface WrapperULONGLONGArgument : IWrapperULONGLONGArgument, WrapperValueArgument
    {
    }

    [ComImport]
    [Guid("4A4D51EF-0519-452B-9350-78202BEA3BC0")]
    [CoClass(typeof(WrapperReferenceListClass))]
    public interface WrapperReferenceList : IWrapperReferenceList
    {
    }

    [ComImport]
    [Guid("72B7F3CB-ABBA-4BD5-ABF8-8D99DC9F4FD1")]
    [CoClass(typeof(WrapperVectorClass))]
    public interface WrapperVector : IWrapperVector
    {
    }

    [ComImport]
    [Guid("44231E0B-6744-445C-BA60-1F0DB8B4CE8A")]
    [CoClass(typeof(WrapperVectorsClass))]
    public interface WrapperVectors : IWrapperVectors
    {
    }

    /// <summary>
    /// This interface and every one after it lack ComImport, Guid and CoClass, so new cannot be
    /// applied to them. An instance must come from a class that implements them.
    /// </summary>
    public interface WrapperArgument : IWrapperArgument
    {
    }

    public interface WrapperValueArgument : IWrapperValueArgument
    {
    }

    public interface WrapperVariantArgument : IWrapperVariantArgument, WrapperValueArgument
    {
    }

    public interface WrapperReference : IWrapperReference
    {
    }

    public interface WrapperMethodAsyncResult : IWrapperMethodAsynchResult
    {
    }

    public interface WrapperCommandList : ICommandList
    {
    }

    public interface WrapperCommandListElement : ICommandListElement
    {
    }

    public interface WrapperHartCommandTransaction : IHartCommandTransaction
    {
    }

    public interface WrapperImageData : IWrapperImageData
    {
    }

    public interface WrapperBuiltinArgumentList : IWrapperBuiltinArgumentList
    {
    }

    public interface WrapperBuiltinReferenceArgument : IWrapperBuiltinReferenceArgument
    {
    }

    public interface WrapperBuiltinUIResponseArgument : IWrapperBuiltinUIResponseArgument
    {
    }

    /// <summary>
    /// Like the other builtin argument types above, this adds no members and only renames its base.
    /// </summary>
    public interface WrapperBuiltinUIResponseCallback : IWrapperBuiltinUIResponseCallback
    {
    }
}
