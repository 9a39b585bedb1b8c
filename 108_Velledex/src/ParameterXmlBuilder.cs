/*
 * Turns one parameter definition from a resource file into a "Parameter" XML element and appends
 * it to a caller-supplied value element. WriteState resolves the definition's moniker to a
 * Reference, registers a MemberReferenceItem for it on the node with viewable and editable flags,
 * then reads that reference back to get the target NodeId. The static helpers read the
 * VariableType and Validity attributes, each using a ParameterContext built from the same
 * ParameterArguments and sharing the AttributeReadInfo passed by ref. An exception inside
 * WriteState becomes an ItemNotAccessible error status on the value element plus a log entry,
 * rather than being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Uid;
using Velledex.CCS.InformationModel.Framework.Common;
using UidXml = Velledex.CCS.InformationModel.Data.Constants.UidXml;

public class ParameterXmlBuilder : IStateWriter
{
    /// <summary>
    /// Store in which WriteState registers the parameter's MemberReferenceItem against the node.
    /// </summary>
    private readonly IReferenceStore uidContext;
    private readonly IStatusXmlFactory statusXmlFactory;
    private readonly IUidAttributeWriter uidAttributeWriter;
    private readonly ILogger logger;

    public ParameterXmlBuilder(IReferenceStore uidContext, IStatusXmlFactory statusXmlFactory,
                               IUidAttributeWriter uidAttributeWriter, ILogger logger)
    {
        this.uidContext = uidContext;
        this.statusXmlFactory = statusXmlFactory;
        this.uidAttributeWriter = uidAttributeWriter;
        this.logger = logger;
    }

    public string GetStateKey()
    {
        return "Parameter";
    }

    /// <summary>
    /// Builds and appends one Parameter element for arguments.GetDefinition(). On failure the value
    /// element gets an ElementStatus instead and nothing is appended, and nothing here undoes an
    /// AddReference call that already ran.
    /// </summary>
    public void WriteState(ParameterArguments arguments, ref AttributeReadInfo readInfo)
    {
        try
        {
            XElement singleParameterElement = arguments.GetDefinition();

            // Resolves the definition's moniker against the node, with readInfo threaded by ref
            // through this call and the attribute reads below.
            var result =
                ModelXmlExtensions.TranslateMoniker(arguments.GetNode(), singleParameterElement, ref readInfo, arguments.GetCallContext());

            // A failed translation is thrown as a StatusException carrying the translation status,
            // the SymbolName attribute and the node's SystemId, and the catch below turns it into
            // the error status and the log entry.
            if (!result.Status.IsSuccessful)
            {
                throw new StatusException(result.Status,
                                          string.Format(
                                              "Error translating moniker for parameter. {0}, systemId {1}",
                                              singleParameterElement.Attribute("SymbolName").Value,
                                              ((IConfigurationNode)arguments.GetNode()).AccessControlNode.SystemId));
            }

            Reference parameterReference = result.Reference;

            bool hasReadAccess = false;

            bool hasWriteAccess = false;

            XElement methodsElement = singleParameterElement.Element("Methods");

            // Editable only when a Methods child exists and its text converts to true, e.g.
            // <Methods>true</Methods> or <Methods>1</Methods>. Text that is not a boolean throws
            // FormatException and ends in the catch.
            if (methodsElement != null && (bool)methodsElement)
            {
                hasWriteAccess = true;
            }

            XElement returnElement = singleParameterElement.Element("Review");

            if (returnElement != null && (bool)returnElement)
            {
                hasReadAccess = true;
            }

            // The viewable flag comes from the parameter's Validity attribute, and any read
            // failure there makes it false.
            hasReadAccess = GetValidityFlag(parameterReference, new ParameterContext(arguments), statusXmlFactory, ref readInfo);

            // The identifier must cast to IDdAttributeAccessIdentifier, or an InvalidCastException
            // goes to the catch. Its key names the registered item and is used again for the
            // lookup after it.
            string attributeAccessKey = ((IDdAttributeAccessIdentifier)parameterReference.Identifier).GetAttributeAccessKeyAsString();

            MemberReferenceItem referenceItem = new MemberReferenceItem(attributeAccessKey, parameterReference, ((IConfigurationNode)arguments.GetNode()).WorkspaceHandle);
            referenceItem.SetViewable(hasReadAccess);
            referenceItem.SetEditable(hasWriteAccess);
            referenceItem.SetExpandedRecursively(true);

            uidContext.AddReference((INode)arguments.GetNode(), referenceItem);
            // Looked up by the same key the item was just added under. Its Target supplies the
            // NodeId attribute of the output.
            var parameterReferenceData = ((INode)arguments.GetNode()).GetReference(attributeAccessKey, arguments.GetCallContext());

            // A failed VariableType read does not abort the write: the element comes back with an
            // AttributeStatus child and is still embedded.
            XElement variableType = BuildVariableType(parameterReference, new ParameterContext(arguments), statusXmlFactory, ref readInfo);

            XElement displayLabel = singleParameterElement.Element("DisplayLabel");

            // The source text is normalized to the UidXml boolean constants, so forms such as "1"
            // or "True" are not copied into the output.
            if ((bool)displayLabel)
            {
                displayLabel = new XElement("DisplayLabel", UidXml.BoolTrue);
            }
            else
            {
                displayLabel = new XElement("DisplayLabel", UidXml.BoolFalse);
            }

            XElement displayUnits = singleParameterElement.Element("DisplayUnits");

            // Same normalization as DisplayLabel, applied to DisplayUnits.
            if ((bool)displayUnits)
            {
                displayUnits = new XElement("DisplayUnits", UidXml.BoolTrue);
            }
            else
            {
                displayUnits = new XElement("DisplayUnits", UidXml.BoolFalse);
            }

            // Child order is VariableType, DisplayLabel, DisplayValue, DisplayUnits, and
            // DisplayValue is always true whatever the definition says.
            XElement returnedParameter = new XElement("Parameter",
                                                      new XAttribute("NodeId", parameterReferenceData.Target.NodeId),
                                                      variableType,
                                                      displayLabel,
                                                      new XElement("DisplayValue", UidXml.BoolTrue),
                                                      displayUnits);

            // Bookmarks the element using ParameterUidGenerator, the runtime type of the DD item
            // and the reference identifier.
            uidAttributeWriter.AddBookmarkElement(returnedParameter, typeof(ParameterUidGenerator), parameterReference.DdItem.GetType(), parameterReference.Identifier);

            // Appended only after every step above has succeeded, so a failure never leaves a
            // partial Parameter element in the value element.
            arguments.GetValueElement().Add(returnedParameter);
        }
        catch (Exception e)
        {
            // The status goes on the value element itself, since no Parameter child was appended.
            this.statusXmlFactory.AddStatus(arguments.GetValueElement(), "ElementStatus",
                                            new Status(StatusCodes.InformationModelStatus.ItemNotAccessible, StatusType.Error, false));

            LogEntry logEntry = new LogEntry(string.Format("Error building XML for Resource File Parameter.  SystemId: {0}",
                                                           ((IConfigurationNode)arguments.GetNode()).AccessControlNode.SystemId),
                                             new List<string> { "Information Model", "ResourceFiles" }, TraceEventType.Error);

            // The exception travels in ExtendedProperties under "Exception" rather than in the
            // message text.
            logEntry.ExtendedProperties.Add("Exception", e);

            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Reads the VariableType attribute into a "VariableType" element. On success the element's
    /// text is the value's ToString(). On a failed read it carries an "AttributeStatus" child
    /// instead. Either way the element is returned and never null.
    /// </summary>
    public static XElement BuildVariableType(Reference reference, ParameterContext context, IStatusXmlFactory statusXmlFactory, ref AttributeReadInfo readInfo)
    {
        // Requests only the VariableType attribute for the reference, using the node's
        // configuration manager and workspace handle.
        var attributeResult = ConfigurationSynchronousWrapper.GetAttributes(((IConfigurationNode)context.GetNode()).ConfigurationManager, reference,
                                                                            ((IConfigurationNode)context.GetNode()).WorkspaceHandle,
                                                                            new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.VariableType) },
                                                                            context.GetCallContext());

        var varType = new XElement("VariableType");

        // Failure can happen at two levels, the whole request or the single attribute. Either
        // status is recorded on varType as an AttributeStatus child.
        if (!attributeResult.Status.IsSuccessful)
        {
            statusXmlFactory.AddStatus(varType, "AttributeStatus", attributeResult.Status);
        }
        else
        {
            // Single() throws unless exactly one result comes back. With one specifier requested,
            // zero or several results end the call with an exception rather than a status.
            var oneElement = attributeResult.AttributeResults.Single();

            if (!oneElement.Status.IsSuccessful)
            {
                statusXmlFactory.AddStatus(varType, "AttributeStatus", oneElement.Status);
            }
            else
            {
                // The text is whatever the value's ToString() gives.
                varType.Value = oneElement.Value.ToString();
            }
        }

        // An AttributeFailure entry for VariableType and this identifier is added to readInfo on
        // every call, whatever the read outcome.
        readInfo.Add(new AttributeFailure(AttributeNameEnum.VariableType, reference.Identifier));

        return varType;
    }

    /// <summary>
    /// Returns true only when the Validity attribute is read successfully and is true. Any read
    /// failure counts as not valid, and no status is written.
    /// </summary>
    public static bool GetValidityFlag(Reference reference, ParameterContext context, IStatusXmlFactory statusXmlFactory, ref AttributeReadInfo readInfo)
    {
        bool isValid = false;

        // The same single-attribute request as in BuildVariableType, here for Validity.
        var attributeResult = ConfigurationSynchronousWrapper.GetAttributes(((IConfigurationNode)context.GetNode()).ConfigurationManager, reference,
                                                                            ((IConfigurationNode)context.GetNode()).WorkspaceHandle,
                                                                            new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Validity) },
                                                                            context.GetCallContext());

        if (attributeResult.Status.IsSuccessful)
        {
            // Single() throws on zero or several results, whereas status failures simply leave the
            // result false.
            var oneElement = attributeResult.AttributeResults.Single();

            // The value is unboxed as bool, so a value that is not a boolean throws
            // InvalidCastException.
            if (oneElement.Status.IsSuccessful && (bool)oneElement.Value)
            {
                isValid = true;
            }
        }

        return isValid;
    }
}
