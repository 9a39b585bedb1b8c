/*
 * Maps the interop wrapper's WaveformType values to WaveFormTypeEnum for the WaveFormType
 * attribute through a static four-entry table. Values outside the table raise
 * KeyNotFoundException, unlike a silent default.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    using EddWrapper = Velledex.CCS.Configuration.EddWrapper.Interop;

    /// <summary>
    /// Used to resolve the value of ExpectedWaveformTypeAttribute into WaveFormTypeEnum
    /// </summary>
    public class WaveFormTypeValueResolver : IAttributeValueResolver
    {
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }
        /// <summary>
        /// Fixed pairs read by every instance; each of the four wrapper values maps to a distinct
        /// setting.
        /// </summary>
        private static readonly Dictionary<EddWrapper.WaveformType, WaveFormTypeEnum> WaveFormTypes =
            new Dictionary<EddWrapper.WaveformType, WaveFormTypeEnum>
            {
                {EddWrapper.WaveformType.NONE, WaveFormTypeEnum.None },
                {EddWrapper.WaveformType.SAMPLE_WAVEFORM, WaveFormTypeEnum.Sample },
                {EddWrapper.WaveformType.DATA_WAVEFORM, WaveFormTypeEnum.Data },
                {EddWrapper.WaveformType.BURST_WAVEFORM, WaveFormTypeEnum.Burst },
            };

        public WaveFormTypeValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum> { AttributeNameEnum.WaveFormType };
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            WaveFormTypeEnum waveFormType;
            // Unboxing here means a null or a boxed value of another type throws before the lookup
            // runs.
            var type = (EddWrapper.WaveformType)eddWrapperAttributeValue;
            if (!WaveFormTypes.TryGetValue(type, out waveFormType))
            {
                // The message names the unmatched wrapper value so it can be added to the table.
                throw new KeyNotFoundException(string.Format("WaveformType {0} not found", type));
            }

            return waveFormType;
        }
    }
}
