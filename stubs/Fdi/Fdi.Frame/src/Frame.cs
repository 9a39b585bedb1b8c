// Stand-in for the frame interfaces of Fdi.Frame (FDI host libraries): what the host hands a UIP
// at Init (IFrame, IFrame2 in the later version), the audit trail and the user settings it
// offers, and a hosting property.
using Fdi.Frame.Ui;

namespace Fdi.Frame
{
    public interface IFrame
    {
        IFrameUi FrameUi { get; }
    }

    public interface IFrame2 : IFrame
    {
    }

    public interface IAuditTrail
    {
        void Notify(FdiList<AuditTrail.AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification);
    }

    /// <summary>The per-user settings store of the frame; the project's code only passes it on.</summary>
    public interface IUserSettings
    {
    }

    /// <summary>A named value the host publishes to its UIPs.</summary>
    public class HostProperty
    {
        public string Key { get; set; }

        public object Value { get; set; }
    }
}

namespace Fdi.Frame.AuditTrail
{
    /// <summary>One entry of an audit-trail notification: the text describing what changed.</summary>
    public class AuditTrailNotification
    {
        public string Descriptor { get; set; }
    }
}
