/*
 * Builds the top-level menu references for a Foundation Fieldbus device from the device
 * description service. GetTopLevelMenus picks its source from the kind of parent identifier. A
 * configuration identifier yields fixed system menu symbols that are resolved by name. An ided
 * non-value item identifier yields the menus the service reports for that block. Each collected
 * MenuInfo is then turned into a Reference by CreateMenuItemReference, whose identifier form
 * depends on whether the menu is cross-block.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This class provides the top level menus of a Foundation Fieldbus device
/// </summary>
public class FieldbusTopLevelMenuService : TopLevelMenuBuilderBase
{
    /// <summary>
    /// Symbol names tried for a configuration parent; a name the loaded description does not define
    /// is skipped, so extra entries here do no harm.
    /// </summary>
    private static readonly List<string> InternalTopMenus = new List<string>()
    {
        "device_root_menu",
        "process_variables_root_menu",
        "diagnostic_root_menu",
        "maintenance_root_menu",
        "offline_root_menu",
        "top_menu_root_menu",
        "hh_device_root_menu",
        "hh_process_variables_root_menu",
        "hh_diagnostic_root_menu",
        "upload_variables",
        "download_to_device_root_menu",
        "upload_from_device_root_menu",
        "download_variables"
    };

    public FieldbusTopLevelMenuService(IEddService eddService,
                                       IPackageService packageService,
                                       SystemId systemId,
                                       ILogger logger)
        : base(eddService, packageService, systemId, logger)
    {
        // Tags this builder with the Fieldbus protocol type through the base class.
        SetBuilderType(typeof(FieldbusProtocol));
    }

    private Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference CreateMenuItemReference(ReferenceIdentifier referenceIdentifier, MenuInfo menu)
    {
        IdedNonValueItemReferenceIdentifier menuReferenceIdentifier;
        var referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
        // Cross-block menus get a standalone menu identifier, while block menus get one appended
        // to the parent identifier so they stay scoped to that block.
        if (menu.IsCrossBlock)
        {
            menuReferenceIdentifier = referenceIdentifierBuilder.CreateNonValueItemReferenceIdentifier(ItemTypeEnum.Menu, menu.ItemId.Id);
        }
        else
        {
            // The cast throws InvalidCastException if the parent identifier is not a
            // DdItemReferenceIdentifier.
            menuReferenceIdentifier = referenceIdentifierBuilder.CreateNonValueAppendedReferenceIdentifier((DdItemReferenceIdentifier)referenceIdentifier, ItemTypeEnum.Menu, menu.ItemId.Id);
        }
        var menuItem = new Velledex.CCS.Configuration.Interfaces.Items.DDItem.Menu(menu.Name);
        return new Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference(menuReferenceIdentifier, menuItem);
    }

    /// <inheritdoc/>
    public override GetTopLevelMenusResult GetTopLevelMenus(GetTopLevelMenuSpecifier getTopLevelMenuSpecifier, CallHandleContext context)
    {
        List<Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference> menuReferences = new List<Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference>();
        List<ItemId> menuItemIds = new List<ItemId>();
        List<MenuInfo> menus = new List<MenuInfo>();

        #region Include Core System TopMenus for Configuration (XMTR) Block
        if (getTopLevelMenuSpecifier.ParentReferenceIdentifier is ConfigurationReferenceIdentifier)
        {
            // Union puts the base class names first, then the fixed list, and drops duplicates, so
            // a name found in both is resolved and added only once.
            foreach (var eachInternalMenu in GetNonDdSpecMenuNames().Union(InternalTopMenus))
            {
                ItemId symbolId = GetEddService().GetItemIdFromSymbolName(eachInternalMenu, context);
                // Undefined symbols are dropped silently, so the result holds only menus the
                // device description actually defines.
                if (symbolId.IsDefined)
                {
                    MenuInfo internalMenu = new MenuInfo(symbolId, eachInternalMenu, true);
                    menus.Add(internalMenu);
                    menuItemIds.Add(symbolId);
                }
            }
        }
        #endregion

        #region Include Specific FF Device Topmenus from Blocks
        else if (getTopLevelMenuSpecifier.ParentReferenceIdentifier is IdedNonValueItemReferenceIdentifier)
        {
            //This is primarily done to get FF device specific menus.
            foreach (var ffBlockTopLevelTopMenu in GetEddService().GetFfBlockTopLevelMenus(getTopLevelMenuSpecifier.ParentReferenceIdentifier, context))
            {
                string symbolName = ffBlockTopLevelTopMenu.LookUpFeature(FeatureType.SymbolName).Value.ToString();
                // The menu's item id comes from the first key element of its attribute access key;
                // First throws if that key has no elements.
                ItemId itemId = new ItemId(ffBlockTopLevelTopMenu.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.First().ItemId, true);
                // False marks block menus as not cross-block, so their references are appended to
                // the block's identifier.
                MenuInfo menu = new MenuInfo(itemId, symbolName, false);
                menus.Add(menu);
                menuItemIds.Add(itemId);
            }
        }
        #endregion

        // References keep the order in which menus were collected.
        foreach (var menu in menus)
        {
            menuReferences.Add(CreateMenuItemReference(getTopLevelMenuSpecifier.ParentReferenceIdentifier, menu));
        }
        // Any other parent identifier type leaves the list empty, and the result still carries a
        // default ConfigurationStatus.
        return new GetTopLevelMenusResult(new ConfigurationStatus(), menuReferences);
    }
}
