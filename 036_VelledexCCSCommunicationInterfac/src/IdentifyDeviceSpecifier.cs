/*
 * Defines the input and output of a device identification call. IdentifyDeviceSpecifier names the
 * target by HsiSid, host path and CallContext, and IdentifyDeviceResult returns a
 * DeviceInformation together with a Status.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// The DeviceInformation is typed as the base class, so a caller needing HART revision fields,
    /// such as those of HartDeviceInformationV7, must cast it. Both members stay publicly settable.
    /// </summary>
    public class IdentifyDeviceResult
    {
        private DeviceInformation deviceInformation;
        private Velledex.CCS.Common.Status.Status status;

        public DeviceInformation DeviceInformation { get => deviceInformation; set => deviceInformation = value; }

        public Velledex.CCS.Common.Status.Status Status { get => status; set => status = value; }

        public IdentifyDeviceResult(DeviceInformation deviceInformation, Velledex.CCS.Common.Status.Status status)
        {
            this.DeviceInformation = deviceInformation;
            this.Status = status;
        }
    }

    /// <summary>
    /// Private setters make every member read-only once the constructor has run. No argument is
    /// checked, so null values pass straight through.
    /// </summary>
    public class IdentifyDeviceSpecifier
    {
        private HsiSid hsiSid;
        private string hostPath;
        private CallContext context;

        public HsiSid HsiSid
        {
            get { return this.hsiSid; }
            private set { this.hsiSid = value; }
        }

        public string HostPath
        {
            get { return this.hostPath; }
            private set { this.hostPath = value; }
        }

        public CallContext Context
        {
            get { return this.context; }
            private set { this.context = value; }
        }

        public IdentifyDeviceSpecifier(HsiSid sid, string hostPath, CallContext context)
        {
            this.HsiSid = sid;
            this.HostPath = hostPath;
            this.Context = context;
        }
    }
}
