/*
 * Builds the XML element that describes one device-description parameter and appends it to an
 * element the caller supplies. The writer reads the parameter's Visibility, Validity and
 * VariableType attributes through the synchronous configuration wrapper and decides from them
 * whether to keep the parameter. If it is kept, the writer resolves a variable node reference and
 * adds a Parameter or MemberParameter element carrying the NodeId, the reference, the type and
 * bookmark data. Attribute reads are registered in the caller's AttributeReadInfo, and the
 * reference store gains one member reference entry for each node id generated.
 */
namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Common.Data;
    using Common.Data.ReferenceIdentifier;
    using Common.ExternalServices.DeviceServices.Interfaces;
    using Common.Logging.Interfaces;
    using Common.Status;
    using Configuration.Interfaces.Results;
    using Configuration.Interfaces.Specifiers;
    using Fdi.Interfaces;
    using Framework.Common;
    using System.Xml.Linq;
    using Configuration.Interfaces.Items.Reference;
    using InformationModel.Data;
    using Fdi.References;
    using Reference = Configuration.Interfaces.Items.Reference.Reference;

    /// <summary>
    ///     Represents a generator for a UID for a Parameter.
    /// </summary>
    public class ParameterUidGenerator
        : IElementWriter, IElementRefUpdater
    {
        #region Constructors

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="uidContext"></param>
        /// <param name="statusXmlFactory"></param>
        /// <param name="validityRule">identifies if invalid items are added.</param>
        /// <param name="referenceWriter"></param>
        /// <param name="logger"></param>
        /// <param name="attributeWriter"></param>
        public ParameterUidGenerator(
            IReferenceStore uidContext,
            IStatusXmlFactory statusXmlFactory,
            IValidityRule validityRule,
            IXmlReferenceWriter referenceWriter, ILogger logger,IUidAttributeWriter attributeWriter)
        {
            m_uidContext = uidContext;
            m_statusXmlFactory = statusXmlFactory;
            m_referenceWriter = referenceWriter;
            m_validityRule = validityRule;
            m_logger = logger;
            m_attributeWriter = attributeWriter;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        ///     Writes a UID for a Parameter.
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="appenderElementToModify"></param>
        /// <param name="drUidReference"></param>
        /// <param name="nodeContext"></param>
        /// <param name="attributeReadInfo"></param>
        public void WriteElement(
            XElement parentElement,
            XElement appenderElementToModify,
            Reference drUidReference,
            NodeContext nodeContext,
            ref AttributeReadInfo attributeReadInfo)
        {
            // Only StatusException is caught below, so exceptions of any other type propagate to
            // the caller and nothing is appended.
            try
            {
                var isValidParameter = true;
                var parameterElement = new XElement("Parameter");

                // Visibility is applied before anything else is added to the new parameter
                // element. A temporary Validity child carries the result and is removed again.
                parameterElement.Add(new XElement("Validity", true));
                ApplyVisibility(parentElement, drUidReference, nodeContext, attributeReadInfo, parameterElement);
                var visibilityValidityElement = parameterElement.Element("Validity");
                // The validity rule overrides visibility here. For example, a Validity of "false"
                // together with ShouldAddInvalidItems returning true still gives true, so hidden
                // parameters are kept when the rule allows invalid items.
                isValidParameter = visibilityValidityElement.Value != "false" || m_validityRule.ShouldAddInvalidItems(drUidReference.DdItem);
                visibilityValidityElement.Remove();

                // The configured Validity attribute is consulted only when invalid items are
                // excluded and the target element sits directly inside a Grid's Vectors/Vector. In
                // every other case the outcome of the visibility step stands.
                if (!m_validityRule.ShouldAddInvalidItems(drUidReference.DdItem) && !IsGridVectorMember(appenderElementToModify))
                {
                    var configurationNode = (IConfigurationNode)nodeContext.UidNode;
                    GetAttributesResult getAttributesResult;

                    getAttributesResult = ConfigurationSynchronousWrapper.GetAttributes(
                        configurationNode.ConfigurationManager,
                        drUidReference,
                        configurationNode.WorkspaceHandle,
                        new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Validity) },
                        nodeContext.CallContext);

                    // A failed read, or a failed per-attribute result, leaves isValidParameter as
                    // it was, so a read error never drops the parameter.
                    if (getAttributesResult.Status.IsSuccessful)
                    {
                        // Single throws unless exactly one result is returned. That exception is
                        // not a StatusException, so it leaves WriteElement.
                        AttributeResult attributeResult = getAttributesResult.AttributeResults.Single();

                        if (attributeResult.Status.IsSuccessful)
                        {
                            try
                            {
                                // A null or non-bool value makes the cast throw. The catch logs
                                // the exception and leaves the parameter valid.
                                if (!(bool)attributeResult.Value)
                                {
                                    isValidParameter = false;
                                }
                            }
                            catch (Exception exception)
                            {
                                LogEntry logEntry = new LogEntry(
                                    "Unhandled exception parsing validity.",
                                    new List<string> { "General", "Information Model" },
                                    null,
                                    TraceEventType.Error);

                                logEntry.ExtendedProperties.Add("Exception", exception);
                                m_logger.Log(logEntry);
                            }
                        }
                    }

                    // The Validity read is registered even when the read failed or was never
                    // evaluated.
                    attributeReadInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, drUidReference.Identifier));
                }

                if (isValidParameter)
                {
                    // hasReference is computed once and used for both node id generation and
                    // WriteReference, so both steps see the same answer for parentElement.
                    var hasReference = m_referenceWriter.HasReference(parentElement, drUidReference);
                    // The identifier must implement IFilterableDdAttributeAccessIdentifier.
                    // Otherwise an InvalidCastException escapes, because only StatusException is
                    // handled.
                    var attributeAccessKey = ((IFilterableDdAttributeAccessIdentifier)drUidReference.Identifier).GetAttributeAccessKeyWithoutIndexAsString();
                    // parameterElement is passed as the target, so a successful read adds the
                    // VariableType child to the new parameter element rather than to the appender.
                    var variableType = GetVariableType(parameterElement, drUidReference, nodeContext, ref attributeReadInfo);
                    // A failure here throws StatusException, which is caught below.
                    // parameterElement is then discarded and nothing is appended for this
                    // parameter.
                    var variableReference = GenerateVariableNodeId(drUidReference, nodeContext, attributeAccessKey, hasReference, variableType);

                    parameterElement.Add(new XAttribute("NodeId", variableReference.Target.NodeId));

                    // When the parent is Source, the element is renamed MemberParameter and
                    // receives member child elements before the reference is written.
                    if (parentElement.Name.LocalName == "Source")
                    {
                        parameterElement.Name = "MemberParameter";
                        MemberElementWriter.AddMemberElements(parameterElement, drUidReference, m_statusXmlFactory);
                    }

                    m_referenceWriter.WriteReference(parentElement, drUidReference, hasReference, parameterElement);
                    WriteUidAttributes(drUidReference, ref parameterElement);
                    // Appending is the last step, so the element only becomes part of the tree
                    // after every earlier step has succeeded.
                    appenderElementToModify.Add(parameterElement);
                }
            }
            catch (StatusException exception)
            {
                // The status is attached to appenderElementToModify, because the partially built
                // parameter element is never appended.
                m_statusXmlFactory.AddStatus(
                    appenderElementToModify,
                    "ElementStatus",
                    exception.Status);
            }
        }

        /// <summary>
        ///     Updates the UID of a Parameter referenced by a source node.
        /// </summary>
        /// <param name="sourceNode"></param>
        /// <param name="uidElement"></param>
        /// <param name="drUidReference"></param>
        /// <param name="nodeContext"></param>
        /// <param name="attributeReadInfo"></param>
        public void UpdateElementReference(IUidSourceNode sourceNode, XElement uidElement, Reference drUidReference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
        {
            // uidElement serves as both parent and target. The Menu/Table and Source name checks
            // therefore apply to uidElement itself, and the new element is appended into it.
            // sourceNode is not used.
            WriteElement(uidElement, uidElement, drUidReference, nodeContext, ref attributeReadInfo);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Builds reference info for the variable behind the item, records a MemberReferenceItem
        /// for the current UID node in the reference store, and then inserts the reference into
        /// that node and returns it. Store and node change only after the build has succeeded.
        /// </summary>
        private IReference GenerateVariableNodeId(Reference drDdItem, NodeContext nodeContext, string attributeAccessKey, bool hasReference, VariableTypeEnum variableType)
        {
            var configurationNode = (IConfigurationNode)nodeContext.UidNode;
            ReferenceInfo resolvedVariableRI;
            Status tempSt = VariableReferenceProviderUtility.TryBuildVariableReference(
               drDdItem,
               configurationNode.ConfigurationManager,
               configurationNode.AccessControlNode,
               configurationNode.WorkspaceHandle,
               attributeAccessKey,
               hasReference,
               false,
               false,
               typeof( InformationModel.BrowseFiltering.HasComponentPrivate ),
               variableType,
               out resolvedVariableRI);

            // A failed build stops here before the reference store or the node is modified.
            // WriteElement turns the exception into an ElementStatus entry.
            if(!tempSt.IsSuccessful)
            {
                throw new StatusException(tempSt, "Error generating Parameter UID.  Failed to get Variable Type.");
            }

            var memberReferenceItem = new MemberReferenceItem(
               attributeAccessKey,
               drDdItem,
               configurationNode.WorkspaceHandle);

            // The store entry is keyed by the UID node and holds the access key, the item and the
            // workspace handle used for the reference.
            m_uidContext.AddReference((INode)nodeContext.UidNode, memberReferenceItem);

            // Create the reference to this node from the current variable node.
            return ((INode)nodeContext.UidNode).InsertReference(resolvedVariableRI);
        }

        /// <summary>
        ///     Determines the variable type.
        /// </summary>
        /// <param name="appenderElementToModify"></param>
        /// <param name="drDdItem"></param>
        /// <param name="nodeContext"></param>
        /// <param name="attributeReadInfo"></param>
        /// <returns></returns>
        private VariableTypeEnum GetVariableType(
            XElement appenderElementToModify,
            Reference drDdItem,
            NodeContext nodeContext,
            ref AttributeReadInfo attributeReadInfo)
        {
            // Stays Unknown when the VariableType read fails. That value is still passed on to node id
            // generation.
            var variableType = VariableTypeEnum.Undefined;
            // Only a successful read attaches the VariableType element to the target. When the
            // read fails, the status is written onto variableTypeElement, which stays detached.
            var configurationNode = (IConfigurationNode)nodeContext.UidNode;

            var getAttributesResult = ConfigurationSynchronousWrapper.GetAttributes(
                configurationNode.ConfigurationManager,
                drDdItem,
                configurationNode.WorkspaceHandle,
                new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.VariableType) },
                nodeContext.CallContext);

            var variableTypeElement = new XElement("VariableType");

            if (getAttributesResult.Status.IsSuccessful)
            {
                AttributeResult operationResult = getAttributesResult.AttributeResults.Single();

                if (operationResult.Status.IsSuccessful)
                {
                    // The boxed value is unboxed as VariableTypeEnum, and the element text is that
                    // value's ToString output.
                    variableType = (VariableTypeEnum)operationResult.Value;
                    variableTypeElement.Value = operationResult.Value.ToString();
                    appenderElementToModify.Add(variableTypeElement);
                }
                else
                {
                    m_statusXmlFactory.AddStatus(
                        variableTypeElement,
                        "AttributeStatus",
                        operationResult.Status);
                }
            }
            else
            {
                m_statusXmlFactory.AddStatus(
                    variableTypeElement,
                    "AttributeStatus",
                    getAttributesResult.Status);
            }

            // The VariableType read is recorded whatever the outcome, matching the Validity and Visibility
            // reads.
            attributeReadInfo.Add(new AttributeFailure(AttributeNameEnum.VariableType, drDdItem.Identifier));
            return variableType;
        }

        /// <summary>
        ///     Resets the validity of a parameter within a Menu or Table to false when the parameter is not visible.
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="drDdItem"></param>
        /// <param name="nodeContext"></param>
        /// <param name="attributeReadInfo"></param>
        /// <param name="parameterElement"></param>
        private void ApplyVisibility(
            XElement parentElement,
            Reference drDdItem,
            NodeContext nodeContext,
            AttributeReadInfo attributeReadInfo,
            XElement parameterElement)
        {
            // XName comparison with a string matches names that have no namespace. Parameters
            // under any other parent are neither read for visibility nor registered.
            if (parentElement.Name != "Menu" && parentElement.Name != "Table")
            {
                return;
            }

            var configurationNode = (IConfigurationNode)nodeContext.UidNode;

            var getAttributesResult = ConfigurationSynchronousWrapper.GetAttributes(
                configurationNode.ConfigurationManager,
                drDdItem,
                configurationNode.WorkspaceHandle,
                new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Visibility) },
                nodeContext.CallContext);

            if (getAttributesResult.Status.IsSuccessful)
            {
                AttributeResult attributeResult = getAttributesResult.AttributeResults.Single();

                // Only a successful read returning false clears validity. A failed read, or a
                // value of true, leaves the temporary Validity element at true.
                if (attributeResult.Status.IsSuccessful && !(bool)attributeResult.Value)
                {
                    XElement validityElement = parameterElement.Element("Validity");

                    // Guards against a missing Validity child. WriteElement always adds one before
                    // calling this method.
                    if (validityElement != null)
                    {
                        validityElement.Value = "false";
                    }

                    LogEntry logEntry = new LogEntry(
                        "Resetting Validity to false due to Visibility being false within a Menu or Table.",
                        new List<string> { "General", "Information Model" },
                        null,
                        TraceEventType.Information);

                    m_logger.Log(logEntry);
                }
            }

            // The Visibility read is registered whatever its outcome, but only for parameters
            // under Menu or Table.
            attributeReadInfo.Add(new AttributeFailure(AttributeNameEnum.Visibility, drDdItem.Identifier));
        }

        /// <summary>
        ///     Writes the UID attributes of the element.
        /// </summary>
        /// <param name="drDdItem"></param>
        /// <param name="element"></param>
        private void WriteUidAttributes(Reference drDdItem, ref XElement element)
        {
            // The bookmark is keyed by this generator's runtime type, the runtime type of the item
            // and the item's identifier.
            m_attributeWriter.AddBookmarkElement(element, GetType(), drDdItem.DdItem.GetType(), drDdItem.Identifier);
        }

        /// <summary>
        ///     Determines if the element is a member of a Vector within the Vectors of a Grid.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private bool IsGridVectorMember(XElement element)
        {
            // Only the three direct ancestors are checked. For example, Grid > Vectors > Vector >
            // element gives true, while Grid > Vectors > element or a Vector element outside
            // Vectors gives false.
            bool isGridVectorMember = false;
            XElement vectorElement = element.Parent;

            if (vectorElement != null && vectorElement.Name == "Vector")
            {
                XElement vectorsElement = vectorElement.Parent;

                if (vectorsElement != null && vectorsElement.Name == "Vectors")
                {
                    XElement gridElement = vectorsElement.Parent;

                    if (gridElement != null && gridElement.Name == "Grid")
                    {
                        isGridVectorMember = true;
                    }
                }
            }

            return isGridVectorMember;
        }

        #endregion Private Methods

        #region Private Variables

        /// <summary>
        /// Receives one MemberReferenceItem for each node id generated.
        /// </summary>
        private readonly IReferenceStore m_uidContext;
        /// <summary>
        /// Writes status children for StatusException failures and for attribute-read failures.
        /// </summary>
        private readonly IStatusXmlFactory m_statusXmlFactory;
        /// <summary>
        /// Decides whether parentElement already holds a reference to the item and writes the
        /// reference onto the parameter element.
        /// </summary>
        private readonly IXmlReferenceWriter m_referenceWriter;
        /// <summary>
        /// Decides per item whether invalid or hidden parameters are still written, which also
        /// bypasses the Validity attribute read.
        /// </summary>
        private readonly IValidityRule m_validityRule;
        /// <summary>
        /// Receives the error entry for validity values that fail the bool cast and the information
        /// entry when visibility resets validity.
        /// </summary>
        private readonly ILogger m_logger;
        private readonly IUidAttributeWriter m_attributeWriter;

        #endregion Private Variables
    }
}
