/*
 * Holds the identifying header fields of a device description as values fixed at construction. The
 * setters are private, so code outside the class can read them but cannot change them after the
 * constructor runs.
 */
namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Header of a device description (DD): the device it describes, its revisions, profile and layout.
    /// </summary>
    public class DdHeaderInformation
    {
        /// <summary>
        /// Copies each argument unchanged into the property of the same name and validates nothing,
        /// so the two extension strings may be null or empty as passed.
        /// </summary>
        public DdHeaderInformation(uint mfrId, uint deviceType, uint deviceRev, uint ddRev, EddProfile eddProfile,
            LayoutType layout, uint majorRev, uint minorRev, uint toolRelease, string manufacturerExt, string deviceTypeExt)
        {
            MfrId = mfrId;
            DeviceType = deviceType;
            DeviceRev = deviceRev;
            DdRev = ddRev;
            EddProfile = eddProfile;
            Layout = layout;
            MajorRev = majorRev;
            MinorRev = minorRev;
            ToolRelease = toolRelease;
            ManufacturerExt = manufacturerExt;
            DeviceTypeExt = deviceTypeExt;
        }

        public uint MfrId { get; private set; }
        public uint DeviceType { get; private set; }
        public uint DeviceRev { get; private set; }
        public uint DdRev { get; private set; }
        /// <summary>
        /// EddProfile and Layout keep their enum values exactly as passed, with no range check.
        /// </summary>
        public EddProfile EddProfile { get; private set; }
        public LayoutType Layout { get; private set; }
        public uint MajorRev { get; private set; }
        public uint MinorRev { get; private set; }
        public uint ToolRelease { get; private set; }
        public string ManufacturerExt { get; private set; }
        public string DeviceTypeExt { get; private set; }
    }
}
