using System;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data
{
    /// <summary>
    /// Class that encapsulates HART message of bytes
    /// </summary>
    public class HartMessage : IHartMessage
    {
        private Guid id;
        private uint size;
        private byte[] data;

        /// <summary>
        /// ID of the message
        /// </summary>
        public Guid Id { get => this.id; protected set => this.id = value; }

        /// <summary>
        /// Size of the message (the number of bytes)
        /// </summary>
        public uint Size { get => this.size; private set => this.size = value; }

        /// <summary>
        /// Data
        /// </summary>
        public byte[] Data { get => this.data; private set => this.data = value; }

        /// <summary>
        /// Constructor
        /// </summary>
        public HartMessage(byte[] data)
        {
            // Generate a unique ID for this message
            this.Id = Guid.NewGuid();

            // A null data array leaves Size at zero rather than throwing.
            this.Size = 0;

            // The array is stored as passed, so later changes by the caller show through Data.
            this.Data = data;

            if (null != this.Data)
            {
                // Size follows the array length, so a 284-byte packet gives Size 284.
                this.Size = (uint)this.Data.Length;
            }
        }
    }
}
