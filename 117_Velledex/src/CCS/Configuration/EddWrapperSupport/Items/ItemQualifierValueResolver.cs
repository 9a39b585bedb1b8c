/*
 * Converts a flags value of the wrapper's menu item qualifier enum into the matching configuration
 * qualifier flags. ResolveItemQualifier tests each declared wrapper enum value against the input
 * and, for each one that shares a bit, ORs in the value that GetItemQualifier looks up in the
 * static Qualifiers table.
 */
using System.Collections.Generic;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Items
{
    public class ItemQualifierValueResolver : IItemQualifierResolver
    {
        public ItemQualifierEnum ResolveItemQualifier(MenuItemQual wrapperItemQualifier)
        {
            // Starts at the zero value, which is returned unchanged when no declared flag is set
            // in the input.
            var qualifier = default(ItemQualifierEnum);

            // Parse the flags
            foreach (var val in typeof(MenuItemQual).GetEnumValues())
            {
                var eddWrapperItemQualifier = (MenuItemQual)val;
                // A declared value of zero never passes this test, and a set flag missing from
                // Qualifiers makes GetItemQualifier throw. For example, IQ_READ_ONLY | IQ_HIDDEN
                // yields ItemQualifierEnum.IQ_READ_ONLY | IQ_HIDDEN.
                if ((wrapperItemQualifier & eddWrapperItemQualifier) == 0)
                {
                    continue;
                }

                var itemQualifier = GetItemQualifier(eddWrapperItemQualifier);
                qualifier |= itemQualifier;
            }

            return qualifier;
        }

        private ItemQualifierEnum GetItemQualifier(MenuItemQual wrapperItemQualifier)
        {
            if (Qualifiers.TryGetValue(wrapperItemQualifier, out var val))
            {
                return val;
            }

            throw new KeyNotFoundException($"Qualifier {wrapperItemQualifier} not found");
        }

        /// <summary>
        /// Builds the one-to-one table once for the type; only these seven wrapper qualifiers can
        /// be resolved.
        /// </summary>
        static ItemQualifierValueResolver()
        {
            Qualifiers = new Dictionary<MenuItemQual, ItemQualifierEnum>
            {
                { MenuItemQual.IQ_READ_ONLY, ItemQualifierEnum.IQ_READ_ONLY },
                { MenuItemQual.IQ_AUTOWRITE_ON_DCON, ItemQualifierEnum.IQ_AUTOWRITE_ON_DCON },
                { MenuItemQual.IQ_AUTOWRITE_ON_DELETE, ItemQualifierEnum.IQ_AUTOWRITE_ON_DELETE },
                { MenuItemQual.IQ_AUTOWRITE_ON_EDIT, ItemQualifierEnum.IQ_AUTOWRITE_ON_EDIT },
                { MenuItemQual.IQ_AUTOWRITE_ON_INSERT, ItemQualifierEnum.IQ_AUTOWRITE_ON_INSERT },
                { MenuItemQual.IQ_HIDDEN, ItemQualifierEnum.IQ_HIDDEN },
                { MenuItemQual.IQ_AUTOWRITE_MASTER, ItemQualifierEnum.IQ_AUTOWRITE_MASTER }
            };
        }
        
        private static readonly Dictionary<MenuItemQual, ItemQualifierEnum> Qualifiers;
    }
}
