using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface
{
    /// <summary>
    /// Tells that a method call started without waiting for it has completed: the identifier the caller gave the
    /// call, the call's status and the values of its output arguments (empty when the call failed).
    /// </summary>
    public class CallCompletedEventArgs : EventArgs
    {
        private readonly object callIdentifier;
        private readonly List<object> outputArguments;

        public CallCompletedEventArgs(object callIdentifier, StatusCode status, List<object> outputArguments)
        {
            this.callIdentifier = callIdentifier;
            this.Status = status;
            this.outputArguments = outputArguments;
        }

        /// <summary>The status of the call.</summary>
        public StatusCode Status { get; }

        /// <summary>The identifier the caller gave the call, as text.</summary>
        public string AsyncMethodReferenceID()
        {
            return this.callIdentifier?.ToString();
        }

        /// <summary>The values of the call's output arguments, in their order.</summary>
        public List<object> OutputArguments()
        {
            return this.outputArguments;
        }
    }
}
