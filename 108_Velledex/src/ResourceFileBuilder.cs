/*
 * Base for builders that turn a resource file definition into XML under the parameter's value
 * element. There are two paths. If the rules mark the builder's UidType as a sub-uid, the
 * definition's full XML is stored as one referenced item and linked by NodeId. Otherwise an
 * element is built whose Items are filled by the state writers looked up from each child's element
 * name. Any exception on either path is logged and replaced with a format-error status element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using static Velledex.CCS.InformationModel.Data.Constants;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public abstract class ResourceFileBuilder
{
    private readonly IStatusXmlFactory _statusXmlFactory;
    private readonly IStateWriterLookup _stateWriterLookup;
    private readonly IReferenceStore _uidContext;
    private readonly ISubUidRules _subUidRules;
    private readonly ILogger _logger;
    /// <summary>
    /// Decides between the referenced path and the items path; the sub-uid rules are asked about it
    /// on every call.
    /// </summary>
    private readonly UidType refType;
    /// <summary>
    /// Name of the element produced, and part of every resource key.
    /// </summary>
    protected string ResourceElementName;

    protected ResourceFileBuilder(UidType aType, string aAttr, IStatusXmlFactory statusXmlFactory, IStateWriterLookup stateWriterLookup, IReferenceStore uidContext, ISubUidRules subUidRules, ILogger logger)
    {
        _subUidRules = subUidRules;
        _logger = logger;
        refType = aType;
        ResourceElementName = aAttr;
        _statusXmlFactory = statusXmlFactory;
        _stateWriterLookup = stateWriterLookup;
        _uidContext = uidContext;
    }

    /// <summary>
    /// Exactly one element is appended on every call: the generated one, or on failure the error
    /// status. Errors from the item writers can also reach the caller through readInfo.
    /// </summary>
    public void WriteState(ParameterArguments data, ref AttributeReadInfo readInfo)
    {
        XElement element;
        try
        {
            if (_subUidRules.IsSubUid(refType))
            {
                element = GenerateForReferencable(new ParameterContext(data));
            }
            else
            {
                element = GenerateWithItems(new ParameterContext(data), ref readInfo);
            }
        }
        catch (Exception e)
        {
            LogEntry log = new LogEntry(string.Format("Exception generating Resource File layout {0},  for device: {1}", ResourceElementName, ((IConfigurationNode)data.GetNode()).AccessControlNode.SystemId), new List<string> { "Information Model", "ResourceFiles" }, TraceEventType.Error);
            log.ExtendedProperties.Add("Exception", e);
            _logger.Log(log);
            element = _statusXmlFactory.CreateStatusElement("ElementStatus", new Status(StatusCodes.InformationModelStatus.ResourceFilesElementFormatError, StatusType.Good, false));
        }
        data.GetValueElement().Add(element);
    }

    /// <summary>
    /// The definition's XML is serialized whole into one stored item, keyed by its element path.
    /// The result only refers to it by NodeId, with fixed Review, Validity and Visibility flags.
    /// </summary>
    private XElement GenerateForReferencable(ParameterContext item)
    {
        XElement aDef = item.GetElement();
        string targetUidString = CreateResourceKey(aDef);
        XElement itemLabel = new XElement("Label", _statusXmlFactory.CreateEmptyElement());

        // An empty or missing Label keeps the empty placeholder built above.
        if (item.GetElement().Element("Label") != null &&
            !string.IsNullOrEmpty(item.GetElement().Element("Label").Value))
        {
            itemLabel = new XElement("Label", item.GetElement().Element("Label").Value);
        }
        // The key from CreateResourceKey is used both to register the item and to resolve it on
        // the next lines, so the two must match.
        ChartDataItem targetValue = new ChartDataItem(targetUidString, aDef.ToString());
        _uidContext.AddReference((INode)item.GetNode(), targetValue);
        Reference reference = ((INode)item.GetNode()).GetReference(targetUidString, item.GetCallContext());
        return new XElement(ResourceElementName,
            new XAttribute("NodeId", reference.Target.NodeId),
            new XElement("Review", UidXml.BoolFalse),
            new XElement("Validity", UidXml.BoolTrue),
            new XElement("Visibility", UidXml.BoolTrue),
            itemLabel,
            new XElement("Help", _statusXmlFactory.CreateEmptyElement()),
            new XElement("Bookmark", _statusXmlFactory.CreateStatusElement("AttributeStatus", new Status(StatusCodes.InformationModelStatus.ResourceFilesStatus, StatusType.Good, false))));
    }

    /// <summary>
    /// The key joins the builder's element name with the definition's element path. For example, a
    /// builder named "Chart" gives "resourceChart_" followed by that path.
    /// </summary>
    public string CreateResourceKey(XElement item)
    {
        return "resource" + ResourceElementName + "_" + ModelXmlExtensions.GetElementPath(item);
    }

    /// <summary>
    /// Builds the resource element, copies the defined label into it and lets the registered
    /// state writers fill its Items from the items of the definition.
    /// </summary>
    /// <param name="item">current item to be processed</param>
    /// <param name="readInfo">where errors are reported to</param>
    /// <returns type="XElement">item processed</returns>
    private XElement GenerateWithItems(ParameterContext item, ref AttributeReadInfo readInfo)
    {
        // Later steps assume the built element already has Label and Items children.
        XElement aNewElement = ModelXmlExtensions.BuildDataElement(ResourceElementName, _statusXmlFactory);
        XElement label = item.GetElement().Element("Label");
        if (label != null && !string.IsNullOrEmpty(label.Value))
        {
            aNewElement.Element("Label").Value = label.Value;
        }
        XElement aItemsXe = aNewElement.Element("Items");
        // The definition must have an Items child. Without one this throws; WriteState catches it,
        // but Transform passes it on.
        foreach (XElement itemSurrogate in item.GetElement().Element("Items").Elements())
        {
            // Children with no registered writer are skipped silently. Each writer appends its
            // output straight into the new element's Items.
            IStateWriter writer = _stateWriterLookup.GetStateWriter(itemSurrogate.Name.LocalName);
            if (writer != null)
            {
                writer.WriteState(new ParameterArguments(itemSurrogate, aItemsXe, item.GetNode(), item.GetCallContext()), ref readInfo);
            }
        }
        return aNewElement;
    }

    /// <summary>
    /// Public entry to the items path that skips the sub-uid check and does no exception handling.
    /// </summary>
    public XElement Transform(ParameterContext item, ref AttributeReadInfo readInfo)
    {
        return GenerateWithItems(item, ref readInfo);
    }
}
