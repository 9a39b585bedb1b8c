/*
 * Converts a wrapper functional class bit mask into the combined ClassEnum value for the
 * BitFunctionalClass feature. ResolveFeatureValue tests the incoming mask against every
 * WrapperClassEnumerations member. For each member it overlaps, it ORs in the ClassEnum that
 * GetClass finds in the static Classes table. A null input yields ClassEnum.NotDefined, and a
 * matched member missing from the table throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Features
{
    /// <summary>
    /// Functional Class value resolver
    /// </summary>
    public class FunctionalClassFeatureValueResolver : IFeatureValueResolver
    {
        /// <summary>
        /// Holds only BitFunctionalClass, the single feature this resolver handles.
        /// </summary>
        public IEnumerable<FeatureType> FeatureTypes { get; private set; }

        /// <summary>
        /// Static, read-only map from each wrapper class to its ClassEnum. Any wrapper member that
        /// can match a mask needs an entry here, or GetClass throws during resolution.
        /// </summary>
        private static readonly Dictionary<WrapperClassEnumerations, ClassEnum> Classes =
            new Dictionary<WrapperClassEnumerations, ClassEnum>
            {
                {WrapperClassEnumerations.CT_NONE, ClassEnum.NotDefined},
                {WrapperClassEnumerations.CT_DIAGNOSTIC, ClassEnum.Diagnostic},
                {WrapperClassEnumerations.CT_DYNAMIC, ClassEnum.Dynamic},
                {WrapperClassEnumerations.CT_SERVICE, ClassEnum.Service},
                {WrapperClassEnumerations.CT_CORRECTION, ClassEnum.Correction},
                {WrapperClassEnumerations.CT_COMPUTATION, ClassEnum.Computation},
                {WrapperClassEnumerations.CT_ANALOG_INPUT, ClassEnum.AnalogInput},
                {WrapperClassEnumerations.CT_ANALOG_OUTPUT, ClassEnum.AnalogOutput},
                {WrapperClassEnumerations.CT_HART, ClassEnum.Hart},
                {WrapperClassEnumerations.CT_LOCAL_DISPLAY, ClassEnum.LocalDisplay},
                {WrapperClassEnumerations.CT_FREQUENCY_INPUT, ClassEnum.FrequencyInput},
                {WrapperClassEnumerations.CT_DISCRETE_INPUT, ClassEnum.DiscrteInput},
                {WrapperClassEnumerations.CT_DEVICE, ClassEnum.Device},
                {WrapperClassEnumerations.CT_LOCAL_A, ClassEnum.CT_LOCAL_A},
                {WrapperClassEnumerations.CT_LOCAL_B, ClassEnum.CT_LOCAL_B},
                {WrapperClassEnumerations.CT_INPUT, ClassEnum.Input},
                {WrapperClassEnumerations.CT_OPERATE, ClassEnum.Operate},
                {WrapperClassEnumerations.CT_ALARM, ClassEnum.Alarm},
                {WrapperClassEnumerations.CT_ANALOG_CHANNEL, ClassEnum.AnalogChannel},
                {WrapperClassEnumerations.CT_CONTAINED, ClassEnum.Contained},
                {WrapperClassEnumerations.CT_DIGITAL_INPUT, ClassEnum.DigitalInput},
                {WrapperClassEnumerations.CT_DIGITAL_OUTPUT, ClassEnum.DigitalOutput},
                {WrapperClassEnumerations.CT_DISCRETE_OUTPUT, ClassEnum.DiscreteOutput},
                {WrapperClassEnumerations.CT_FREQUENCY_OUTPUT, ClassEnum.FrequencyOutput},
                {WrapperClassEnumerations.CT_TUNE, ClassEnum.Tune},
                {WrapperClassEnumerations.CT_OUTPUT, ClassEnum.Output},
                {WrapperClassEnumerations.CT_DISCRETE, ClassEnum.Discrete},
                {WrapperClassEnumerations.CT_BACKGROUND, ClassEnum.Background},
                {WrapperClassEnumerations.CT_FREQUENCY, ClassEnum.Frequency},
                {WrapperClassEnumerations.CT_MODE, ClassEnum.Mode},
                {WrapperClassEnumerations.CT_RANGE, ClassEnum.Range},
                {WrapperClassEnumerations.CT_OPTIONAL, ClassEnum.Optional},
                {WrapperClassEnumerations.CT_TEMPORARY, ClassEnum.Temporary},
                {WrapperClassEnumerations.CT_FACTORY, ClassEnum.Factory}
            };
        /// <summary>
        /// Feature Enum: Functional Class
        /// </summary>
        public FunctionalClassFeatureValueResolver()
        {
            // this (receiving the XP property value) is the only type resolver which receives the whole eddWrapperAttribute value,
            // all the others receive the enumerated variable
            FeatureTypes = new List<FeatureType> { FeatureType.BitFunctionalClass };
        }
        /// <summary>
        /// Get Class
        /// </summary>
        /// <param name="wrapperClass">Wrapper Class</param>
        /// <returns>Class</returns>
        private ClassEnum GetClass(WrapperClassEnumerations wrapperClass)
        {
            ClassEnum retVal;

            // TryGetValue is used so the thrown exception's message names the wrapper class that
            // has no mapping.
            if (!Classes.TryGetValue(wrapperClass, out retVal))
            {
                throw new KeyNotFoundException(string.Format("class {0} not found", wrapperClass));
            }

            return retVal;
        }
        /// <summary>
        /// Resolve Feature Value
        /// </summary>
        /// <param name="eddWrapperAttributeValue">Dd Wrapper Attribute value</param>
        /// <returns>Value</returns>
        public object ResolveFeatureValue(object eddWrapperAttributeValue)
        {
            // NotDefined is the starting value and the result for null input. It is also what
            // comes back when no member overlaps the mask.
            var retVal = ClassEnum.NotDefined;

            if (eddWrapperAttributeValue == null)
            {
                return retVal;
            }

            // The test is overlap, not containment: a member is added when it shares any bit with
            // the mask. For a mask holding the bits of CT_DIAGNOSTIC and CT_SERVICE, the result is
            // Diagnostic | Service. Enumeration order does not matter because OR is commutative,
            // and a member whose value is zero never matches.
            foreach (WrapperClassEnumerations cls in Enum.GetValues(typeof(WrapperClassEnumerations)))
            {
                // Unboxing to the enum needs the boxed value to be that enum or its underlying
                // integral type; any other type throws InvalidCastException.
                if ((((WrapperClassEnumerations) eddWrapperAttributeValue) & cls) != 0)
                {
                    retVal |= GetClass(cls);
                }
            }

            return retVal;
        }
    }
}
