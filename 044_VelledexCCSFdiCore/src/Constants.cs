using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Constants
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Reference identifier Id for Hart Device Status
        /// </summary>
        public static readonly uint HartDeviceStatusId = 151;
        /// <summary>
        /// Hart status
        /// </summary>
        public static readonly IdedValueItemReferenceIdentifier HartDeviceStatusRefId = new IdedValueItemReferenceIdentifier(HartDeviceStatusId, ItemTypeEnum.Variable);

        /// <summary>
        /// Reference identifier Id for Burst Mode Select
        /// </summary>
        public static readonly uint BurstModeSelectId = 4095;
        /// <summary>
        /// Burst Mode Select
        /// </summary>
        public static readonly IdedValueItemReferenceIdentifier BurstModeSelectRefId = new IdedValueItemReferenceIdentifier(BurstModeSelectId, ItemTypeEnum.Variable);

        /// <summary>
        /// Reference identifier Id for Hart Response Code
        /// </summary>
        public static readonly uint HartResponseCodeId = 150;
        /// <summary>
        /// Hart Response Code
        /// </summary>
        public static readonly IdedValueItemReferenceIdentifier HartResponseCodeRefId = new IdedValueItemReferenceIdentifier(HartResponseCodeId, ItemTypeEnum.Variable);

        /// <summary>
        /// Reference identifier Id for Burst Command Number
        /// </summary>
        public static readonly uint BurstCommandNumberId = 4093;
        /// <summary>
        /// Burst Command Number
        /// </summary>
        public static readonly IdedValueItemReferenceIdentifier BurstCommandNumberRefId = new IdedValueItemReferenceIdentifier(BurstCommandNumberId, ItemTypeEnum.Variable);

        /// <summary>
        /// Reference identifier Id for Polling Address
        /// </summary>
        public static readonly uint PollingAddressId = 162;
        /// <summary>
        /// Polling Address
        /// </summary>
        public static readonly IdedValueItemReferenceIdentifier PollingAddressRefId = new IdedValueItemReferenceIdentifier(PollingAddressId, ItemTypeEnum.Variable);
    }
}
