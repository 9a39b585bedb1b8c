/*
 * Converts the EDD wrapper's Orientation value into the configuration's OrientationEnum for the
 * Orientation attribute, using a static two-entry table. ResolveAttributeValue unboxes the input,
 * looks it up, and throws KeyNotFoundException for any value other than horizontal or vertical.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class OrientationValueResolver : IAttributeValueResolver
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
        /// Only horizontal and vertical are mapped, so an undefined numeric value cast to
        /// Orientation is rejected by the lookup.
        /// </summary>
        private static readonly Dictionary<Orientation, OrientationEnum>
            Orientations = new Dictionary<Orientation, OrientationEnum>
            {
                { Orientation.WrapperHorizontal, OrientationEnum.WrapperHorizontal },
                { Orientation.WrapperVertical, OrientationEnum.WrapperVertical }
            };

        public OrientationValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum>
            {
                AttributeNameEnum.Orientation
            };
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            // A null argument or an object boxed as an unrelated type throws here, before the
            // lookup.
            var tmpEddWrapperAttributeValue = (Orientation)eddWrapperAttributeValue;
            if (!Orientations.TryGetValue(tmpEddWrapperAttributeValue, out OrientationEnum returnValue))
            {
                throw new KeyNotFoundException($"Orientation {tmpEddWrapperAttributeValue} not found");
            }

            return returnValue;
        }
    }
}
