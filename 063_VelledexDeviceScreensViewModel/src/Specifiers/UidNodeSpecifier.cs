using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Names the UID node a bulk-edit layout renders.
    /// </summary>
    public class UidNodeSpecifier : IUidNodeSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UidNodeSpecifier"/> class.
        /// </summary>
        /// <param name="uidNode">The UID node.</param>
        public UidNodeSpecifier(IUid uidNode)
        {
            this.UidNode = uidNode;
        }

        /// <summary>
        /// Gets the UID node.
        /// </summary>
        public IUid UidNode { get; }
    }
}
