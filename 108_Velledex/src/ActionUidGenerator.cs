/*
 * Writes the layout for one action-list attribute of a DD item. It appends an element named after
 * the keyword, fetches the item's children for that keyword, and hands each child that is a DD
 * action to the element writer the factory picks for it. The attribute is registered in the read
 * info only after the children were fetched. Failures are recorded as an AttributeStatus on the
 * keyword's element rather than thrown, and exceptions are also logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using IConfigurationNode = Velledex.CCS.InformationModel.Fdi.Interfaces.IConfigurationNode;
using DdAction = Velledex.CCS.Configuration.Interfaces.Items.DDItem.Action;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

/// <summary>
/// Provides services to inspect FDI Information Model nodes and retrieve UID layout information for
/// the action lists (pre/post edit, read and write, refresh, init and exit actions) of a DD Item.
/// </summary>
public class ActionUidGenerator : IKeywordApplier
{
    private readonly IStatusXmlFactory _statusXmlFactory;
    private readonly IDdElementWriterFactory _ddElementWriterFactory;
    private readonly ILogger _logger;
    /// <summary>
    /// Maps each of the nine action keywords to the element name used in the layout; no other
    /// keyword is listed.
    /// </summary>
    private readonly IDictionary<AttributeKeyword, string> _attributeMap;

    public ActionUidGenerator(IStatusXmlFactory a_StatusFactory, IDdElementWriterFactory a_WriterFactory, ILogger a_Logger)
    {
        _statusXmlFactory = a_StatusFactory;
        _ddElementWriterFactory = a_WriterFactory;
        _logger = a_Logger;
        _attributeMap = new Dictionary<AttributeKeyword, string>()
        {
            { AttributeKeyword.PreEditActions, "PreEditActions" },
            { AttributeKeyword.PostEditActions, "PostEditActions" },
            { AttributeKeyword.PreReadActions, "PreReadActions" },
            { AttributeKeyword.PostReadActions, "PostReadActions" },
            { AttributeKeyword.PreWriteActions, "PreWriteActions" },
            { AttributeKeyword.PostWriteActions, "PostWriteActions" },
            { AttributeKeyword.RefreshActions, "RefreshActions" },
            { AttributeKeyword.InitActions, "InitActions" },
            { AttributeKeyword.ExitActions, "ExitActions" }
        };
    }

    public void ApplyKeyword(XElement a_ParentLayout, 
                             XElement a_LayoutElement, 
                             Reference a_Reference, 
                             NodeContext a_Context, 
                             AttributeKeyword keyword, 
                             ref AttributeReadInfo a_Layout)
    {
        IEnumerator<Reference> propertyEnumerator = null;

        // The map lookup sits outside the try, so a keyword missing from the map throws
        // KeyNotFoundException to the caller instead of becoming a status. The element is appended
        // before the fetch, so it stays in the layout even when a status is all it ends up
        // holding.
        XElement actionsElement = new XElement(_attributeMap[keyword]);
        a_LayoutElement.Add(actionsElement);

        try
        {
            var propertyStatus = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)a_Context.UidNode, a_Context.CallContext, a_Reference, keyword, out IEnumerable<Reference> properties);
            if (!propertyStatus.IsSuccessful)
            {
                _statusXmlFactory.AddStatus(actionsElement, "AttributeStatus", propertyStatus);
                return;
            }
                
            // Reached only after a successful fetch, so a failed fetch leaves a_Layout unchanged;
            // a writer throwing later leaves this request in place.
            a_Layout.Add(new AttributeRequest(keyword, a_Reference.Identifier));

            propertyEnumerator = properties.GetEnumerator();
            try
            {
                while (propertyEnumerator.MoveNext())
                {
                    Reference property = propertyEnumerator.Current;
                    // Children that are not DD actions are skipped without adding any status.
                    if (!(property.DdItem is DdAction))
                        continue;

                    _ddElementWriterFactory.GetDdElementWriter(property.DdItem).WriteElement(a_ParentLayout, actionsElement, property, a_Context, ref a_Layout);
                }
            }
            finally
            {
                // Disposing in finally releases the enumerator even when a writer throws; the
                // exception then reaches the catch blocks below.
                propertyEnumerator?.Dispose();
            }
        }
        catch (StatusException ex)
        {
            _statusXmlFactory.AddStatus(actionsElement, "AttributeStatus", ex.Status);
            var logEntry = new LogEntry("Unhandled exception occurred while generating UID for Actions", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("GeneratorService", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            // Exceptions that carry no status of their own are reported with the generic
            // ExceptionThrown status.
            var status = new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.ExceptionThrown, StatusType.COR, false);
            _statusXmlFactory.AddStatus(actionsElement, "AttributeStatus", status);
            var logEntry = new LogEntry("Unhandled exception occurred while generating UID for Actions", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("GeneratorService", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }
    }
}
