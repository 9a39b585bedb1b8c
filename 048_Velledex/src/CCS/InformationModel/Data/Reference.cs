namespace Velledex.CCS.InformationModel.Data
{
    using System;

    /// <summary>
    /// Unlike ReferenceInfo, all members are settable and none are checked, so any of them may be
    /// null.
    /// </summary>
    public class Reference : IReference
    {
        /// <summary>
        /// Source of this reference.
        /// </summary>
        public NodeId Source { get; set; }

        /// <summary>
        /// Target of this reference.
        /// </summary>
        public Node Target { get; set; }

        /// <summary>
        /// Type of this reference.
        /// </summary>
        public BaseReferenceType Type { get; set; }

        /// <summary>
        /// Identifier for this reference.
        /// This can be used as an identifier when multiple references of the
        /// same type to the node with the same browse name.
        /// </summary>
        public string Id { get; set; }
    }
}
