/*
 * A RealProxy-based test double. Of<T> wraps an answer function in a transparent proxy of
 * interface T, and Invoke routes every call on it to that function. The function's result, or the
 * exception it throws, becomes the outcome of the call.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace FfGpeConfiguration.Tests
{
    /// <summary>An interface answered by a function of the call (the collaborators the rule tests don't run for real).</summary>
    internal class Stub : RealProxy
    {
        private readonly Func<IMethodCallMessage, object> _answer;

        private Stub(Type t, Func<IMethodCallMessage, object> answer) : base(t)
        {
            _answer = answer;
        }

        public static T Of<T>(Func<IMethodCallMessage, object> answer) => (T)new Stub(typeof(T), answer).GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (System.Reflection.MethodInfo)call.MethodBase;
            object ret;
            try
            {
                ret = _answer(call);
            }
            catch (Exception e)
            {
                // An exception from the answer is rethrown to the caller of the stubbed method.
                return new ReturnMessage(e, call);
            }
            // A null answer for a value-type return becomes that type's default, since null cannot
            // be returned as a value type; void calls keep null.
            if (ret == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void)) ret = Activator.CreateInstance(method.ReturnType);
            return new ReturnMessage(ret, call.Args, call.Args.Length, call.LogicalCallContext, call);
        }
    }
}
