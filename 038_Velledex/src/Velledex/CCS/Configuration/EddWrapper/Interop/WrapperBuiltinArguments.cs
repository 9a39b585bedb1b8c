using System.Collections.Generic;
using System.Runtime.InteropServices;
using EddWrapperXP.Interop.Proxy.pInvoke.Helpers;
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using EddWrapperXP.Interop.Proxy.pInvoke.shared.Async;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// The arguments of one builtin call, in the engine's order, as the builtin callback gets them.
    /// </summary>
    public class WrapperBuiltinArgumentListClass : WrapperBuiltinArgumentList
    {
        private readonly List<WrapperArgument> _arguments = new List<WrapperArgument>();

        public void AddArgument(WrapperArgument argument)
        {
            _arguments.Add(argument);
        }

        public uint GetArgumentCount()
        {
            return (uint)_arguments.Count;
        }

        public void GetArgument(uint nIndex, out WrapperArgument argument)
        {
            argument = _arguments[(int)nIndex];
        }
    }

    /// <summary>
    /// A builtin argument that names a device description item.
    /// </summary>
    public class WrapperBuiltinReferenceArgumentClass : WrapperArgumentClass, WrapperBuiltinReferenceArgument
    {
        private readonly WrapperReference _reference;

        internal WrapperBuiltinReferenceArgumentClass(WrapperReference reference)
        {
            _reference = reference;
        }

        public override WrapperArgumentTypeEnumerations GetArgumentType()
        {
            return WrapperArgumentTypeEnumerations.WrapperArgumentTypeReference;
        }

        public void GetReference(out WrapperReference reference)
        {
            reference = _reference;
        }
    }

    /// <summary>
    /// A builtin argument through which the host answers a user-interface builtin later.
    /// </summary>
    public class WrapperBuiltinUIResponseArgumentClass : WrapperArgumentClass, WrapperBuiltinUIResponseArgument
    {
        private readonly WrapperArgumentTypeEnumerations _type;
        private readonly WrapperBuiltinUIResponseCallback _callback;

        internal WrapperBuiltinUIResponseArgumentClass(WrapperArgumentTypeEnumerations type, WrapperBuiltinUIResponseCallback callback)
        {
            _type = type;
            _callback = callback;
        }

        public override WrapperArgumentTypeEnumerations GetArgumentType()
        {
            return _type;
        }

        public void GetUIBuiltinResponseCallback(out WrapperBuiltinUIResponseCallback ackCallback)
        {
            ackCallback = _callback;
        }
    }

    /// <summary>
    /// The engine's acknowledgement entry for a user-interface builtin: the completion state and
    /// the value the user gave go back through the native table.
    /// </summary>
    public class WrapperBuiltinUIResponseCallbackClass : WrapperBuiltinUIResponseCallback
    {
        private readonly WrapperBuiltinUIResponseCallbackInterop _interop;

        internal WrapperBuiltinUIResponseCallbackClass(WrapperBuiltinUIResponseCallbackInterop interop)
        {
            _interop = interop;
        }

        public void BuiltinAcknowledgement(WrapperBuiltinCompletionState state, WrapperValueArgument WrapperBuiltinData)
        {
            var argument = new ProtoWrapperArgument();
            ProtoWrapperArguments.Set(WrapperBuiltinData.ToProtobuf(), ref argument, receiverFrees: false);
            try
            {
                var acknowledge = Marshal.GetDelegateForFunctionPointer<BuiltinAcknowledgementInterop>(_interop.BuiltinAcknowledgement);
                acknowledge(_interop.self, state, ref argument);
            }
            finally
            {
                ProtoWrapperArguments.Free(ref argument);
            }
        }
    }
}
