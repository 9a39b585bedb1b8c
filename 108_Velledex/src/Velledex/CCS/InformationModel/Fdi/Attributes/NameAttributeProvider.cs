/*
 * Serves a single readable attribute, Name, for configuration reference nodes, and takes its value
 * from the node's DdItem cast to IdedItem. BeginReadAttributes first validates the requested
 * names, then builds one result with a Good status. It returns an AsyncResult that is already set
 * as completed with that list, and EndReadAttributes unwraps it. The node must be an
 * IConfigurationReferenceNode whose DdItem is an IdedItem, or the casts throw
 * InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;


namespace Velledex.CCS.InformationModel.Fdi.Attributes
{
    public class NameAttributeProvider : IAttributeProvider
    {
        /// <summary>
        /// Fixed list of supported names; CheckAttributeExists tests requests against it.
        /// </summary>
        private readonly List<string> attributes;
        
        public NameAttributeProvider()
        {
            attributes = new List<string>
            {
                "Name"
            };
        }

        public IEnumerable<string> GetReadableAttributes()
        {
            return attributes;
        }

        public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback,
            object state)
        {
            var resultsList = new List<AttributeReadResult>();

            // Throws ArgumentException before any cast runs, unless exactly one non-empty,
            // supported name is requested.
            CheckAttributeExists(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node);
            //Name is defined as the node name within fhe association
            var name =
                ((IdedItem) ((IConfigurationReferenceNode) internalReadSpecifier.Node)
                    .ConfigurationReference.DdItem)
                .Name;
            // The value is whatever Name holds, including null; the status is Good in every case.
            var attName = new AttributeReadResult()
            {
                AttributeName = "Name",
                AttributeValue = name,
                Status = new Status(null, StatusType.Good, true)
            };
            resultsList.Add(attName);
            // The result is marked completed before it is returned, so no work remains pending for
            // EndReadAttributes.
            var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
            asyncResult.SetAsCompleted(resultsList, null, true);
            return asyncResult;
        }

        public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
        {
            // Casts back to the type that BeginReadAttributes creates; any other IAsyncResult
            // throws InvalidCastException.
            return ((AsyncResult<IEnumerable<AttributeReadResult>>) asyncResult).EndInvoke();
        }

        /// <summary>
        /// Checks that exactly the 'Name' attribute is requested and throws if a different attribute
        /// is requested
        /// </summary>
        private void CheckAttributeExists(IEnumerable<string> attributes, INode node)
        {
            IList<string> attributeList;

            // Reuses the caller's list when it already is one; otherwise the sequence is
            // materialised once, so Count and First do not re-enumerate it.
            switch (attributes)
            {
                case IList<string> list:
                    attributeList = list;
                    break;
                default:
                    attributeList = attributes.ToList();
                    break;
            }

            // Example: an empty request fails here, and so does ["Name", "Name"]; duplicates are
            // not collapsed.
            if (attributeList.Count() != 1)
            {
                throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute Name.");
            }

            if (string.IsNullOrEmpty(attributeList.First()))
            {
                throw new ArgumentException(
                    string.Format("Attribute can not be null or empty", new object[0]));
            }

            // Uses this. because the parameter shadows the field; Contains is case-sensitive, so
            // "name" is rejected.
            if (!this.attributes.Contains(attributeList.First()))
            {
                throw new ArgumentException(string.Format(
                    "Attribute {0} does exists for the IMS attribute provider for node {1}", attributeList.First(),
                    node.NodeId));
            }
        }
    }
}
