/*
 * Describes a PROFIBUS PA request by operation string, slot and command index. Payload, priority
 * and timeout are stored in members inherited from RequestBase.
 */
namespace Velledex.CCS.Communication.Interfaces
{
    public class ProfibusPaRequestData : RequestBase
    {
        private string operation;
        private byte commandIndex;
        private byte slot;

        /// <summary>
        /// Slot comes before commandIndex in the parameter list, though the properties are declared
        /// the other way round. Both are bytes, so swapped arguments compile without warning.
        /// timeoutMs defaults to 0 when omitted.
        /// </summary>
        public ProfibusPaRequestData(string operation, byte slot, byte commandIndex, byte[] requestdata, uint priority, uint timeoutMs = 0)
        {
            this.Operation = operation;
            this.Slot = slot;
            this.CommandIndex = commandIndex;
            this.RequestData = requestdata;
            this.Priority = priority;
            this.TimeoutMs = timeoutMs;
        }

        /// <summary>
        /// The string is stored as given, with no value or null check.
        /// </summary>
        public string Operation
        {
            get { return this.operation; }
            private set { this.operation = value; }
        }

        public byte CommandIndex
        {
            get { return this.commandIndex; }
            private set { this.commandIndex = value; }
        }

        public byte Slot
        {
            get { return this.slot; }
            private set { this.slot = value; }
        }
    }
}
