namespace Velledex.DeviceUI.Compare.Interfaces
{
    /// <summary>
    /// Class ModelInfo.
    /// </summary>
    public abstract class ModelInfo
    {
        /// <summary>
        /// The UID content information.
        /// </summary>
        private readonly UidContentInfo uidContentInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelInfo" /> class.
        /// </summary>
        /// <param name="uidContentInfo">Information about the UID content.</param>
        protected ModelInfo(UidContentInfo uidContentInfo)
        {
            // Not checked, so UidContentInfo may be null for either subclass, and callers must
            // allow for it.
            this.uidContentInfo = uidContentInfo;
        }

        /// <summary>
        /// Gets the UID content information.
        /// </summary>
        /// <value>Information about the UID content.</value>
        public UidContentInfo UidContentInfo => this.uidContentInfo;
    }
}
