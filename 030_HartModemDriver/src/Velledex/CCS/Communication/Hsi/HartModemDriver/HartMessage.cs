/*
 * Holds one HART message's id, size, status, type and payload, copying the payload both in and out
 * so callers never share the stored array.
 */
using System;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;

namespace Velledex.CCS.Communication.Hsi.HartModemDriver
{
	/// <summary>
	/// Represent one message
	/// </summary>
	public class HartMessage : IHartMessage {

		#region Members

		private byte[] _data;
		private uint _id;
		private uint _size;
		private int _status;
		private uint _type;

		#endregion

		#region Methods

		/// <summary>
		/// Returns null if SetData was never called; otherwise a fresh copy.
		/// </summary>
		public void GetData(out byte[] data) {
			if (_data != null) {
				data = new byte[_data.Length];
				Array.Copy(_data, data, _data.Length);
			}
			else {
				data = null;
			}
		}
		/// <summary>
		/// data must not be null, since its Length is read first.
		/// </summary>
		public void SetData(byte [] data) {
			_data = new byte [data.Length];
			Array.Copy(data, _data, data.Length);
		}

		#endregion

		#region Properties

		public uint Id { get => _id; set => _id = value; }
		/// <summary>
		/// Nothing here ties Size to the payload length.
		/// </summary>
		public uint Size { get => _size; set => _size = value; }
		public int Status { get => _status; set => _status = value; }
		public uint Type { get => _type; set => _type = value; }

		#endregion
	}
}
