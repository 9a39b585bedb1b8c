/*
 * Test helpers with no shared state. Stub turns a function into a proxy that answers every call on
 * a collaborator type. RecordingLogger keeps every entry it receives. Pool is the queued private
 * thread pool with its recording hooks left empty. Wait.Until polls a condition until it holds or
 * a time limit passes.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;

namespace ConfigurationManager.Tests
{
    /// <summary>
    /// A collaborator that answers each call through the given function (null, or the default of a
    /// value type, when it gives nothing).
    /// </summary>
    internal class Stub : RealProxy
    {
        private readonly Func<IMethodCallMessage, object> _answer;

        private Stub(Type t, Func<IMethodCallMessage, object> answer) : base(t)
        {
            _answer = answer;
        }

        /// <summary>
        /// RealProxy only proxies interfaces and MarshalByRefObject types, so T has to be one of
        /// those for the cast of the transparent proxy to succeed.
        /// </summary>
        public static T Of<T>(Func<IMethodCallMessage, object> answer) => (T)new Stub(typeof(T), answer).GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            object ret;
            try
            {
                // Whatever the function returns becomes the call's return value.
                ret = _answer(call);
            }
            catch (Exception e)
            {
                // Wrapping the exception in a ReturnMessage makes the proxy rethrow it to the
                // caller, so a stub can simulate a failing collaborator.
                return new ReturnMessage(e, call);
            }

            var rt = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            // Reflection reports void as a value type, and Activator.CreateInstance cannot build
            // it, so void is excluded. For a bool method whose function returns null, the caller
            // gets false instead of a null it could not unbox.
            if (ret == null && rt.IsValueType && rt != typeof(void))
            {
                ret = Activator.CreateInstance(rt);
            }

            // No out or ref arguments are returned, so methods with such parameters get none
            // filled in.
            return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
        }
    }

    internal class RecordingLogger : ILogger
    {
        public readonly ConcurrentQueue<LogEntry> Entries = new ConcurrentQueue<LogEntry>();

        /// <summary>
        /// Every entry is accepted, so nothing is filtered before Log or LogFormat records it.
        /// </summary>
        public bool ShouldLog(LogEntry entry) => true;

        public void Log(LogEntry entry) => Entries.Enqueue(entry);

        /// <summary>
        /// The format and arguments are dropped; only the entry itself is kept.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args) => Entries.Enqueue(entry);

        /// <summary>
        /// Only entries whose Message is a string are searched; any other message type never
        /// matches.
        /// </summary>
        public bool Has(string text) => Entries.Any(e => e.Message is string m && m.Contains(text));
    }

    /// <summary>A configuration thread pool as 114 derives it from 018's pool with a queue.</summary>
    internal class Pool : PrivateThreadPoolWithQueue
    {
        public Pool(ILogger logger) : base(4, "Config.Threads", logger)
        {
        }

        /// <summary>
        /// Both overrides are left empty, so the pool runs work without reporting queue sizes or
        /// events.
        /// </summary>
        protected override void RecordQueueInfo(int queueSize, int workerSize)
        {
        }

        public override void RecordEvent(SystemId sId, Velledex.CCS.Common.Contexts.CallContext context, DateTime startTime, DateTime endTime, string operation)
        {
        }
    }

    internal static class Wait
    {
        /// <summary>Waits (generously, for a loaded machine) until the condition holds.</summary>
        public static bool Until(Func<bool> condition, int milliseconds = 20000)
        {
            var watch = Stopwatch.StartNew();
            // The condition is tested before the first sleep, so an already true condition returns
            // at once.
            while (!condition())
            {
                // The time limit is checked only after a failed test, so the condition gets one
                // last check after the deadline before false is returned.
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }

                // Polls every 10 ms and blocks the calling thread while it waits.
                Thread.Sleep(10);
            }

            return true;
        }
    }
}
