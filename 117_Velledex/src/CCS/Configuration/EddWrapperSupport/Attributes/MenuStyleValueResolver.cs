/*
 * Translates the EDD wrapper's menu style values into the configuration's MenuStyleEnum for the
 * MenuStyle attribute. The constructor sets the single attribute name the resolver reports.
 * ResolveAttributeValue unboxes the raw object and maps it through a static table built once for
 * the type. Styles with no entry raise KeyNotFoundException.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class MenuStyleValueResolver : IAttributeValueResolver
    {
        private IEnumerable<AttributeNameEnum> attributeNames;

        /// <summary>
        /// The setter is private and only the constructor uses it, so the name list stays fixed for
        /// the life of the instance.
        /// </summary>
        public IEnumerable<AttributeNameEnum> AttributeNames
        {
            get
            {
                return attributeNames;
            }

            private set
            {
                attributeNames = value;
            }
        }
        /// <summary>
        /// Most entries keep the same member name on both sides, but the four FDI_ styles map to
        /// differently named targets: for example, FDI_DIALOG becomes MenuStyleEnum.Dialog and
        /// FDI_MENU becomes MenuStyleEnum.Menu.
        /// </summary>
        private static readonly Dictionary<WrapperMenuStyleEnumerations, MenuStyleEnum>
            MenuStyles = new Dictionary<WrapperMenuStyleEnumerations, MenuStyleEnum>
            {
                { WrapperMenuStyleEnumerations.WrapperMenuStyleNone, MenuStyleEnum.WrapperMenuStyleNone },
                { WrapperMenuStyleEnumerations.WrapperMenuStyleAppltn, MenuStyleEnum.WrapperMenuStyleAppltn },
                { WrapperMenuStyleEnumerations.WrapperMenuStyleView, MenuStyleEnum.WrapperMenuStyleView },
                { WrapperMenuStyleEnumerations.WrapperMenuStyleList, MenuStyleEnum.WrapperMenuStyleList},
                { WrapperMenuStyleEnumerations.WrapperMenuStyleWindow, MenuStyleEnum.WrapperMenuStyleWindow},
                { WrapperMenuStyleEnumerations.WrapperMenuStyleMenuTable, MenuStyleEnum.WrapperMenuStyleMenuTable },
                { WrapperMenuStyleEnumerations.WrapperMenuStylePerspective, MenuStyleEnum.WrapperMenuStylePerspective },
                { WrapperMenuStyleEnumerations.FDI_DIALOG, MenuStyleEnum.Dialog },
                { WrapperMenuStyleEnumerations.FDI_PAGE, MenuStyleEnum.Page },
                { WrapperMenuStyleEnumerations.FDI_GROUP, MenuStyleEnum.Group },
                { WrapperMenuStyleEnumerations.FDI_MENU, MenuStyleEnum.Menu }
        };

        public MenuStyleValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum>
            {
                AttributeNameEnum.MenuStyle
            };
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            // The object must hold a boxed WrapperMenuStyleEnumerations value; null or an
            // unrelated boxed type fails here.
            var tmpEddWrapperAttributeValue = (WrapperMenuStyleEnumerations)eddWrapperAttributeValue;
            if (!MenuStyles.TryGetValue(tmpEddWrapperAttributeValue, out MenuStyleEnum returnValue))
            {
                throw new KeyNotFoundException($"Style {tmpEddWrapperAttributeValue} not found");
            }

            return returnValue;
        }
    }
}
