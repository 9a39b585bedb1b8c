/*
 * Extends the shared device information with a DNS name, MAC address, serial number and device
 * revision. Each is a plain settable string with no validation, so callers fill the values in one
 * by one after construction.
 */
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.Profinet
{
	public class ProfinetDeviceInformation : DeviceInformation
	{
		private string _dnsName;

		private string _macAddress;

		private string _serialNumber;

		private string _deviceRevision;

		public string DnsName
		{
			get
			{
				return _dnsName;
			}
			set
			{
				_dnsName = value;
			}
		}

		public string MacAddress
		{
			get
			{
				return _macAddress;
			}
			set
			{
				_macAddress = value;
			}
		}

		public string SerialNumber
		{
			get
			{
				return _serialNumber;
			}
			set
			{
				_serialNumber = value;
			}
		}

		public string DeviceRevision
		{
			get
			{
				return _deviceRevision;
			}
			set
			{
				_deviceRevision = value;
			}
		}
	}
}
