/*
 * Reads an item's MenuStyle attribute through the configuration manager and turns it into an
 * ImsMenuStyle. GetMenuStyle asks for that one attribute, and GetAttributes runs the request
 * synchronously and throws StatusException if the overall call fails. The single attribute result
 * then either maps through the dictionary, becomes NotDefined, or raises StatusException.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Class capable of retrieving a MenuStyle based on configuration service
/// </summary>
public class MenuStyleResolver : IMenuStyleProvider
{
    /// <summary>
    /// Filled once in the constructor and only read afterwards, by GetMenuStyle.
    /// </summary>
    private readonly IDictionary<MenuStyleEnum, ImsMenuStyle> menuStyleMap;

    /// <summary>
    /// Constructor, initializes menu style mapping dictionary
    /// </summary>
    public MenuStyleResolver()
    {
        // Only these six styles are mapped; a configured value outside them makes the lookup in
        // GetMenuStyle throw KeyNotFoundException. Each style maps to the style of the same name.
        this.menuStyleMap = new Dictionary<MenuStyleEnum, ImsMenuStyle>
        {
            { MenuStyleEnum.Window, ImsMenuStyle.Window },
            { MenuStyleEnum.Page, ImsMenuStyle.Page },
            { MenuStyleEnum.Group, ImsMenuStyle.Group },
            { MenuStyleEnum.Menu, ImsMenuStyle.Menu },
            { MenuStyleEnum.Table, ImsMenuStyle.Table },
            { MenuStyleEnum.Dialog, ImsMenuStyle.Dialog }
        };
    }

    ///<inheritdoc/>
    public ImsMenuStyle GetMenuStyle(ConfigNodeAdapter node, Reference itemNode, CallContext callContext)
    {
        IConfigurationNode configurationNode = node;
        var attributeSpecifier = new List<AttributeSpecifier>();
        attributeSpecifier.Add(new AttributeSpecifier(AttributeNameEnum.MenuStyle));
        // Single() expects exactly one attribute result, matching the one specifier above, and
        // throws InvalidOperationException on zero or several.
        var result = GetAttributes(configurationNode.ConfigurationManager, itemNode, configurationNode.WorkspaceHandle, attributeSpecifier, callContext).AttributeResults.Single();
        if (result.Status.IsSuccessful)
        {
            // The raw attribute value is cast to MenuStyleEnum; a value outside the six mapped
            // styles throws KeyNotFoundException here.
            return this.menuStyleMap[(MenuStyleEnum)result.Value];
        }

        // An attribute result that is not successful but whose status data equals
        // CommonStatus.Success gives NotDefined instead of an error.
        if (result.Status.StatusData is CommonStatus commonStatus && commonStatus == CommonStatus.Success)
        {
            return ImsMenuStyle.NotDefined;
        }

        // Any other unsuccessful attribute status is raised with its status code in the message.
        throw new StatusException(result.Status, string.Format("Fail to retrieve Menu Style attribute from configuration subsystem with status code {0} ", result.Status.StatusData));
    }

    private static GetAttributesResult GetAttributes(IConfigurationManager configurationManager, Reference reference, WorkspaceHandle workspaceHandle, IEnumerable<AttributeSpecifier> attributeList, CallContext callContext)
    {
        var getAttributesSpecifier = new GetAttributesSpecifier(reference.Identifier, workspaceHandle, attributeList, callContext);
        // The callback does nothing, and EndGetAttributes is called straight away, so this waits
        // for the result as a synchronous call.
        var call = configurationManager.BeginGetAttributes(getAttributesSpecifier, asyncResult => { }, null);
        var result = configurationManager.EndGetAttributes(call);
        // This checks the status of the whole call; per-attribute statuses are checked by the
        // caller.
        if (!result.Status.IsSuccessful)
        {
            throw new StatusException(result.Status, string.Format("Bad status attempting to GetAttributes: with status {0}", result.Status));
        }

        return result;
    }
}
