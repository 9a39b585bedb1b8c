/*
 * Converts a header record from the EDD wrapper interop layer into the application's
 * DdHeaderInformation. The constructor fills two lookup tables that pair each wrapper layout and
 * profile value with its counterpart. ResolveHeader copies the remaining fields, casting most
 * numeric ones to uint, and translates the two enum fields through those tables via ConvertProfile
 * and ConvertLayout. A wrapper value with no table entry stops resolution with an
 * InvalidOperationException rather than falling back to a default.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public class DdHeaderResolver : IDdHeaderResolver
    {
        /// <summary>
        /// Keyed by wrapper value, so translation follows the pairs written in the constructor
        /// rather than the enums' underlying numbers; six layout values are paired.
        /// </summary>
        private Dictionary<WrapperLayoutType, LayoutType> _layoutMappings = new Dictionary<WrapperLayoutType, LayoutType>();
        private Dictionary<WrapperEddProfile, EddProfile> _profileMappings = new Dictionary<WrapperEddProfile, EddProfile>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so listing the same wrapper
        /// value twice makes construction fail.
        /// </summary>
        public DdHeaderResolver() {
            _layoutMappings.Add(WrapperLayoutType.Normal, LayoutType.Normal);
            _layoutMappings.Add(WrapperLayoutType.ESAV, LayoutType.ESAV);
            _layoutMappings.Add(WrapperLayoutType.File, LayoutType.File);
            _layoutMappings.Add(WrapperLayoutType.NoColumnWidthSpecified, LayoutType.NoColumnWidthSpecified);
            _layoutMappings.Add(WrapperLayoutType.EqualColumnWidth, LayoutType.EqualColumnWidth);
            _layoutMappings.Add(WrapperLayoutType.OptimizedColumnWidth, LayoutType.OptimizedColumnWidth);

            _profileMappings.Add(WrapperEddProfile.FF,     EddProfile.FF);
            _profileMappings.Add(WrapperEddProfile.FF_V512,EddProfile.FF_V512);
            _profileMappings.Add(WrapperEddProfile.PNET_A, EddProfile.PNET_A);
            _profileMappings.Add(WrapperEddProfile.PNET_B, EddProfile.PNET_B);
            _profileMappings.Add(WrapperEddProfile.CYVOVAN,    EddProfile.CYVOVAN);
            _profileMappings.Add(WrapperEddProfile.PA,     EddProfile.PA);
            _profileMappings.Add(WrapperEddProfile.AML,    EddProfile.AML);
            _profileMappings.Add(WrapperEddProfile.CC_LINK,EddProfile.CC_LINK);
            _profileMappings.Add(WrapperEddProfile.NoProfileSpecified, EddProfile.NoProfileSpecified);
            // From here the wrapper names carry a Profile prefix that the target values drop; for
            // example, ProfileHart becomes Hart.
            _profileMappings.Add(WrapperEddProfile.ProfileHart, EddProfile.Hart);
            _profileMappings.Add(WrapperEddProfile.ProfileProfibus, EddProfile.Profibus);
            _profileMappings.Add(WrapperEddProfile.ProfileProfinet, EddProfile.Profinet);
            _profileMappings.Add(WrapperEddProfile.ProfileIsa100, EddProfile.Isa100);
            _profileMappings.Add(WrapperEddProfile.ProfileGenericProtocolExtension, EddProfile.GenericProtocolExtension);
            _profileMappings.Add(WrapperEddProfile.ProfileCommServer, EddProfile.CommServer);
        }


        /// <summary>
        /// Arguments are passed by position, so their order must match the DdHeaderInformation
        /// constructor's parameter order; MfrId, ManufacturerExt and DeviceTypeExt are passed
        /// without a cast.
        /// </summary>
        public DdHeaderInformation ResolveHeader(WrapperHeaderInfo info) {
            return new DdHeaderInformation(
                info.MfrId,
                (uint)info.DeviceType,
                (uint)info.DeviceRev,
                (uint)info.DdRev,
                ConvertProfile(info.EddProfile),
                ConvertLayout(info.Layout),
                (uint)info.MajorRev,
                (uint)info.MinorRev,
                (uint)info.ToolRelease,
                info.ManufacturerExt,
                info.DeviceTypeExt
                );
            
        }

        /// <summary>
        /// Any layout value outside the six paired in the constructor throws, naming the value in
        /// the message, instead of mapping to a default.
        /// </summary>
        private LayoutType ConvertLayout(WrapperLayoutType infoLayout) {
            if(_layoutMappings.ContainsKey(infoLayout))
                return _layoutMappings[infoLayout];
            else
                throw new InvalidOperationException(string.Format("Could not find layout [{0}]",infoLayout));
        }

        /// <summary>
        /// Works like ConvertLayout over the fifteen profile pairs; NoProfileSpecified is itself
        /// paired, so it resolves rather than throwing.
        /// </summary>
        private EddProfile ConvertProfile(WrapperEddProfile infoEddProfile) {
            if(_profileMappings.ContainsKey(infoEddProfile))
                return _profileMappings[infoEddProfile];
            else
                throw new InvalidOperationException(string.Format("Could not find profile [{0}]",infoEddProfile));
        }
    }
}
