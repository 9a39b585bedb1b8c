using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Compare Node Details for node selection change event arguments
    /// </summary>
    public class CompareNodeDetails
    {
        /// <summary>
        /// Gets the details of previously selected node.
        /// </summary>
        public INodeDetails NodeDetailsFrom { get; private set; }

        /// <summary>
        /// Gets the details of newly selected node ie. destination selected node.
        /// </summary>
        public INodeDetails NodeDetailsTo { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareNodeDetails"/> class.
        /// </summary>
        /// <param name="nodeDetailsFrom">Node details of previously selected node.</param>
        /// <param name="nodeDetailsTo">Node details of newly selected node.</param>
        public CompareNodeDetails(INodeDetails nodeDetailsFrom, INodeDetails nodeDetailsTo)
        {
            // Both sides are kept as given and neither is checked, so either may be null, for
            // example when there was no earlier selection.
            this.NodeDetailsFrom = nodeDetailsFrom;
            this.NodeDetailsTo = nodeDetailsTo;
        }
    }
}
