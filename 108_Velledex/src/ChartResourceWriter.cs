/*
 * Builds the chart part of a resource file from a chart source element and appends it to the
 * parameter's value element. WriteState asks the sub uid rules which form to build. The compact
 * form registers the whole chart as one reference and emits a Chart element linked by NodeId. The
 * full form walks every Source, translating each Parameter into a MemberParameter and registering
 * each vertical axis. Every item is added to the reference store under an id before the node is
 * asked for a reference by that same id. If building fails, WriteState logs the error and writes a
 * status element in place of the chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using static Velledex.CCS.InformationModel.Data.Constants;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Class ChartResourceWriter.
/// </summary>
public class ChartResourceWriter : IStateWriter, IXmlTransformer
{
    /// <summary>
    /// Reference store shared by both build forms; the chart, each member parameter and each axis
    /// are added here before their NodeId is looked up.
    /// </summary>
    private readonly IReferenceStore _uidContext;
    private readonly IStatusXmlFactory _statusXmlFactory;
    /// <summary>
    /// Consulted once per WriteState call to choose between the compact and the full chart form.
    /// </summary>
    private readonly ISubUidRules _subUidRules;
    /// <summary>
    /// Used only to attach a bookmark element to each generated MemberParameter.
    /// </summary>
    private readonly IUidAttributeWriter _attributeWriter;
    private readonly ILogger _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChartResourceWriter" /> class.
    /// </summary>
    /// <param name="uidContext">The uid context.</param>
    /// <param name="statusXmlFactory">The status xml factory.</param>
    /// <param name="subUidRules">The sub uid rules.</param>
    /// <param name="attributeWriter">The uid attribute writer.</param>
    /// <param name="logger">The logger.</param>
    public ChartResourceWriter(IReferenceStore uidContext, IStatusXmlFactory statusXmlFactory, ISubUidRules subUidRules, IUidAttributeWriter attributeWriter, ILogger logger)
    {
        _uidContext = uidContext;
        _statusXmlFactory = statusXmlFactory;
        _subUidRules = subUidRules;
        _attributeWriter = attributeWriter;
        _logger = logger;
    }

    /// <summary>
    /// Gets the UID type.
    /// </summary>
    /// <returns>System.String.</returns>
    public string GetStateKey()
    {
        return "Chart";
    }

    /// <summary>
    /// Build the attributes and child elements of the UID xml element.
    /// </summary>
    /// <param name="arguments"></param>
    /// <param name="info"></param>
    public void WriteState(ParameterArguments arguments, ref AttributeReadInfo info)
    {
        XElement element = null;
        try
        {
            // When Chart counts as a sub uid, only the compact element with a NodeId is built and
            // info is left untouched; otherwise the full chart is built and info is passed on to
            // the moniker translation of its parameters.
            if (_subUidRules.IsSubUid(UidType.Chart))
            {
                element = BuildChartXml(new ParameterContext(arguments));
            }
            else
            {
                element = BuildChartXml(new ParameterContext(arguments), ref info);
            }
        } catch (Exception exception) {
            // Any exception from either builder, such as a missing Parameters element or a
            // VerticalAxis count other than one, is replaced by a Bad ResourceFileGenerationFailed
            // status element; the log entry records the SystemId and keeps the exception as an
            // extended property.
            element = _statusXmlFactory.CreateStatusElement("ElementStatus", new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.ResourceFileGenerationFailed, StatusType.Bad, false));
            LogEntry logEntry = new LogEntry(string.Format("Error building XML for Resource File Chart.  SystemId: {0}", ((IConfigurationNode)arguments.GetNode()).AccessControlNode.SystemId), new List<string> { "Information Model", "ResourceFiles" }, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }
        // Outside the try so that the built chart or the failure status both end up in the value
        // element.
        arguments.GetValueElement().Add(element);
    }

    /// <summary>
    /// Gets the uid of the specified chart.
    /// </summary>
    /// <param name="source">The chart.</param>
    /// <returns>System.String.</returns>
    public static string CreateChartResourceId(XElement source)
    {
        // The id is the prefix followed by the element path; for example, a path of P gives
        // "resourceChart_P". Two charts get distinct ids only if their paths differ.
        return "resourceChart_" + ModelXmlExtensions.GetElementPath(source);
    }

    /// <summary>
    /// Builds the full chart XML.
    /// </summary>
    /// <param name="context">The parameter context.</param>
    /// <param name="info">The attribute read info.</param>
    /// <returns>XElement.</returns>
    public XElement Transform(ParameterContext context, ref AttributeReadInfo info)
    {
        // Always builds the full form, whatever the sub uid rules say, and unlike WriteState does
        // not catch exceptions.
        return BuildChartXml(context, ref info);
    }

    #region Private Methods
    /// <summary>
    /// Builds the chart XML.
    /// </summary>
    /// <param name="context">The parameter context.</param>
    /// <returns>XElement.</returns>
    private XElement BuildChartXml(ParameterContext context)
    {
        var source = context.GetElement();
        var uid = CreateChartResourceId(source);
        // The item stores the complete serialized chart source under the generated id.
        var chartItem = new ChartDataItem(uid, source.ToString());
        _uidContext.AddReference((INode)context.GetNode(), chartItem);
        // The lookup uses the id that was just registered, which is why AddReference comes first.
        var reference = ((INode)context.GetNode()).GetReference(uid, context.GetCallContext());
        // An existing ChartType already has a parent, so adding it to the new tree copies it and
        // leaves the source unchanged.
        var chartType = source.Element("ChartType") ?? new XElement("ChartType", _statusXmlFactory.CreateEmptyElement());
        var chartUid = new XElement("Chart", new object[]
        {
            new XAttribute("NodeId", reference.Target.NodeId),
            new XElement("Validity", UidXml.BoolTrue),
            new XElement("Label", _statusXmlFactory.CreateEmptyElement()),
            new XElement("Help", _statusXmlFactory.CreateEmptyElement()),
            chartType,
            new XElement("Visibility", UidXml.BoolTrue),
            new XElement("Bookmark", _statusXmlFactory.CreateStatusElement("AttributeStatus", new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.NotBookmarkable, StatusType.Bad, false)))
        });
        return chartUid;
    }

    private XElement BuildChartXml(ParameterContext context, ref AttributeReadInfo info)
    {
        var parent = context.GetElement();
        // Missing layout elements fall back to defaults: Height and Width "Medium", Length
        // "600000", CycleTime "1000".
        var height = parent.Element("Height") ?? new XElement("Height", "Medium");
        var width = parent.Element("Width") ?? new XElement("Width", "Medium");
        var length = parent.Element("Length") ?? new XElement("Length", "600000");
        var cycleTime = parent.Element("CycleTime") ?? new XElement("CycleTime", "1000");
        var chartType = parent.Element("ChartType") ?? new XElement("ChartType", _statusXmlFactory.CreateEmptyElement());
        // Placed in the chart while still empty; the loop below fills it, and the additions show
        // up in the chart because the same instance is held.
        var sources = new XElement("Sources");
        var chart = new XElement("Chart", new object[]
        {
            new XElement("Validity", UidXml.BoolTrue),
            new XElement("Label", _statusXmlFactory.CreateEmptyElement()),
            new XElement("Help", _statusXmlFactory.CreateEmptyElement()),
            height,
            width,
            chartType,
            length,
            cycleTime,
            new XElement("Visibility", UidXml.BoolTrue),
            sources,
            new XElement("Bookmark", _statusXmlFactory.CreateStatusElement("AttributeStatus", new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.NotBookmarkable, StatusType.Bad, false)))
        });

        // Descendants matches Source elements at any depth, in document order, not only direct
        // children; with none, Sources stays empty.
        var elements = parent.Descendants("Source");
        foreach (var sourceElement in elements)
        {
            var memberParameters = new XElement("MemberParameters");
            var verticalAxisElement = new XElement("VerticalAxis");
            // The two containers sit in the Source from the start and are filled in place below.
            var item = CreateSourceElement(memberParameters, verticalAxisElement);

            // A Source without a Parameters element throws here; with no Parameter children the
            // MemberParameters element simply stays empty.
            foreach (var parameterElement in sourceElement.Element("Parameters").Elements("Parameter"))
            {
                // A failed translation yields an ElementStatus element in the list instead of a
                // MemberParameter, so one bad parameter does not stop the others.
                var memberParameter = CreateMemberParameter(context, parameterElement, ref info);
                memberParameters.Add(memberParameter);
            }

            // Single throws unless the Source contains exactly one VerticalAxis at any depth.
            var axisSource = sourceElement.Descendants("VerticalAxis").Single();
            var axis = CreateVerticalAxisChild(context, axisSource);
            verticalAxisElement.Add(axis);
            sources.Add(item);
        }
        return chart;
    }

    private XElement CreateMemberParameter(ParameterContext context, XElement source, ref AttributeReadInfo info)
    {
        var result = ModelXmlExtensions.TranslateMoniker(context.GetNode(), source, ref info, context.GetCallContext());
        // On failure nothing is registered and no bookmark is added.
        if (!result.Status.IsSuccessful)
        {
            return _statusXmlFactory.CreateStatusElement("ElementStatus", result.Status);
        }

        var translatedReference = result.Reference;
        // The attribute access key serves both as the item name and as the id used for the lookup
        // below; the cast throws if the identifier is of another type.
        var strAttributeName = ((IDdAttributeAccessIdentifier)translatedReference.Identifier).GetAttributeAccessKeyAsString();
        var parameter = new MemberReferenceItem(strAttributeName, translatedReference, ((IConfigurationNode)context.GetNode()).WorkspaceHandle);
        // Marked foreign before it is added to the store.
        parameter.SetIsForeign(true);
        _uidContext.AddReference((INode)context.GetNode(), parameter);

        var reference = ((INode)context.GetNode()).GetReference(strAttributeName, context.GetCallContext());
        // The variable type element is built from the translated reference and becomes the child
        // that follows MemberDescription.
        var paramSource = ParameterXmlBuilder.BuildVariableType(translatedReference, context, _statusXmlFactory, ref info);

        var xelement = new XElement("MemberParameter",
            new XAttribute("NodeId", reference.Target.NodeId),
            new XElement("MemberName", _statusXmlFactory.CreateEmptyElement()),
            new XElement("MemberHelp", _statusXmlFactory.CreateEmptyElement()),
            new XElement("MemberDescription", _statusXmlFactory.CreateEmptyElement()),
            paramSource,
            new XElement("DisplayLabel", _statusXmlFactory.CreateEmptyElement()),
            new XElement("DisplayValue", _statusXmlFactory.CreateEmptyElement()),
            new XElement("DisplayUnits", _statusXmlFactory.CreateEmptyElement()));
        // The bookmark is added after the element is complete, using the parameter uid generator
        // type and the runtime type of the referenced item.
        _attributeWriter.AddBookmarkElement(xelement, typeof(Velledex.CCS.InformationModel.Fdi.Uid.ParameterUidGenerator), translatedReference.DdItem.GetType(), translatedReference.Identifier);
        return xelement;
    }

    private XElement CreateSourceElement(XElement memberParameters, XElement verticalAxisElement)
    {
        // Template with fixed defaults: valid and visible, not emphasized, empty status
        // placeholders and empty action lists; callers fill the two containers that are passed in.
        return new XElement("Source", new object[]
        {
            new XElement("Validity", UidXml.BoolTrue),
            new XElement("MemberName", _statusXmlFactory.CreateEmptyElement()),
            new XElement("MemberHelp", _statusXmlFactory.CreateEmptyElement()),
            new XElement("MemberDescription", _statusXmlFactory.CreateEmptyElement()),
            new XElement("Label", _statusXmlFactory.CreateEmptyElement()),
            new XElement("Help", _statusXmlFactory.CreateEmptyElement()),
            new XElement("Emphasis", UidXml.BoolFalse),
            new XElement("LineType", _statusXmlFactory.CreateEmptyElement()),
            new XElement("LineColor", _statusXmlFactory.CreateEmptyElement()),
            new XElement("ItemId", _statusXmlFactory.CreateEmptyElement()),
            new XElement("Visibility", UidXml.BoolTrue),
            memberParameters,
            verticalAxisElement,
            new XElement("RefreshActions"),
            new XElement("InitActions"),
            new XElement("ExitActions")
        });
    }

    private XElement CreateVerticalAxisChild(ParameterContext context, XElement item)
    {
        // The id prefix is used exactly as written; the path part follows the same scheme as the
        // chart id.
        var axisId = "veriticalAxis_" + ModelXmlExtensions.GetElementPath(item);
        // Note the argument order: the serialized axis comes first and the id second, the reverse
        // of ChartDataItem.
        var axisItem = new AxisDataItem(item.ToString(), axisId);
        _uidContext.AddReference((INode)context.GetNode(), axisItem);
        var reference = ((INode)context.GetNode()).GetReference(axisId, context.GetCallContext());
        // Only the NodeId reference is emitted; the axis content itself lives in the registered
        // item.
        return new XElement("Axis", new XAttribute("NodeId", reference.Target.NodeId));
    }
    #endregion
}
