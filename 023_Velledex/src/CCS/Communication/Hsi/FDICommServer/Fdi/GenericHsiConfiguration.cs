using System;

using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
	public class GenericHsiConfiguration
	{
		private readonly string _commServerIpAddress;

		private readonly uint _portNumber;

		private readonly int _transferTimeout;

		private readonly int _scanRetries;

		private readonly int _scanRetrySleep;

		private readonly string _certificateDir;

		private readonly bool _autoAcceptUntrustedCert;

		public string CommServerIpAddress
		{
			get
			{
				return _commServerIpAddress;
			}
		}

		public uint PortNumber
		{
			get
			{
				return _portNumber;
			}
		}

		public int TransferTimeout
		{
			get
			{
				return _transferTimeout;
			}
		}

		public int ScanRetries
		{
			get
			{
				return _scanRetries;
			}
		}

		public int ScanRetrySleep
		{
			get
			{
				return _scanRetrySleep;
			}
		}

		public string CertificateDir
		{
			get
			{
				return _certificateDir;
			}
		}

		public bool AutoAcceptUntrustedCert
		{
			get
			{
				return _autoAcceptUntrustedCert;
			}
		}

		/// <summary>
		/// Reads optional keys from HsiConfigurationData once; any missing key falls back to a
		/// fixed default, so every property is set after construction.
		/// </summary>
		public GenericHsiConfiguration(IHsiConfiguration configuration)
		{
			// A null configuration or null data map both raise ArgumentException rather than
			// ArgumentNullException.
			if (configuration == null)
			{
				throw new ArgumentException("invalid configuration", "configuration");
			}
			if (configuration.HsiConfigurationData == null)
			{
				throw new ArgumentException("invalid configuration", "configuration");
			}

			object value;
			if (configuration.HsiConfigurationData.TryGetValue("CommServerIpAddress", out value))
			{
				_commServerIpAddress = value.ToString();
			}
			else
			{
				_commServerIpAddress = "localhost";
			}

			object value2;
			if (configuration.HsiConfigurationData.TryGetValue("PortNumber", out value2))
			{
				// uint.Parse throws on a negative or non-numeric value instead of falling back to
				// the default port.
				_portNumber = uint.Parse(value2.ToString());
			}
			else
			{
				_portNumber = 4840u;
			}

			object value3;
			if (configuration.HsiConfigurationData.TryGetValue("TransferTimeoutMs", out value3))
			{
				// Values are parsed from their string form, so a stored string or number both
				// work; text that isn't a whole number throws FormatException.
				_transferTimeout = Convert.ToInt32(value3.ToString());
			}
			else
			{
				_transferTimeout = 30000;
			}

			object value4;
			// The lookup key is spelled "ScanRetires"; a setting stored under "ScanRetries" is not
			// found and the default of 5 applies.
			if (configuration.HsiConfigurationData.TryGetValue("ScanRetires", out value4))
			{
				_scanRetries = Convert.ToInt32(value4.ToString());
			}
			else
			{
				_scanRetries = 5;
			}

			object value5;
			if (configuration.HsiConfigurationData.TryGetValue("ScanRetrySleepMs", out value5))
			{
				_scanRetrySleep = Convert.ToInt32(value5.ToString());
			}
			else
			{
				_scanRetrySleep = 1000;
			}

			object value6;
			if (configuration.HsiConfigurationData.TryGetValue("CommServerCertificateDir", out value6))
			{
				_certificateDir = value6.ToString();
			}
			else
			{
				// The environment-style token is kept as literal text here; nothing in this class
				// expands it.
				_certificateDir = "%CommonApplicationData%\\Velledex";
			}

			object value7;
			if (configuration.HsiConfigurationData.TryGetValue("AutoAcceptUntrustedCertificates", out value7))
			{
				// Converted from the raw object, not its string, so a bool or "true"/"false" text
				// works; other text throws.
				_autoAcceptUntrustedCert = Convert.ToBoolean(value7);
			}
			else
			{
				_autoAcceptUntrustedCert = false;
			}
		}
	}
}
