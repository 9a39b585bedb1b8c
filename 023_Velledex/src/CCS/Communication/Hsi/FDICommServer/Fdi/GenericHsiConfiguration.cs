/*
 * Reads connection, timing, retry and certificate settings from an HSI configuration's key/value
 * data once, in the constructor, into read-only fields exposed through getters. Each setting falls
 * back to a fixed default when its key is absent. Present values are converted from their string
 * form, so malformed text makes the constructor throw.
 */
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
		/// A null configuration and a null data dictionary both raise ArgumentException rather than
		/// ArgumentNullException, naming the configuration parameter in each case.
		/// </summary>
		public GenericHsiConfiguration(IHsiConfiguration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentException("invalid configuration", "configuration");
			}
			if (configuration.HsiConfigurationData == null)
			{
				throw new ArgumentException("invalid configuration", "configuration");
			}

			object ipAddressValue;
			if (configuration.HsiConfigurationData.TryGetValue("CommServerIpAddress", out ipAddressValue))
			{
				_commServerIpAddress = ipAddressValue.ToString();
			}
			else
			{
				_commServerIpAddress = "localhost";
			}

			object portNumberValue;
			if (configuration.HsiConfigurationData.TryGetValue("PortNumber", out portNumberValue))
			{
				// uint.Parse rejects negative or non-numeric text, so construction fails: "-1"
				// throws OverflowException and "abc" throws FormatException.
				_portNumber = uint.Parse(portNumberValue.ToString());
			}
			else
			{
				_portNumber = 4840u;
			}

			object transferTimeoutValue;
			if (configuration.HsiConfigurationData.TryGetValue("TransferTimeoutMs", out transferTimeoutValue))
			{
				// Convert.ToInt32 on the string form accepts only integer text within int range,
				// so "30000" works but "1.5" throws FormatException; the retry settings below
				// follow the same rule.
				_transferTimeout = Convert.ToInt32(transferTimeoutValue.ToString());
			}
			else
			{
				_transferTimeout = 30000;
			}

			object scanRetriesValue;
			if (configuration.HsiConfigurationData.TryGetValue("ScanRetires", out scanRetriesValue))
			{
				_scanRetries = Convert.ToInt32(scanRetriesValue.ToString());
			}
			else
			{
				_scanRetries = 5;
			}

			object scanRetrySleepValue;
			if (configuration.HsiConfigurationData.TryGetValue("ScanRetrySleepMs", out scanRetrySleepValue))
			{
				_scanRetrySleep = Convert.ToInt32(scanRetrySleepValue.ToString());
			}
			else
			{
				_scanRetrySleep = 1000;
			}

			object certificateDirValue;
			if (configuration.HsiConfigurationData.TryGetValue("CommServerCertificateDir", out certificateDirValue))
			{
				_certificateDir = certificateDirValue.ToString();
			}
			else
			{
				// The default is stored as literal text with the percent-delimited token, and
				// nothing here expands it.
				_certificateDir = "%CommonApplicationData%\\Velledex";
			}

			object autoAcceptValue;
			if (configuration.HsiConfigurationData.TryGetValue("AutoAcceptUntrustedCertificates", out autoAcceptValue))
			{
				// Convert.ToBoolean takes the raw object, so a bool passes through unchanged and a
				// nonzero number gives true. A string must read "true" or "false" in any letter
				// case.
				_autoAcceptUntrustedCert = Convert.ToBoolean(autoAcceptValue);
			}
			else
			{
				_autoAcceptUntrustedCert = false;
			}
		}
	}
}
