using System;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// FfIdentifyHostSpecifier class derived from FfHostSpecifierBase that contains the FF identify device specifier
	/// to be sent to the Host Application so the Host Comm can complete the
	/// Identify Request by sending the necessary FF Read commands to get the information that Identify Request expects.
	/// </summary>
	public class FfIdentifyHostSpecifier : FfHostSpecifierBase
    {
		/// <summary>
		/// These four fields are only stored here and are never filled in from the device specifier
		/// by the constructor.
		/// </summary>
		private uint _manufacturerId;
        private uint _deviceType;
        private byte _deviceRev;
		private string _deviceId;
		private IdentifyDeviceSpecifier _ffIdentifyDeviceSpecifier;

        /// <summary>
        /// ManufacturerId accessor that is Get/Set able
        /// </summary>
        /// <value>Gets or sets the manufacturer identifier.</value>
        public uint ManufacturerId { get => _manufacturerId; set => _manufacturerId = value; }

        /// <summary>
        /// DeviceType Id accessor that is Get/Set able
        /// </summary>
        /// <value>Gets or sets the type of the device.</value>
        public uint DeviceType { get => _deviceType; set => _deviceType = value; }

        /// <summary>
        /// DeviceRev accessor that is Get/Set able
        /// </summary>
        /// <value>Gets or sets the device revision.</value>
        public byte DeviceRev { get => _deviceRev; set => _deviceRev = value; }

        /// <summary>
        /// DeviceId accessor that is Get/Set able
        /// </summary>
        /// <value>Gets or sets the device identifier.</value>
        public string DeviceId { get => _deviceId; set => _deviceId = value; }

		/// <summary>
		/// FfIdentifyDeviceSpecifier accessor that is gettable/settable.
		/// </summary>
		/// <value>The FF identify device specifier.</value>
		public IdentifyDeviceSpecifier FfIdentifyDeviceSpecifier { get => _ffIdentifyDeviceSpecifier; set => _ffIdentifyDeviceSpecifier = value; }

		/// <summary>
		/// Initializes a new instance of the <see cref="FfIdentifyHostSpecifier"/> class.
		/// </summary>
		/// <param name="ffIdentifyDeviceSpecifier">FF identify device specifier.</param>
		public FfIdentifyHostSpecifier(IdentifyDeviceSpecifier ffIdentifyDeviceSpecifier)
			: base(0, (ffIdentifyDeviceSpecifier ?? throw new ArgumentNullException(nameof(ffIdentifyDeviceSpecifier))).HostPath)
        {
			// The base constructor has already rejected a null specifier, so this assignment
			// always stores a non-null value.
			FfIdentifyDeviceSpecifier = ffIdentifyDeviceSpecifier;
        }
    }
}
