/*
 * Builds the list of top-level menu references for a HART device. Candidate symbols come from the
 * base class's non-spec menu names merged with a fixed list. Each symbol is looked up in the EDD
 * service, and undefined symbols are skipped. The remaining ids are checked for existence in one
 * batch call. Every id that exists becomes a Reference with a one-element Menu hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Represents introspection class that implements dynamic reference building approach
/// to provide full approach to building section of configuration API work.
/// </summary>
public class TopLevelMenuProvider : TopLevelMenuBuilderBase
{
    /// <summary>
    /// List of top level menus to resolve.
    /// </summary>
    private static readonly List<string> TopLevelMenus = new List<string>()
    {
        "device_root_menu",
        "process_variables_root_menu",
        "diagnostic_root_menu",
        "maintenance_root_menu",
        "offline_root_menu",
        "root_menu",
        "device_root_wha_menu",
        "process_variables_root_wha_menu",
        "diagnostic_root_wha_menu",
        "upload_variables",
        "download_to_device_root_menu",
        "upload_from_device_root_menu",
        "download_variables"
    };

    public TopLevelMenuProvider(IEddService eddService, IPackageService packageService, SystemId systemId, ILogger logger)
        : base(eddService, packageService, systemId, logger)
    {
        // Registers this builder under the HartProtocol type.
        this.SetBuilderType(typeof(HartProtocol));
    }

    /// <summary>
    /// Wraps a menu id in a one-level hierarchy key and pairs the identifier with a Menu that
    /// carries the symbol name.
    /// </summary>
    private Reference GetTopLevelMenu(MenuInfo menuInfo)
    {
        List<ReferenceIdentifierElement> hierarchy = new List<ReferenceIdentifierElement>();
        var element = new ReferenceIdentifierElement(ItemTypeEnum.Menu, menuInfo.ItemId.Id);
        hierarchy.Add(element);

        CompoundKey hierarchyKey = new CompoundKey(hierarchy);

        var dataReferenceIdentifier = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Menu, hierarchyKey);

        Menu menu = new Menu(menuInfo.Name);
        return new Reference(dataReferenceIdentifier, menu);
    }

    /// <summary>
    /// Returns top level menus.
    /// </summary>
    /// <param name="getTopLevelMenuSpecifier">
    /// Specifier of top level menus.
    /// </param>
    /// <param name="context">
    /// Call's context.
    /// </param>
    /// <returns>
    /// Array of top level menus.
    /// </returns>
    public override GetTopLevelMenusResult GetTopLevelMenus(GetTopLevelMenuSpecifier getTopLevelMenuSpecifier, CallHandleContext context)
    {
        string menuName;
        ItemId menuItemId;
        List<Reference> result = new List<Reference>();
        List<ItemId> menuItemIdsToResolve = new List<ItemId>();
        // Union drops duplicate names, so a menu that is in both sources is resolved once. Base
        // names come first, followed by the fixed list.
        IEnumerable<string> menuSymbols = base.GetNonDdSpecMenuNames().Union(TopLevelMenuProvider.TopLevelMenus);

        List<MenuInfo> menuInfos = new List<MenuInfo>();
        foreach (string menuSymbol in menuSymbols)
        {
            menuName = menuSymbol;
            menuItemId = this.GetEddService().GetItemIdFromSymbolName(menuName, context);

            // Undefined symbols are skipped here so that they never reach DoItemsExist.
            if (!menuItemId.IsDefined)
            {
                continue;
            }

            MenuInfo menuInfo = new MenuInfo(menuItemId, menuName, false);

            // menuInfos and menuItemIdsToResolve are filled in step, and the loop below pairs
            // their entries by position.
            menuInfos.Add(menuInfo);
            menuItemIdsToResolve.Add(menuItemId);
        }

        IEnumerable<bool> resolveResult = this.GetEddService().DoItemsExist(menuItemIdsToResolve, context);
        int index = 0;
        // The index pairing assumes one flag per requested id, in request order. For example, with
        // ids for A, B and C and flags true, false, true, references are built for A and C.
        foreach (var resolved in resolveResult)
        {
            if (resolved)
            {
                // ToArray copies the list on each match. The index still picks the MenuInfo at the
                // same position as the flag.
                Reference reference = this.GetTopLevelMenu(menuInfos.ToArray()[index]);
                result.Add(reference);
            }

            index++;
        }

        // The status is always a fresh ConfigurationStatus. Missing menus are simply left out, so
        // the result can be an empty list.
        return new GetTopLevelMenusResult(new ConfigurationStatus(), result);
    }
}
