/*
 * Packs one HART command byte with its payload, priority and timeout; the last three go into
 * members inherited from RequestBase.
 */
namespace Velledex.CCS.Communication.Interfaces
{
    public class HartRequestData : RequestBase
    {
        private byte hartCommand;

        public HartRequestData(byte hartcommand, byte[] requestdata, uint priority, uint timeoutMs = 0)
        {
            this.HartCommand = hartcommand;
            this.RequestData = requestdata;
            this.Priority = priority;
            this.TimeoutMs = timeoutMs;
        }

        public byte HartCommand
        {
            get { return this.hartCommand; }
            // The private setter fixes the command once the constructor has run.
            private set { this.hartCommand = value; }
        }
    }
}
