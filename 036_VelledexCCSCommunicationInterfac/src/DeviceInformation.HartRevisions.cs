/*
 * Holds HART device identification data as a chain of plain property bags, where each later
 * revision class inherits every field of the one before it and adds its own: V6 extends V5, and V7
 * extends V6. No member validates or converts anything, because each property reads and writes its
 * backing field directly. Code holding a base reference can test for the most derived type to
 * learn which fields the object carries.
 */
namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Base revision. Every field stays at zero, or at null for deviceId, until it is set, so an
    /// unset value cannot be told apart from a real zero.
    /// </summary>
    public class HartDeviceInformationV5 : DeviceInformation
    {
        private byte numberOfPreamblesRequired;
        private byte universalCommandRevision;
        private byte deviceSpecificCommandRevision;
        private byte softwareRevision;
        private byte hardwareRevision;
        private byte deviceFunctionFlags;
        private byte[] deviceId;

        public byte NumberOfPreamblesRequired
        {
            get { return numberOfPreamblesRequired; }
            set { numberOfPreamblesRequired = value; }
        }

        public byte UniversalCommandRevision
        {
            get { return universalCommandRevision; }
            set { universalCommandRevision = value; }

        }

        public byte DeviceSpecificCommandRevision
        {
            get { return deviceSpecificCommandRevision; }
            set { deviceSpecificCommandRevision = value; }
        }

        public byte SoftwareRevision
        {
            get { return softwareRevision; }
            set { softwareRevision = value; }
        }

        public byte HardwareRevision
        {
            get { return hardwareRevision; }
            set { hardwareRevision = value; }
        }

        public byte DeviceFunctionFlags
        {
            get { return deviceFunctionFlags; }
            set { deviceFunctionFlags = value; }
        }

        /// <summary>
        /// The setter stores the caller's array reference without copying it and accepts null.
        /// Later changes to that array therefore show through this property, and its length is
        /// never checked.
        /// </summary>
        public byte[] DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
    }

    public class HartDeviceInformationV6 : HartDeviceInformationV5
    {
        private byte minimumNumberOfPreamblesFromSlave;
        private byte maximumNumberOfDeviceVariables;
        /// <summary>
        /// Unlike the single-byte fields around it, this counter is a ushort, so it holds values
        /// from 0 to 65535.
        /// </summary>
        private ushort configurationChangeCounter;
        private byte extendedFieldDeviceStatus;

        public byte MinimumNumberOfPreamblesFromSlave
        {
            get { return minimumNumberOfPreamblesFromSlave; }
            set { minimumNumberOfPreamblesFromSlave = value; }
        }

        public byte MaximumNumberOfDeviceVariables
        {
            get { return maximumNumberOfDeviceVariables; }
            set { maximumNumberOfDeviceVariables = value; }
        }

        public ushort ConfigurationChangeCounter
        {
            get { return configurationChangeCounter; }
            set { configurationChangeCounter = value; }
        }

        public byte ExtendedFieldDeviceStatus
        {
            get { return extendedFieldDeviceStatus; }
            set { extendedFieldDeviceStatus = value; }
        }
    }

    /// <summary>
    /// Adds a profile byte and two ushort codes on top of everything that V6 and V5 already carry.
    /// </summary>
    public class HartDeviceInformationV7 : HartDeviceInformationV6
    {
        private byte deviceProfile;
        private ushort manufacturerIdentificationCode;
        private ushort privateLabelDistributorCode;

        public byte DeviceProfile
        {
            get { return deviceProfile; }
            set { deviceProfile = value; }
        }

        public ushort ManufacturerIdentificationCode
        {
            get { return manufacturerIdentificationCode; }
            set { manufacturerIdentificationCode = value; }
        }

        public ushort PrivateLabelDistributorCode
        {
            get { return privateLabelDistributorCode; }
            set { privateLabelDistributorCode = value; }
        }
    }
}
