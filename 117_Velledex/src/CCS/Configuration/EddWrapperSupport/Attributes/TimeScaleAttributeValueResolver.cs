/*
 * Maps the EDD wrapper's time scale values onto the configuration's TimeScaleEnum for the
 * TimeScale attribute. The constructor fixes the one attribute name reported through
 * AttributeNames. ResolveAttributeValue unboxes the input and translates it through a static table
 * shared by all instances, throwing KeyNotFoundException when no entry matches.
 */
using System.Collections.Generic;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class TimeScaleAttributeValueResolver : IAttributeValueResolver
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
        /// None has its own entry, so a wrapper value meaning no time scale resolves to
        /// TimeScaleEnum.None instead of throwing. Only None and the four units from milliseconds
        /// to hours are accepted.
        /// </summary>
        private static readonly Dictionary<WrapperTimeScaleEnumerations, TimeScaleEnum>
            TimeScale = new Dictionary<WrapperTimeScaleEnumerations, TimeScaleEnum> 
            {
                {WrapperTimeScaleEnumerations.WrapperTimeScale_Milliseconds, TimeScaleEnum.WrapperTimeScale_Milliseconds},
                {WrapperTimeScaleEnumerations.WrapperTimeScale_Seconds, TimeScaleEnum.WrapperTimeScale_Seconds},
                {WrapperTimeScaleEnumerations.WrapperTimeScale_Minutes, TimeScaleEnum.WrapperTimeScale_Minutes},
                {WrapperTimeScaleEnumerations.WrapperTimeScale_Hours, TimeScaleEnum.WrapperTimeScale_Hours },
                {WrapperTimeScaleEnumerations.None, TimeScaleEnum.None }
            };

        public TimeScaleAttributeValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum>
            {
                AttributeNameEnum.TimeScale
            };
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            var tmpEddWrapperAttributeValue = (WrapperTimeScaleEnumerations)eddWrapperAttributeValue;
            if (!TimeScale.TryGetValue(tmpEddWrapperAttributeValue, out TimeScaleEnum returnValue))
            {
                // The message names the configuration enum but shows the unmatched wrapper value.
                throw new KeyNotFoundException($"TimeScaleEnum {tmpEddWrapperAttributeValue} not found");
            }

            return returnValue;
        }
    }
}
