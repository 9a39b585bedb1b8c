/*
 * Plain data holder for one information-model node: its NodeId, BrowseName, BrowsePath and
 * TypeDefinition, each a settable property over a private field. There is no constructor or
 * validation, so a new Node starts with null strings and a null TypeDefinition until callers
 * assign them.
 */
using System.Xml.Serialization;

namespace Velledex.CCS.InformationModel.Data
{
    public class Node
    {
        private NodeId nodeId;
        private string browseName;
        private string browsePath;

        private BaseObjectType typeDefinition;

        public NodeId NodeId
        {
            get
            {
                return this.nodeId;
            }
            set
            {
                this.nodeId = value;
            }
        }

        public string BrowseName
        {
            get
            {
                return this.browseName;
            }
            set
            {
                this.browseName = value;
            }
        }

        /// <summary>
        /// Stored apart from BrowseName; setting one never updates the other, and nothing here
        /// keeps them consistent.
        /// </summary>
        public string BrowsePath
        {
            get
            {
                return this.browsePath;
            }
            set
            {
                this.browsePath = value;
            }
        }

        public BaseObjectType TypeDefinition
        {
            get
            {
                return this.typeDefinition;
            }
            set
            {
                this.typeDefinition = value;
            }
        }
    }
}
