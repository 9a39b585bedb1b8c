using System;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Request payload for a Profinet node. All addressing fields are set once in the constructor
    /// and cannot be changed afterwards.
    /// </summary>
    public class ProfinetRequestData : RequestBase
    {
        /// <summary>
        /// Gets or Sets the operation
        /// </summary>
        public String Operation { get; private set; }

        /// <summary>
        /// Get or Sets the CommandIndex
        /// Represents an index for MainCommand.
        /// </summary>
        public UInt16 CommandIndex { get; private set; }

        /// <summary>
        /// Get or Sets Slot.
        /// Represents an index for Slot selection.
        /// </summary>
        public UInt16 Slot { get; private set; }

        /// <summary>
        /// GET or Sets SubSlot.
        /// Represents an index for SubSlot selection.
        /// </summary>
        public UInt16 SubSlot { get; private set; }

        /// <summary>
        /// Api number used together with Slot and SubSlot to address the request; it defaults to 0
        /// when the caller omits it.
        /// </summary>
        public UInt32 Api { get; private set; }

        /// <summary>
        /// Constructor of ProfinetRequestData
        /// </summary>
        /// <param name="operation">The string to perform an Operation on Profinet nodes</param>
        /// <param name="slot">Add Slot</param>
        /// <param name="subSlot">Add SubSlot</param>
        /// <param name="commandIndex">Add CommandIndex</param>
        /// <param name="requestdata">Add Request Data</param>
        /// <param name="priority">Add Priority</param>
        /// <param name="api">Add Api number</param>
        /// <param name="timeoutMs">Add Timeout.</param>
        public ProfinetRequestData(String operation, UInt16 slot, UInt16 subSlot, UInt16 commandIndex, byte[] requestdata, UInt32 priority, UInt32 api = 0, UInt32 timeoutMs = 0)
        {
            // Operation is stored without a null or empty check, so any validation happens
            // wherever the request is consumed.
            Operation = operation;
            Slot = slot;
            SubSlot = subSlot;
            CommandIndex = commandIndex;
            Api = api;
            // The caller's array reference is stored as given, so later changes to that array are
            // seen by this request.
            RequestData = requestdata;
            Priority = priority;
            // A timeoutMs of 0 is the default and is passed through unchanged; how 0 is
            // interpreted is left to the code that sends the request.
            TimeoutMs = timeoutMs;
        }
    }
}
