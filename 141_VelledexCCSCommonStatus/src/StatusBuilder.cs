namespace Velledex.CCS.Common.Status
{
    /// <summary>
    /// Builds a status. A fresh builder builds the empty status (no data, type InformationModel, not successful),
    /// which the UID XML writes as the placeholder AttributeStatus of a label or help not read yet.
    /// </summary>
    public class StatusBuilder
    {
        /// <summary>Builds the status.</summary>
        public Status BuildStatus()
        {
            return new Status();
        }
    }
}
