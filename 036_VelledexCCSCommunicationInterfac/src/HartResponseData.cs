/*
 * Holds the reply to a HART command: the command byte it answers, the response code, the field
 * device status and the burst mode. The payload is handed to ResponseBase.
 */
namespace Velledex.CCS.Communication.Interfaces
{
    public class HartResponseData : ResponseBase
    {
        private byte hartCommand;
        private byte hartResponseCode;
        private byte hartFieldDeviceStatus;
        private uint burstMode;

        /// <summary>
        /// Sets every HART field to zero and leaves the payload to ResponseBase's parameterless
        /// constructor. These values equal the defaults the fields already have.
        /// </summary>
        public HartResponseData()
        {
            this.HartCommand = 0;
            this.HartResponseCode = 0;
            this.HartFieldDeviceStatus = 0;
            this.BurstMode = 0;
        }

        /// <summary>
        /// Passes responsedata to the base constructor, which runs before this body assigns the
        /// remaining fields.
        /// </summary>
        public HartResponseData(byte hartcommand, byte responsecode, byte fielddevicestatus, byte[] responsedata, uint burstMode) : base(responsedata)
        {
            this.HartCommand = hartcommand;
            this.HartResponseCode = responsecode;
            this.HartFieldDeviceStatus = fielddevicestatus;
            this.BurstMode = burstMode;
        }

        public byte HartCommand
        {
            get { return this.hartCommand; }
            set { this.hartCommand = value; }
        }

        public byte HartResponseCode
        {
            get { return this.hartResponseCode; }
            set { this.hartResponseCode = value; }
        }

        public byte HartFieldDeviceStatus
        {
            get { return this.hartFieldDeviceStatus; }
            set { this.hartFieldDeviceStatus = value; }
        }

        /// <summary>
        /// BurstMode is a uint, unlike the other byte fields. All of these properties stay writable
        /// after construction.
        /// </summary>
        public uint BurstMode
        {
            get { return this.burstMode; }
            set { this.burstMode = value; }
        }
    }
}
