/*
 * Adapts a protobuf VariantXP message, a oneof that holds one typed value, to and from plain CLR
 * objects for a variant-typed wrapper argument. The constructor tags the argument as a variant
 * through the base class and keeps the message, which every later call reads or overwrites in
 * place. SetVariant picks the oneof case from the runtime type of the object it is given.
 * GetVariant boxes whichever case is set, and GetVariantType reports the CLR type that GetVariant
 * will return.
 */
using EddWrapperXProto;
using EddWrapperXP.Interop.Proxy.pInvoke.shared.Helpers;
using System;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public class WrapperVariantArgumentClass : WrapperValueArgumentClass, IWrapperVariantArgument, WrapperVariantArgument
    {
        /// <summary>
        /// Shared by every method. SetVariant and GetVariantType dereference it without a null
        /// check, so they need a non-null message, while GetVariant accepts null.
        /// </summary>
        private readonly VariantXP _value;

        public WrapperVariantArgumentClass(VariantXP value) : base(WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant)
        {
            _value = value;
        }

        public object GetVariant()
        {
            // A null message yields null, the same result as an unset or no-value case.
            if (_value == null)
                return _value;

            object value = null;

            // Each set case is boxed. A safe array comes back as the SafeArrayXP message itself,
            // not as a byte array.
            switch (_value.OneofVtCase)
            {
                case VariantXP.OneofVtOneofCase.VtString:
                    value = _value.VtString;
                    break;

                case VariantXP.OneofVtOneofCase.VtDouble:
                    value = _value.VtDouble;
                    break;

                case VariantXP.OneofVtOneofCase.VtFloat:
                    value = _value.VtFloat;
                    break;

                case VariantXP.OneofVtOneofCase.VtInt32:
                    value = _value.VtInt32;
                    break;

                case VariantXP.OneofVtOneofCase.VtInt64:
                    value = _value.VtInt64;
                    break;

                case VariantXP.OneofVtOneofCase.VtUint32:
                    value = _value.VtUint32;
                    break;

                case VariantXP.OneofVtOneofCase.VtUint64:
                    value = _value.VtUint64;
                    break;

                case VariantXP.OneofVtOneofCase.VtBool:
                    value = _value.VtBool;
                    break;

                case VariantXP.OneofVtOneofCase.VtSafeArray:
                    value = _value.VtSafeArray;
                    break;

                // No value, an unset oneof or an unknown case leaves value null.
                case VariantXP.OneofVtOneofCase.None:
                case VariantXP.OneofVtOneofCase.VtNoValue:
                default:
                    break;
            }

            return value;
        }

        public VariantXP GetVariantXP()
        {
            return _value;
        }

        public void SetVariant(object value)
        {
            // Assigning any oneof case replaces whichever case was set before, because a protobuf
            // oneof holds one field at a time.
            switch (value)
            {
                case null:
                    _value.VtNoValue = null;
                    break;

                case string stringValue:
                    _value.VtString = stringValue;
                    break;

                case double doubleValue:
                    _value.VtDouble = doubleValue;
                    break;

                case float floatValue:
                    _value.VtFloat = floatValue;
                    break;

                case int intValue:
                    _value.VtInt32 = intValue;
                    break;

                case long longValue:
                    _value.VtInt64 = longValue;
                    break;

                // A byte is widened into the 32-bit unsigned case, so reading it back gives a
                // uint. For example, SetVariant((byte)7) then GetVariant() returns 7u, and
                // GetVariantType() returns uint.
                case byte byteValue:
                    _value.VtUint32 = byteValue;
                    break;

                case uint uintValue:
                    _value.VtUint32 = uintValue;
                    break;

                case ulong ulongValue:
                    _value.VtUint64 = ulongValue;
                    break;

                case bool boolValue:
                    _value.VtBool = boolValue;
                    break;

                case byte[] byteArray:
                    // A byte array becomes a safe array of VT_UI1 elements, one byte each. For
                    // example, three bytes give NumberOfElements 3 and a three-byte Data copied
                    // from the array.
                    _value.VtSafeArray = new SafeArrayXP()
                    {
                        VarType = (uint)VariantHelper.VarTypes.VT_UI1,
                        VarTypeSize = 1,
                        NumberOfElements = (ulong)byteArray.Length,
                        Data = Google.Protobuf.ByteString.CopyFrom(byteArray)
                    };
                    break;
                default:
                    // Other types, such as short, sbyte, decimal or arrays other than byte[], are
                    // rejected here. Null never reaches this case because the first case takes it.
                    throw new ArgumentException("The type " + value.GetType().FullName + " is not supported", nameof(value));
            }
        }

        /// <summary>
        /// Mirrors the cases of GetVariant and returns null when no value is set.
        /// </summary>
        public Type GetVariantType()
        {
            switch (_value.OneofVtCase)
            {
                case VariantXP.OneofVtOneofCase.VtString: return typeof(String);
                case VariantXP.OneofVtOneofCase.VtDouble: return typeof(double);
                case VariantXP.OneofVtOneofCase.VtFloat: return typeof(float);
                case VariantXP.OneofVtOneofCase.VtInt32: return typeof(int);
                case VariantXP.OneofVtOneofCase.VtInt64: return typeof(long);
                case VariantXP.OneofVtOneofCase.VtUint32: return typeof(uint);
                case VariantXP.OneofVtOneofCase.VtUint64: return typeof(ulong);
                case VariantXP.OneofVtOneofCase.VtBool: return typeof(bool);
                case VariantXP.OneofVtOneofCase.VtSafeArray: return typeof(SafeArrayXP);
                default: break;
            }

            return null;
        }
    }
}
