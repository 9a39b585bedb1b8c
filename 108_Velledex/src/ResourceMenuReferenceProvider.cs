using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Reference Provider for Resource File Menus
/// </summary>
public class ResourceMenuReferenceProvider : IReferenceProvider
{
    private readonly IResourceFileService resourceFileService;
    private readonly ILogger _logger;
    public ResourceMenuReferenceProvider(IResourceFileService resourceFileService, ILogger logger)
    {
        this.resourceFileService = resourceFileService;
        _logger = logger;
    }
    /// <summary>
    /// Given a target browse name, returns whether to return that browse name type for this provider.  Given a reference, fetch the reference.
    /// </summary>
    /// <param name="sourceNode">The node that has references to it</param>
    /// <param name="targetBrowseName">The browse name we need references info for</param>
    /// <param name="callContext"></param>
    /// <param name="validRefInfo">The reference type that will be needed to be created to add or remove the target browse name</param>
    /// <returns></returns>
    public Velledex.CCS.Common.Status.Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        // Returned unchanged when the browse name is not one of the three menus or the resource
        // file has no matching display, so callers see InvalidArguments rather than Success.
        Velledex.CCS.Common.Status.Status status = new Velledex.CCS.Common.Status.Status(InformationModelStatus.InvalidArguments);
        // Throws InvalidCastException if the source node is not a topology element node.
        var deviceNode = (ITopologyElementNode)sourceNode;
        switch (targetBrowseName)
        {
            case "ResourceConfigureMenu":
                // Each category check fetches and parses the resource file again, so the
                // diagnostics case can fetch it up to four times.
                if (IsResourceDisplaysMenuStatusCategory(deviceNode, "CONFIG"))
                {
                    validRefInfo = RequestReferencesForMenu(deviceNode, "ResourceConfigureMenu", ResourceMenuType.Configure);
                    status = new Velledex.CCS.Common.Status.Status(null, StatusType.Success, true);
                }
                break;
            case "ResourceDiagnosticsMenu":
                // STATUS displays take precedence. Alert displays are offered under the same
                // browse name only when no STATUS display exists.
                if (IsResourceDisplaysMenuStatusCategory(deviceNode, "STATUS"))
                {
                    validRefInfo = RequestReferencesForMenu(deviceNode, "ResourceDiagnosticsMenu", ResourceMenuType.Status);
                    status = new Velledex.CCS.Common.Status.Status(null, StatusType.Success, true);
                }
                else if (IsResourceDisplaysMenuStatusCategory(deviceNode, "FAIL")
                    || IsResourceDisplaysMenuStatusCategory(deviceNode, "MAINT")
                    || IsResourceDisplaysMenuStatusCategory(deviceNode, "ADVISORY"))
                {
                    validRefInfo = RequestReferencesForMenu(deviceNode, "ResourceDiagnosticsMenu", ResourceMenuType.PlantWebDiagnostics);
                    status = new Velledex.CCS.Common.Status.Status(null, StatusType.Success, true);
                }
                break;
            case "ResourceProcessVariablesMenu":
                if (IsResourceDisplaysMenuStatusCategory(deviceNode, "FACEPLATE"))
                {
                    validRefInfo = RequestReferencesForMenu(deviceNode, "ResourceProcessVariablesMenu", ResourceMenuType.Faceplate);
                    status = new Velledex.CCS.Common.Status.Status(null, StatusType.Success, true);
                }
                break;
        }
        return status;
    }
    /// <summary>
    /// Get the XML Elements in the Resource File Displays Element
    /// </summary>
    /// <param name="deviceNode">The source topology element node</param>
    /// <param name="resourceFileDeviceDescription">A DeviceDescription XElement</param>
    /// <returns></returns>
    protected virtual List<XElement> GetDisplayElements(ITopologyElementNode deviceNode, XElement resourceFileDeviceDescription)
    {
        List<XElement> xElements = new List<XElement>();
        // Only direct Display children of a direct Displays child are read. A missing Displays
        // element gives an empty list, not null.
        var DisplaysElement = resourceFileDeviceDescription.Element("Displays");
        if (DisplaysElement != null)
        {
            xElements.AddRange(DisplaysElement.Elements("Display"));
        }
        return xElements;
    }

    /// <summary>
    /// Determine if a resource file contains display menus under the correct menu type category
    /// </summary>
    /// <param name="deviceNode">A topology element node</param>
    /// <param name="statusCategory">The status category we are checking.  Ex: FAIL, STATUS, etc.</param>
    /// <returns></returns>
    private bool IsResourceDisplaysMenuStatusCategory(ITopologyElementNode deviceNode, string statusCategory)
    {
        // Stays false on fetch failure, parse failure, a missing DeviceDescription root or no
        // matching display, so every failure hides the menu.
        bool isResourceDiagnosticsMenuStatusCategory = false;
        //Grab the resource menu for this resource node
        SystemId systemId = deviceNode.View.AccessControlNode.SystemId;
        // Only the attempt to read the file is guarded by IsSuccessful.
        GetResourceFileResult resourceFileResult = resourceFileService.GetResourceFile(systemId);
        if (resourceFileResult.Status.IsSuccessful)
        {
            try
            {
                // Parse errors are caught below and logged, so a malformed file simply offers no
                // menu.
                XElement resourceFileDeviceDescription = XDocument.Parse(resourceFileResult.File, LoadOptions.PreserveWhitespace).Element("DeviceDescription");
                if (resourceFileDeviceDescription != null)
                {
                    var resourceMenus = GetDisplayElements(deviceNode, resourceFileDeviceDescription);
                    isResourceDiagnosticsMenuStatusCategory = resourceMenus.Any(element =>
                    {
                        var IDElement = element.Element("ID");
                        if (IDElement != null)
                        {
                            // This is an ordinal, case-sensitive substring match. "DEV_CONFIG_2"
                            // matches "CONFIG", but "config" does not.
                            return IDElement.Value.Contains(statusCategory);
                        }
                        return false;
                    });
                }
            }
            catch (Exception ex)
            {
                LogEntry xmlParsingFailure = new LogEntry(string.Format("Error Parsing XML for Resource File Menus.  This may be due to incorrect format. systemId: {0}", systemId), new List<string>() { "ResourceFile", "Information Model" });
                xmlParsingFailure.ExtendedProperties.Add("Exception", ex);
                _logger.Log(xmlParsingFailure);
            }
        }
        else if (!(resourceFileResult.Status.StatusData is CommonStatus statusData && statusData == CommonStatus.Success))
        {
            LogEntry resourceFileFailed = new LogEntry(string.Format("Error fetching the resource file for {0}", systemId), new List<string>() { "ResourceFile", "Information Model" });
            resourceFileFailed.ExtendedProperties.Add("Status", resourceFileResult.Status);
            _logger.Log(resourceFileFailed);
        }
        return isResourceDiagnosticsMenuStatusCategory;
    }

    /// <summary>
    /// Given the Resource Callback for GetReferenceInfos, Return a list of the reference or references that are possible for this resource file.  For right now, 
    /// Reference Info will always be HasComponent, but may need to change to HasAction if resources get action based menus.
    /// </summary>
    /// <param name="sourceNode">Callback Parameter.  The node that has references to it.</param>
    /// <param name="callContext">Callback Parameter.  The application that context has logged in to.</param>
    /// <param name="filter">Callback Parameter. A filter that tells whether or not a Reference should be returned</param>
    /// <returns></returns>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        // Stays empty on any fetch or parse failure, so the device shows no resource menus.
        List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();
        var deviceNode = (ITopologyElementNode)sourceNode;
        SystemId systemId = deviceNode.View.AccessControlNode.SystemId;
        //Grab the resource menu for this resource node
        GetResourceFileResult resourceFileResult = resourceFileService.GetResourceFile(systemId);
        if (resourceFileResult.Status.IsSuccessful)
        {
            //Grab the Resources Menus for this resource file
            try
            {
                XElement resourceFileDeviceDescription = XDocument.Parse(resourceFileResult.File, LoadOptions.PreserveWhitespace).Element("DeviceDescription");
                if (resourceFileDeviceDescription != null)
                {
                    var resourceMenus = GetDisplayElements(deviceNode, resourceFileDeviceDescription);

                    //This loop will determine which menu references need to be added under the resource.
                    resourceMenus.Reverse();
                    bool ConfigExist = false;
                    bool StatusExist = false;
                    bool FaceplateExist = false;
                    bool AlertExist = false;
                    foreach (var displayDescription in resourceMenus)
                    {
                        var IDElement = displayDescription.Element("ID");
                        if (IDElement != null)
                        {
                            string IDDescription = IDElement.Value;
                            // The checks run as an else-if chain, so each ID sets at most one
                            // flag. An ID containing both "CONFIG" and "STATUS" counts only as
                            // CONFIG.
                            if (IDDescription.Contains("CONFIG"))
                            {
                                ConfigExist = true;
                            }
                            else if (IDDescription.Contains("STATUS"))
                            {
                                StatusExist = true;
                            }
                            else if (IDDescription.Contains("FAIL") || IDDescription.Contains("MAINT") || IDDescription.Contains("ADVISORY"))
                            {
                                AlertExist = true;
                            }
                            else if (IDDescription.Contains("FACEPLATE"))
                            {
                                FaceplateExist = true;
                            }
                        }
                        // The loop stops once faceplate, status and config have all been seen.
                        // AlertExist therefore reflects only the displays visited before that
                        // point.
                        if (FaceplateExist & StatusExist & ConfigExist)
                        {
                            break;
                        }
                    }

                    // References are added in a fixed order: configure, diagnostics, alert,
                    // process variables. Each one is added only if the filter accepts it.
                    if (ConfigExist)
                    {
                        ReferenceInfo configureRef = RequestReferencesForMenu(deviceNode, "ResourceConfigureMenu", ResourceMenuType.Configure);
                        if (filter.Validate(configureRef))
                        {
                            referenceInfos.Add(configureRef);
                        }
                    }
                    if (StatusExist)
                    {
                        // The diagnostics and alert references share the browse name
                        // "ResourceDiagnosticsMenu" and differ only in ResourceMenuType. When both
                        // categories exist, only the diagnostics reference is returned.
                        ReferenceInfo diagnosticsRef = RequestReferencesForMenu(deviceNode, "ResourceDiagnosticsMenu", ResourceMenuType.Status);
                        if (filter.Validate(diagnosticsRef))
                        {
                            referenceInfos.Add(diagnosticsRef);
                        }
                    }
                    if (AlertExist && !StatusExist)
                    {
                        ReferenceInfo alertRef = RequestReferencesForMenu(deviceNode, "ResourceDiagnosticsMenu", ResourceMenuType.PlantWebDiagnostics);
                        if (filter.Validate(alertRef))
                        {
                            referenceInfos.Add(alertRef);
                        }
                    }
                    if (FaceplateExist)
                    {
                        ReferenceInfo processVariablesRef = RequestReferencesForMenu(deviceNode, "ResourceProcessVariablesMenu", ResourceMenuType.Faceplate);
                        if (filter.Validate(processVariablesRef))
                        {
                            referenceInfos.Add(processVariablesRef);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures inside the try are logged with the exception attached. Parse errors
                // occur before any reference is added, so they return an empty list.
                LogEntry xmlParsingFailure = new LogEntry(string.Format("Error Parsing XML for Resource File Menus.  This may be due to incorrect format. systemId: {0}", systemId), new List<string>() { "ResourceFile", "Information Model" });
                xmlParsingFailure.ExtendedProperties.Add("Exception", ex);
                _logger.Log(xmlParsingFailure);
            }
        }
        else if (!(resourceFileResult.Status.StatusData is CommonStatus statusData && statusData == CommonStatus.Success))
        {
            LogEntry resourceFileFailed = new LogEntry(string.Format("Error fetching the resource file for {0}", systemId), new List<string>() { "ResourceFile", "Information Model" });
            resourceFileFailed.ExtendedProperties.Add("Status", resourceFileResult.Status);
            _logger.Log(resourceFileFailed);
        }
        return referenceInfos;
    }
    /// <summary>
    /// This method builds the reference. All Resource Menus require the same parameters.
    /// </summary>
    /// <param name="deviceNode">The device node</param>
    /// <param name="nodeName">The browse name we are adding or removing</param>
    /// <param name="resourceMenuType">Enum type of the menu being built</param>
    /// <returns></returns>
    protected virtual ReferenceInfo CreateMenuReferenceInfo(ITopologyElementNode deviceNode, string nodeName, ResourceMenuType resourceMenuType)
    {
        // These keys are the constructor arguments handed to the ResourceMenuNode. Renaming a key
        // breaks the lookup on the node side.
        Dictionary<string, object> arguments = new Dictionary<string, object>()
        {
            { "WorkspaceId", deviceNode.WorkspaceHandle },
            { "AccessControlNode", deviceNode.View.AccessControlNode },
            { "ResourceMenuTypeKey", resourceMenuType },
            { "ConfigurationManager", deviceNode.View.ConfigurationManager },
            { "ResourceBlockInformationKey", new BlockInfo( false, null ) }                
        };
        // The reference type is always HasComponentPrivate, and the target is always a
        // ResourceMenuNode typed as a top-level functional group.
        return new ReferenceInfo(new HasComponentPrivate(), new NodeInfo(typeof(Velledex.CCS.InformationModel.Fdi.Nodes.ResourceMenuNode), nodeName, new TopLevelFunctionalGroupType(), arguments));
    }

    private ReferenceInfo RequestReferencesForMenu(ITopologyElementNode deviceNode, string nodeName, ResourceMenuType resourceMenuType)
    {
        // This passes through to the virtual builder, so subclasses change how references are
        // built by overriding CreateMenuReferenceInfo.
        return CreateMenuReferenceInfo(deviceNode, nodeName, resourceMenuType);
    }
}
