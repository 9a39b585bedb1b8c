/*
 * Converts a display-size value from the EDD wrapper interop layer into the configuration's
 * HeightAndWidthEnum, for both the Height and Width attributes. The constructor fixes the
 * attribute names this resolver answers for, which AttributeNames exposes. ResolveAttributeValue
 * unboxes the incoming object and looks it up in a static table shared by every instance. A value
 * with no entry in the table raises KeyNotFoundException instead of falling back to a default.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class HeightAndWidthValueResolver : IAttributeValueResolver
    {
        private IEnumerable<AttributeNameEnum> attributeNames;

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
        /// The table is built once per type and only read afterwards. Each wrapper display size
        /// needs an entry here, because a missing key makes ResolveAttributeValue throw.
        /// </summary>
        private static readonly Dictionary<DisplaySizeEnumerations, HeightAndWidthEnum>
           HeightAndWidths = new Dictionary<DisplaySizeEnumerations, HeightAndWidthEnum>
           {
                { DisplaySizeEnumerations.WrapperEddDisplaySizeDefault, HeightAndWidthEnum.EddDisplaySizeDefault },
                { DisplaySizeEnumerations.WrapperEddDisplaySizeQVGA, HeightAndWidthEnum.EddDisplaySizeQVGA },
                { DisplaySizeEnumerations.WrapperEddDisplaySizeSVGA, HeightAndWidthEnum.EddDisplaySizeSVGA },
                { DisplaySizeEnumerations.WrapperEddDisplaySizeVGA, HeightAndWidthEnum.EddDisplaySizeVGA},
                { DisplaySizeEnumerations.WrapperEddDisplaySize8x3, HeightAndWidthEnum.EddDisplaySize8x3},
                { DisplaySizeEnumerations.WrapperEddDisplaySize8x4, HeightAndWidthEnum.EddDisplaySize8x4 },
                { DisplaySizeEnumerations.WrapperEddDisplaySize12x2, HeightAndWidthEnum.EddDisplaySize12x2 },
                { DisplaySizeEnumerations.WrapperEddDisplaySize20x4, HeightAndWidthEnum.EddDisplaySize20x4 },
           };

        public HeightAndWidthValueResolver()
        {
            // Height and Width are both listed because the same display-size value resolves either
            // attribute.
            AttributeNames = new List<AttributeNameEnum>
            {
                AttributeNameEnum.Height,
                AttributeNameEnum.Width
            };
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            var tmpEddWrapperAttributeValue = (DisplaySizeEnumerations)eddWrapperAttributeValue;
            if (!HeightAndWidths.TryGetValue(tmpEddWrapperAttributeValue, out HeightAndWidthEnum returnValue))
            {
                // The message always names the first listed attribute, Height, even when the value
                // arrived for Width, so it reads as "Height <value> not found".
                throw new KeyNotFoundException($"{AttributeNames.ToList().First()} {tmpEddWrapperAttributeValue} not found");
            }

            return returnValue;
        }
    }
}
