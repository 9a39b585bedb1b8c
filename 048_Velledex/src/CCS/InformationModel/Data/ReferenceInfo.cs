namespace Velledex.CCS.InformationModel.Data
{
    using System;

    /// <summary>
    /// Represents a reference to a node from a parent
    /// </summary>
    public class ReferenceInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceInfo" /> class.
        /// </summary>
        /// <param name="referenceType">Type of the reference.</param>
        /// <param name="nodeInfo">The node information.</param>
        /// <param name="id">The identifier.</param>
        /// <exception cref="ArgumentException">
        /// Reference type is nullReference type
        /// or
        /// Node info is nullNodeinfo
        /// or
        /// id parameter cannot be empty.id
        /// </exception>
        public ReferenceInfo(BaseReferenceType referenceType, NodeInfo nodeInfo, string id)
        {
            // Null arguments raise ArgumentException rather than ArgumentNullException, so callers
            // catching the latter will not see these.
            if (referenceType == null)
            {
                throw new ArgumentException("Reference type is null", nameof(referenceType));
            }

            if (nodeInfo == null)
            {
                throw new ArgumentException("Node info is null", nameof(nodeInfo));
            }

            // An explicit id must be non-empty; to fall back to the browse name, use the
            // two-argument constructor.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id parameter cannot be empty.", nameof(id));
            }

            // Values are fixed after construction; the setters are private.
            this.ReferenceType = referenceType;
            this.NodeInfo = nodeInfo;
            this.Id = id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceInfo" /> class.
        /// </summary>
        /// <param name="referenceType">Type of the reference.</param>
        /// <param name="nodeInfo">The node information.</param>
        /// <exception cref="ArgumentException">
        /// Reference type is nullReference type
        /// or
        /// Node info is nullNodeinfo
        /// </exception>
        public ReferenceInfo(BaseReferenceType referenceType, NodeInfo nodeInfo)
        {
            if (referenceType == null)
            {
                throw new ArgumentException("Reference type is null", nameof(referenceType));
            }

            if (nodeInfo == null)
            {
                throw new ArgumentException("Node info is null", nameof(nodeInfo));
            }

            this.ReferenceType = referenceType;
            this.NodeInfo = nodeInfo;
            // The browse name becomes the id, so two references of the same type to nodes with one
            // browse name get the same id unless the three-argument constructor gives distinct
            // ones.
            this.Id = nodeInfo.BrowseName;
        }

        /// <summary>
        /// Gets the reference type.
        /// </summary>
        public BaseReferenceType ReferenceType { get; private set; }

        /// <summary>
        /// Gets the node info.
        /// </summary>
        public NodeInfo NodeInfo { get; private set; }

        /// <summary>
        /// Used to identify this reference.
        /// </summary>
        public string Id { get; private set; }
    }
}
