/*
 * Turns a device's resource file into a menu window. GetResourceMenu fetches the file by the
 * node's system ID and parses it as XML. It records a document version that yields a uid, then
 * picks display elements from the device's block according to the menu type and hands each one to
 * the display state writer, which fills the window's Items element. The selection helpers match
 * displays by text inside their ID and by how it ends, and for a non-zero uid they order
 * multi-page displays by page number. One AttributeReadInfo is passed by ref through every step
 * and returned with the result, and failures while building become an ElementStatus on the
 * returned root rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// GetResourceMenu is the entry point; the private helpers all work on the MenuItemContext it
/// builds.
/// </summary>
public class ResourceMenuBuilder : ValueResolver
{
    //**************************************************************************
    //  Fields.
    //**************************************************************************

    private readonly IResourceFileService resourceFileService;
    private readonly IStatusXmlFactory statusXmlFactory;
    /// <summary>
    /// Resolved once in the constructor under the "Display" key and used for every display this
    /// class writes.
    /// </summary>
    private readonly IStateWriter displayStateWriter;
    private readonly IDocumentVersionWriter documentVersionWriter;
    private readonly ILogger logger;

    //**************************************************************************
    //  Constructors & Destructors.
    //**************************************************************************

    /// <summary>
    /// Constructs an instance of <see cref="ResourceMenuBuilder"/>.
    /// </summary>
    /// <param name="resourceFileService">An <see cref="IResourceFileService"/> instance.</param>
    /// <param name="statusXmlFactory">An <see cref="IStatusXmlFactory"/> instance.</param>
    /// <param name="stateWriterLookup">An <see cref="IStateWriterLookup"/> instance providing the display state writer.</param>
    /// <param name="documentVersionWriter">An <see cref="IDocumentVersionWriter"/> instance.</param>
    /// <param name="logger">An <see cref="ILogger"/> instance.</param>
    public ResourceMenuBuilder(IResourceFileService resourceFileService, IStatusXmlFactory statusXmlFactory, IStateWriterLookup stateWriterLookup, IDocumentVersionWriter documentVersionWriter, ILogger logger)
    {
        this.resourceFileService = resourceFileService;
        this.statusXmlFactory = statusXmlFactory;
        this.displayStateWriter = stateWriterLookup.GetStateWriter("Display");
        this.documentVersionWriter = documentVersionWriter;
        this.logger = logger;
    }

    //**************************************************************************
    //  Methods.
    //**************************************************************************

    /// <summary>
    /// Builds the menu window of the given node from the resource file of its device.
    /// </summary>
    /// <param name="node">The <see cref="ConfigurationNode3"/> describing the menu.</param>
    /// <param name="callContext">A <see cref="CallContext"/> instance.</param>
    /// <returns>An <see cref="AttributeValueBox"/> containing the menu window.</returns>
    public AttributeValueBox GetResourceMenu(ConfigurationNode3 node, CallContext callContext)
    {
        var uids = UidLayoutFactory.CreateRoot();
        var readInfo = new AttributeReadInfo();

        // The resource file is chosen by the SystemId of the node's access control node.
        var resourceFile = this.resourceFileService.GetResourceFile(((IConfigurationNode)node).AccessControlNode.SystemId);

        // This check sits outside the try below, so the StatusException thrown here reaches the
        // caller instead of becoming an ElementStatus entry, and it carries the service's own
        // status.
        if (!resourceFile.Status.IsSuccessful)
        {
            string message = $"No ResourceFiles found for Deivce {((IConfigurationNode)node).AccessControlNode.SystemId}.";

            LogEntry logEntry = new LogEntry(
                message,
                new List<string> { "Information Model", "ResourceFiles" },
                null,
                TraceEventType.Error);

            this.logger.Log(logEntry);
            throw new StatusException(resourceFile.Status, message);
        }

        try
        {
            // Malformed file text makes XDocument.Parse throw, which lands in the general catch
            // and becomes ResourceFileGenerationFailed.
            var menu = XDocument.Parse(resourceFile.File);

            var window = ModelXmlExtensions.BuildDataElement("Window", this.statusXmlFactory);
            var items = window.Element("Items");
            // The uid returned here drives page selection and faceplate matching, and readInfo is
            // passed by ref so reads from the version write are counted with the display writes.
            var uid = this.documentVersionWriter.WriteDocumentVersion(node, menu, callContext, ref readInfo);
            var context = new MenuItemContext(items, node, callContext, menu, uid);

            // Every case appends to the same Items element, and for PlantWebDiagnostics the three
            // groups are written in the order ADVISORY, FAIL, MAINT.
            switch (node.ResourceMenuType)
            {
                case ResourceMenuType.Configure:
                    this.AddDisplays(context, "CONFIG", ref readInfo);
                    break;

                case ResourceMenuType.Status:
                    this.AddDisplays(context, "STATUS", ref readInfo);
                    break;

                case ResourceMenuType.Faceplate:
                    this.AddFaceplate(context, ref readInfo);
                    break;

                case ResourceMenuType.PlantWebDiagnostics:
                    this.AddDisplays(context, "ADVISORY", ref readInfo);
                    this.AddDisplays(context, "FAIL", ref readInfo);
                    this.AddDisplays(context, "MAINT", ref readInfo);
                    break;

                // An unknown menu type does not throw: the window is still added below, with only
                // a bad status in its Items.
                default:
                    var logEntry = new LogEntry(
                        $"Unknown Menu Type found: {node.ResourceMenuType}, for device: {((IConfigurationNode)node).AccessControlNode.SystemId}",
                        new List<string> { "Information Model", "ResourceFiles" },
                        null,
                        TraceEventType.Error);

                    this.logger.Log(logEntry);
                    this.statusXmlFactory.AddStatus(items, "ElementStatus", new Status(StatusCodes.InformationModelStatus.ResourceFileGenerationFailed, StatusType.Bad));
                    break;
            }

            // Reached only when nothing throws, so a failure part way through drops the window and
            // any items already written, leaving the root with just a status.
            uids.Add(window);
        }
        catch (StatusException statusException)
        {
            // Keeps the status carried by the exception, such as one raised by a writer, rather
            // than the generic failure code used in the catch below.
            this.statusXmlFactory.AddStatus(uids, "ElementStatus", statusException.Status);

            var logEntry = new LogEntry(
                $"Status exception generating ResourceFile UID, MenuType: {node.ResourceMenuType} device: {((IConfigurationNode)node).AccessControlNode.SystemId}",
                new List<string> { "Information Model", "ResourceFiles" },
                null,
                TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Status", statusException.Status);
            logEntry.ExtendedProperties.Add("Exception", statusException);

            this.logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            // Covers every other failure, such as an XML parse error, a missing faceplate or an ID
            // that ParseUid cannot read.
            this.statusXmlFactory.AddStatus(uids, "ElementStatus", new Status(StatusCodes.InformationModelStatus.ResourceFileGenerationFailed, StatusType.Bad));

            var logEntry = new LogEntry(
                $"Unhandled exception caught generating ResourceFile UID, MenuType: {node.ResourceMenuType}, for device: {((IConfigurationNode)node).AccessControlNode.SystemId}",
                new List<string> { "Information Model", "ResourceFiles" },
                null,
                TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Exception", ex);

            this.logger.Log(logEntry);
        }

        // readInfo still holds whatever reads were recorded before any failure.
        return new AttributeValueBox(uids, readInfo);
    }

    /// <summary>
    /// Adds the displays whose ID contains <paramref name="nameFilter"/> to the menu items.
    /// </summary>
    private void AddDisplays(MenuItemContext context, string nameFilter, ref AttributeReadInfo readInfo)
    {
        // The lambda runs only once AddItems has located the Displays element, so selection always
        // sees the device's own displays.
        this.AddItems(context, displays => SelectDisplays(context, nameFilter, displays), ref readInfo);
    }

    /// <summary>
    /// Adds the first faceplate display matching the context UID to the menu items.
    /// </summary>
    private void AddFaceplate(MenuItemContext context, ref AttributeReadInfo readInfo)
    {
        // First throws when no display matches, which sends a faceplate menu without a match to
        // the general catch; when several match, only the first in document order is written.
        this.AddItems(
            context,
            displays => new List<XElement>
            {
                displays.Elements("Display").First(display => IsFaceplate(display, context.Uid))
            },
            ref readInfo);
    }

    /// <summary>
    /// Writes the state of every display chosen by <paramref name="selector"/> into the menu items.
    /// </summary>
    private void AddItems(MenuItemContext context, Func<XElement, IEnumerable<XElement>> selector, ref AttributeReadInfo readInfo)
    {
        // Displays are looked up under the device's block element in the parsed document, not
        // across the whole file.
        var displays = ModelXmlExtensions.FindBlockElement(context.Device, context.Document).Element("Displays");

        // Displays are written in the order the selector yields them, which is page order for a
        // non-zero uid.
        foreach (var display in selector(displays))
        {
            var arguments = new ParameterArguments(display, context.Items, context.Device, context.CallContext);
            this.displayStateWriter.WriteState(arguments, ref readInfo);
        }
    }

    private static IEnumerable<XElement> SelectDisplays(MenuItemContext context, string nameFilter, XElement displays)
    {
        // With uid 0 no page parsing happens: every display whose ID contains the filter and ends
        // in "0" is returned in document order.
        if (context.Uid == 0u)
        {
            return displays.Elements("Display")
                           .Where(display => display.Element("ID") != null
                               && display.Element("ID").Value.Contains(nameFilter)
                               && display.Element("ID").Value.EndsWith("0"));
        }

        var selected = new List<XElement>();
        var suffix = context.Uid.ToString();

        // Each matching ID is parsed into page number and uid. An entry whose parsed uid is
        // neither 0 nor the context uid stays in the list but is never chosen; for example, "_113"
        // passes the suffix test for uid 3 but parses to uid 13.
        var pages = displays.Elements("Display")
                            .Where(display => IsMatchingDisplay(display, nameFilter, suffix))
                            .Select(ParseUid)
                            .ToList();

        // Page numbers start at 1 and must be contiguous, because the loop stops at the first
        // missing number. For uid 3 with IDs ending "_10", "_13" and "_20", the pages are (1,0),
        // (1,3) and (2,0). Page 1 takes "_13", page 2 falls back to "_20", and page 3 is absent,
        // so the loop ends there.
        for (var index = 1; index <= pages.Count; index++)
        {
            var page = pages.Find(p => p.PageNumber == index && p.PageMode == context.Uid);

            if (page == null)
            {
                // When no page carries the device's own uid, the uid-0 page with the same number
                // stands in for it.
                page = pages.Find(p => p.PageNumber == index && p.PageMode == 0u);

                if (page == null)
                {
                    break;
                }
            }

            selected.Add(page.Xml);
        }

        return selected;
    }

    private static bool IsMatchingDisplay(XElement display, string nameFilter, string suffix)
    {
        var id = display.Element("ID");

        if (id == null)
        {
            return false;
        }

        var value = id.Value;

        if (!value.Contains(nameFilter))
        {
            return false;
        }

        // Accepting an ending of "0" keeps the uid-0 pages available as fallbacks for
        // SelectDisplays.
        return value.EndsWith(suffix) || value.EndsWith("0");
    }

    private static bool IsFaceplate(XElement display, uint uid)
    {
        var id = display.Element("ID");

        // The underscore must come directly before the uid, so uid 3 matches an ID ending "_3" but
        // not one ending "_13".
        return id != null
            && id.Value.Contains("FACEPLATE")
            && id.Value.EndsWith("_" + uid.ToString());
    }

    private static PageTuple<uint, uint, XElement> ParseUid(XElement display)
    {
        // No null check is needed here, because only displays that passed IsMatchingDisplay, which
        // requires an ID, reach this method.
        var id = display.Element("ID").Value;
        // Given the layout "<name>_<page><uid>", the first character after the last underscore is
        // the single-digit page number and the digits after it are the uid. For
        // "DEV_CONFIG_13" that gives page 1 and uid 3. A non-digit in either part makes uint.Parse
        // throw, and GetResourceMenu turns that into a ResourceFileGenerationFailed status.
        var start = id.LastIndexOf("_", StringComparison.Ordinal) + 1;
        // Without an underscore, start is 0 and the first character is read as the page. When only
        // one character follows the underscore, the uid part is empty and uint.Parse rejects it.
        var pageNumber = uint.Parse(id[start].ToString());
        var uid = uint.Parse(id.Substring(start + 1));

        return new PageTuple<uint, uint, XElement>(pageNumber, uid, display);
    }

    /// <summary>
    /// Bundles the values shared by the helpers for one GetResourceMenu call; they are set once in
    /// the constructor and never reassigned.
    /// </summary>
    private class MenuItemContext
    {
        public MenuItemContext(XElement items, ConfigurationNode3 device, CallContext callContext, XDocument document, uint uid)
        {
            this.Items = items;
            this.Device = device;
            this.CallContext = callContext;
            this.Document = document;
            this.Uid = uid;
        }

        public XElement Items { get; private set; }

        public ConfigurationNode3 Device { get; private set; }

        public CallContext CallContext { get; private set; }

        public XDocument Document { get; private set; }

        public uint Uid { get; private set; }
    }
}
