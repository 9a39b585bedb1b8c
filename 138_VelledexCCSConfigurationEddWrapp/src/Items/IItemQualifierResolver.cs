/*
 * Translates a wrapper menu item qualifier into the workspace's item qualifier enumeration.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items
{
    public interface IItemQualifierResolver
    {
        ItemQualifierEnum ResolveItemQualifier(MenuItemQual wrapperItemQualifier);
    }
}
