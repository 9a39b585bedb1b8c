/*
 * Keeps four process-wide registries that map a protobuf request type to the native call delegate
 * used for it. One registry is for synchronous calls and three are for asynchronous calls; the
 * three differ in whether a callback, a protobuf response buffer, or neither is passed. Each
 * registry is a singleton reached through Instance and inherits first-wins registration from
 * SingleRegistrationMap. A delegate must be registered with EnsureRegistered before Get is called
 * for its type, because every Get here turns a missing entry into an EddWrapperXPException instead
 * of returning null.
 */
using System;
using EddWrapperXP.Interop.Proxy.pInvoke.Exceptions;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Helpers
{
    internal class ProtobufCallManager : SingleRegistrationMap<Type, ProtobufPInvokeCall>
    {
        /// <summary>
        /// Private so that the static Instance is the only registry; a second instance would hold
        /// its own separate, empty map.
        /// </summary>
        private ProtobufCallManager()
        {
        }

        /// <summary>
        /// Base Get yields null for an unknown type, so throwing here means callers never invoke a
        /// null delegate, and the message names the missing type.
        /// </summary>
        public override ProtobufPInvokeCall Get(Type key)
        {
            var value = base.Get(key);

            if (value == null)
                throw new EddWrapperXPException($"Unregistered PInvoke callee type: {key}");

            return value;
        }

        /// <summary>
        /// Created once when the class is initialized and never replaced, so registrations made
        /// through it are visible to every later lookup.
        /// </summary>
        public static ProtobufCallManager Instance { get; } = new ProtobufCallManager();
    }

    internal class ProtobufAsyncCallWithCallbackManager : SingleRegistrationMap<Type, ProtobufAsyncPInvokeCallWithCallback>, IAsyncCallManager<ProtobufAsyncPInvokeCallWithCallback>
    {
        private ProtobufAsyncCallWithCallbackManager()
        {
        }

        /// <summary>
        /// Generic entry point required by IAsyncCallManager. The value goes through
        /// Convert.ChangeType, which returns it unchanged when it already has the callback delegate
        /// type, and is stored only if the key is new.
        /// </summary>
        public void EnsureRegistered<TKey, TValue>(TKey key, TValue value) where TKey : Type
        {
            base.EnsureRegistered(key, (ProtobufAsyncPInvokeCallWithCallback)Convert.ChangeType(value, typeof(ProtobufAsyncPInvokeCallWithCallback)));
        }

        public override ProtobufAsyncPInvokeCallWithCallback Get(Type key)
        {
            var value = base.Get(key);

            if (value == null)
                throw new EddWrapperXPException($"Unregistered async PInvokeWithCallback callee type: {key}");

            return value;
        }

        /// <summary>
        /// Same lookup and error as Get(Type); the constraint makes key a Type, so it binds to the
        /// base Get(Type).
        /// </summary>
        public ProtobufAsyncPInvokeCallWithCallback Get<TKey>(TKey key) where TKey : Type
        {
            var value = base.Get(key);

            if (value == null)
                throw new EddWrapperXPException($"Unregistered async PInvokeWithCallback callee type: {key}");

            return value;
        }

        public static ProtobufAsyncCallWithCallbackManager Instance { get; } = new ProtobufAsyncCallWithCallbackManager();
    }

    internal class ProtobufAsyncCallWithProtoResponseManager : SingleRegistrationMap<Type, ProtobufAsyncPInvokeCallWithResponse>, IAsyncCallManager<ProtobufAsyncPInvokeCallWithResponse>
    {
        private ProtobufAsyncCallWithProtoResponseManager()
        {
        }

        /// <summary>
        /// Same first-wins registration as the callback registry, with the value converted to the
        /// response delegate type.
        /// </summary>
        public void EnsureRegistered<TKey, TValue>(TKey key, TValue value) where TKey : Type
        {
            base.EnsureRegistered(key, (ProtobufAsyncPInvokeCallWithResponse)Convert.ChangeType(value, typeof(ProtobufAsyncPInvokeCallWithResponse)));
        }

        public override ProtobufAsyncPInvokeCallWithResponse Get(Type key)
        {
            var value = base.Get(key);

            if (value == null)
                throw new EddWrapperXPException($"Unregistered async PInvokeWithResponse callee type: {key}");

            return value;
        }

        public ProtobufAsyncPInvokeCallWithResponse Get<TKey>(TKey key) where TKey : Type
        {
            var value = base.Get(key);

            if (value == null)
                throw new EddWrapperXPException($"Unregistered async PInvokeWithResponse callee type: {key}");

            return value;
        }

        public static ProtobufAsyncCallWithProtoResponseManager Instance { get; } = new ProtobufAsyncCallWithProtoResponseManager();
    }

    internal class ProtobufAsyncCallManager : SingleRegistrationMap<Type, ProtobufAsyncPinvokeCall>, IAsyncCallManager<ProtobufAsyncPinvokeCall>
    {
        private ProtobufAsyncCallManager()
        {
        }

        public void EnsureRegistered<TKey, TValue>(TKey key, TValue value) where TKey : Type
        {
            base.EnsureRegistered(key, (ProtobufAsyncPinvokeCall)Convert.ChangeType(value, typeof(ProtobufAsyncPinvokeCall)));
        }

        public override ProtobufAsyncPinvokeCall Get(Type key)
        {
            var value = base.Get(key);

            if (value == null)
                throw new EddWrapperXPException($"Unregistered async ProtobufAsyncPinvokeCall callee type: {key}");

            return value;
        }

        public ProtobufAsyncPinvokeCall Get<TKey>(TKey key) where TKey : Type
        {
            var value = base.Get(key);

            if (value == null)
                throw new EddWrapperXPException($"Unregistered async ProtobufAsyncPinvokeCall callee type: {key}");

            return value;
        }

        public static ProtobufAsyncCallManager Instance { get; } = new ProtobufAsyncCallManager();
    }
}
