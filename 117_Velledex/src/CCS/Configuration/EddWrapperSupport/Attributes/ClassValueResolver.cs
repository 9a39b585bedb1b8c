/*
 * Turns a wrapper class bit set into ClassEnum flags by testing every named wrapper member against
 * the input and OR-ing together the mapped values. Unlike the single-value resolvers, one input
 * can carry several classes at once, so it is split into members rather than looked up directly.
 * Any matching member without a table entry aborts the whole conversion with KeyNotFoundException.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class ClassValueResolver : IAttributeValueResolver
    {
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }

        /// <summary>
        /// Every named WrapperClassEnumerations member that can share a bit with an input needs an
        /// entry here, because the loop looks up each matching member.
        /// </summary>
        private static readonly Dictionary<WrapperClassEnumerations, ClassEnum> Classes = new Dictionary<WrapperClassEnumerations, ClassEnum>
        {
            { WrapperClassEnumerations.CT_NONE, ClassEnum.NotDefined },
            { WrapperClassEnumerations.CT_DIAGNOSTIC, ClassEnum.Diagnostic },
            { WrapperClassEnumerations.CT_DYNAMIC, ClassEnum.Dynamic },
            { WrapperClassEnumerations.CT_SERVICE, ClassEnum.Service },
            { WrapperClassEnumerations.CT_CORRECTION, ClassEnum.Correction },
            { WrapperClassEnumerations.CT_COMPUTATION, ClassEnum.Computation },
            { WrapperClassEnumerations.CT_ANALOG_INPUT, ClassEnum.AnalogInput },
            { WrapperClassEnumerations.CT_ANALOG_OUTPUT, ClassEnum.AnalogOutput },
            { WrapperClassEnumerations.CT_HART, ClassEnum.Hart },
            { WrapperClassEnumerations.CT_LOCAL_DISPLAY, ClassEnum.LocalDisplay },
            { WrapperClassEnumerations.CT_FREQUENCY_INPUT, ClassEnum.FrequencyInput },
            { WrapperClassEnumerations.CT_DISCRETE_INPUT, ClassEnum.DiscrteInput },
            { WrapperClassEnumerations.CT_DEVICE, ClassEnum.Device },
            { WrapperClassEnumerations.CT_LOCAL_A, ClassEnum.LocalA },
            { WrapperClassEnumerations.CT_LOCAL_B, ClassEnum.LocalB },
            { WrapperClassEnumerations.CT_INPUT, ClassEnum.Input },
            { WrapperClassEnumerations.CT_OPERATE, ClassEnum.Operate },
            { WrapperClassEnumerations.CT_ALARM, ClassEnum.Alarm },
            { WrapperClassEnumerations.CT_ANALOG_CHANNEL, ClassEnum.AnalogChannel },
            { WrapperClassEnumerations.CT_CONTAINED, ClassEnum.Contained },
            { WrapperClassEnumerations.CT_DIGITAL_INPUT, ClassEnum.DigitalInput },
            { WrapperClassEnumerations.CT_DIGITAL_OUTPUT, ClassEnum.DigitalOutput },
            { WrapperClassEnumerations.CT_DISCRETE_OUTPUT, ClassEnum.DiscreteOutput },
            { WrapperClassEnumerations.CT_FREQUENCY_OUTPUT, ClassEnum.FrequencyOutput },
            { WrapperClassEnumerations.CT_TUNE, ClassEnum.Tune },
            { WrapperClassEnumerations.CT_OUTPUT, ClassEnum.Output },
            { WrapperClassEnumerations.CT_DISCRETE, ClassEnum.Discrete },
            { WrapperClassEnumerations.CT_BACKGROUND, ClassEnum.Background },
            { WrapperClassEnumerations.CT_FREQUENCY, ClassEnum.Frequency },
            { WrapperClassEnumerations.CT_MODE, ClassEnum.Mode },
            { WrapperClassEnumerations.CT_RANGE, ClassEnum.Range },
            { WrapperClassEnumerations.CT_OPTIONAL, ClassEnum.Optional },
            { WrapperClassEnumerations.CT_TEMPORARY, ClassEnum.Temporary },
            { WrapperClassEnumerations.CT_FACTORY, ClassEnum.Factory },
        };

        public ClassValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum>() { AttributeNameEnum.Class };
        }
        
        /// <summary>
        /// Resolves one member; throwing instead of skipping means an unmapped class is never
        /// dropped silently from the result.
        /// </summary>
        private ClassEnum GetClass(WrapperClassEnumerations wrapperClass)
        {
            if (!Classes.TryGetValue(wrapperClass, out var classEnum))
            {
                throw new KeyNotFoundException(string.Format("class {0} not found", wrapperClass));
            }

            return classEnum;
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            // Starting from 0 means an input with no bits set resolves to ClassEnum value 0. A
            // member whose own value is zero can never pass the test below, so its table entry is
            // never reached through this loop.
            ClassEnum result = 0;
            // For an input made of the CT_HART and CT_ALARM flags, both members pass the test and
            // the result includes ClassEnum.Hart | ClassEnum.Alarm.
            foreach (WrapperClassEnumerations wrapperClass in typeof(WrapperClassEnumerations).GetEnumValues())
            {
                // The test is overlap, not equality: a member passes if it shares any bit with the
                // input, so a member with several bits matches when only one of them is set.
                if (((WrapperClassEnumerations)eddWrapperAttributeValue & wrapperClass) != 0)
                {
                    ClassEnum velranexClass = GetClass(wrapperClass);
                    // Mapped values are combined with OR, so a class reached twice adds nothing
                    // and the order of members does not matter.
                    result |= velranexClass;
                }
            }
            return result;
        }
    }
}
