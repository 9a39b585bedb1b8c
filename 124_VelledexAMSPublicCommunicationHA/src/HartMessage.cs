using System;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    /// <summary>
    /// A HART frame as the controller queues it for writing and hands it to subscribers after a
    /// read. Dispose drops the frame bytes.
    /// </summary>
    public class HartMessage : IHartMessage, IDisposable
    {
        private byte[] _data;

        public uint Id { get; set; }

        public uint Size { get; set; }

        public int Status { get; set; }

        public uint Type { get; set; }

        /// <summary>
        /// The stored frame bytes (not a copy); null when none are set.
        /// </summary>
        public byte[] GetData()
        {
            return _data;
        }

        public void GetData(out byte[] data)
        {
            data = _data == null ? null : (byte[])_data.Clone();
        }

        /// <summary>
        /// Stores a copy; Size is left as it is.
        /// </summary>
        public void SetData(byte[] data)
        {
            _data = (byte[])data.Clone();
        }

        /// <summary>
        /// Stores a copy of the first size bytes and sets Size to size.
        /// </summary>
        public void SetData(byte[] data, uint size)
        {
            _data = new byte[size];
            Array.Copy(data, _data, size);
            Size = size;
        }

        public void Dispose()
        {
            _data = null;
        }
    }
}
