/*
 * Gives a string id value equality, so two separate NodeId objects with the same Id count as the
 * same node. Typed Equals, Equals(object) and != all route through the == operator, and
 * GetHashCode uses Id so hashing agrees with that rule.
 */
namespace Velledex.CCS.InformationModel.Data
{
    using System;

    public class NodeId : IEquatable<NodeId>
    {
        private string m_nodeId;

        public NodeId(string id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id
        {
            get
            {
                return m_nodeId;
            }

            set
            {
                m_nodeId = value;
            }
        }

        public bool Equals(NodeId node)
        {
            return this == node;
        }

        public override bool Equals(object other)
        {
            // A non-NodeId argument becomes null here, so the result is false.
            return this.Equals(other as NodeId);
        }

        public override int GetHashCode()
        {
            // Equal nodes share an Id, so they get equal hash codes.
            return this.Id.GetHashCode();
        }

        public static bool operator ==(NodeId nodeId1, NodeId nodeId2)
        {
            // The same instance, or two nulls, is equal before any Id is read.
            if (ReferenceEquals(nodeId1, nodeId2))
            {
                return true;
            }

            if (nodeId1 is null || nodeId2 is null)
            {
                return false;
            }

            // String == compares ordinally, so case matters; two nodes whose Id is null are also
            // equal.
            return nodeId1.Id == nodeId2.Id;
        }

        public static bool operator !=(NodeId nodeId1, NodeId nodeId2) =>
            !(nodeId1 == nodeId2);

        public override string ToString() => this.Id;
    }
}
