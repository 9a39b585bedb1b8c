namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// Represents User Interface Description (UID) Model Information.
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.Compare.Interfaces.ModelInfo" />
    public class UidModelInfo : ModelInfo
    {
        /// <summary>
        /// UID Base Model.
        /// </summary>
        private readonly IUidBase uid;

        /// <summary>
        /// Initializes a new instance of the <see cref="UidModelInfo" /> class.
        /// </summary>
        /// <param name="uid">The UID.</param>
        /// <param name="uidContentInfo">The UID content information.</param>
        public UidModelInfo(IUidBase uid, UidContentInfo uidContentInfo)
            : base(uidContentInfo)
        {
            // The UID is not checked and may be null, unlike the models that
            // ModelCollectionBuilderSpecifier requires.
            this.uid = uid;
        }

        /// <summary>
        /// Gets UID Base Model.
        /// </summary>
        /// <value>
        /// The UID.
        /// </value>
        public IUidBase Uid => this.uid;
    }
}
