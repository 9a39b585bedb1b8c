/*
 * Declares delegate shapes for functions exposed by native objects, together with two sequential
 * structs that carry such objects across the native boundary as a self pointer plus raw function
 * pointers. Managed code converts a stored function pointer into the matching delegate with
 * Marshal.GetDelegateForFunctionPointer and calls it with self as the first argument.
 */
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using System;
using System.Runtime.InteropServices;

namespace EddWrapperXP.Interop.Proxy.pInvoke.shared.Async
{

    internal delegate void GetArgument(IntPtr self, uint nIndex, out WrapperValueArgumentInterop valueArgumentInterop);


    /// <summary>
    /// One native call fills three outputs at once: a protobuf buffer, a reference struct and a UI
    /// response callback struct. The caller then reads only the output that matches the argument
    /// type found in the buffer.
    /// </summary>
    internal delegate void GetListArgument(
        IntPtr self,
        uint nIndex,
        ref ProtoWrapperArgument protoArgumentValue,
        ref WrapperReferenceInterop wrapperReferenceInterop,
        ref Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinUIResponseCallbackInterop responseCallbackInterop);

    /// <summary>
    /// The value goes out as a serialized protobuf buffer. The buffer is only valid for the
    /// duration of the call, because the caller frees it afterwards.
    /// </summary>
    internal delegate void SetListArgument(
        IntPtr self,
        uint nIndex,
        ref ProtoWrapperArgument protoArgumentValue);

    internal delegate uint GetArgumentCount(
        IntPtr self);

   
    internal delegate void BuiltinAcknowledgementInterop(
        IntPtr self,
        Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinCompletionState state,
        ref ProtoWrapperArgument argumentValue);

   

    internal delegate Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations GetArgumentType(
        IntPtr self);

    /// <summary>
    /// Unlike GetArgumentType above, this shape takes no self pointer.
    /// </summary>
    internal delegate Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations GetArgumentTypeDelegate();

    internal delegate Velledex.CCS.Configuration.EddWrapper.Interop.ItemType GetResolvedItemType(
        IntPtr self);


    internal delegate uint GetReferenceKeyCount(
        IntPtr self);

    /// <summary>
    /// Row access by index, with the item id and type returned through out parameters and an int
    /// result.
    /// </summary>
    internal delegate int GetReferenceKeyRow(
        IntPtr self,
        uint nIndex,
        out uint itemId,
        out Velledex.CCS.Configuration.EddWrapper.Interop.ItemType type);

    internal delegate uint GetFeatureRowCount(
        IntPtr self);

    /// <summary>
    /// The defined output is an int flag, as it is in GetFeature below.
    /// </summary>
    internal delegate int GetFeatureRow(
        IntPtr self,
        uint nIndex,
        out Velledex.CCS.Configuration.EddWrapper.Interop.WrapperFeatureTypeEnum featureType,
        out WrapperValueArgumentInterop valueArgumentInterop,
        out int defined);

    internal delegate int GetFeature(
        IntPtr self,
        Velledex.CCS.Configuration.EddWrapper.Interop.WrapperFeatureTypeEnum featureType,
        out WrapperValueArgumentInterop valueArgumentInterop,
        out int defined);



  /// <summary>
  /// Sequential layout fixes the field order to match the native struct, so reordering or inserting
  /// fields would misread every function pointer. Each pointer field is named after the delegate it
  /// is converted to.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct WrapperReferenceInterop
  {
    public IntPtr self;

    public IntPtr GetResolvedItemType;

    public IntPtr GetReferenceKeyCount;

    public IntPtr GetReferenceKeyRow;

    public IntPtr GetFeatureRowCount;

    public IntPtr GetFeatureRow;

        public IntPtr GetFeature;
  }


  /// <summary>
  /// Same pattern as WrapperReferenceInterop: a self pointer followed by one function pointer,
  /// matching GetArgumentType.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct WrapperValueArgumentInterop
  {
    public IntPtr self;

    public IntPtr GetArgumentType;
  }
}
