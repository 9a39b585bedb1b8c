/*
 * Translates a native status-class bit mask into BitStatusClassEnum flags. The static constructor
 * fills a fixed lookup table before any instance is used. ResolveFeatureValue then walks every
 * member of WrapperBitEnumStatusClass, keeps those whose bits overlap the input, maps each one
 * through GetClass and ORs the mapped flags together. FeatureTypes names the single feature type
 * this resolver answers for, which a locator uses to pick it.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data.BitEnumeration;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Features {
    public class BitStatusClassFeatureValueResolver : IFeatureValueResolver {
        /// <summary>
        /// One-to-one table from each wrapper flag to its counterpart flag; it is written only in
        /// the static constructor and read by GetClass.
        /// </summary>
        private static readonly IDictionary<WrapperBitEnumStatusClass, BitStatusClassEnum> StatusClassEnums;

        /// <summary>
        /// Holds only BIT_ENUM_STATUS_CLASS, so a locator registers this resolver under that one
        /// key.
        /// </summary>
        public IEnumerable<Velledex.CCS.Fdi.Core.FeatureType> FeatureTypes { get; private set; }

        public BitStatusClassFeatureValueResolver() {
            FeatureTypes = new List<Velledex.CCS.Fdi.Core.FeatureType> { 
                    Velledex.CCS.Fdi.Core.FeatureType.BIT_ENUM_STATUS_CLASS 
            };
        }

        /// <summary>
        /// Maps a single wrapper flag; a flag with no entry in StatusClassEnums raises
        /// KeyNotFoundException naming it rather than returning a default.
        /// </summary>
        private BitStatusClassEnum GetClass( WrapperBitEnumStatusClass wrapperStatusClass ) {
            BitStatusClassEnum result;
            if( !StatusClassEnums.TryGetValue( wrapperStatusClass, out result ) ) {
                throw new KeyNotFoundException( $"class {wrapperStatusClass} not found" );
            }
            return result;
        }
        /// <summary>
        /// The argument is unboxed straight to WrapperBitEnumStatusClass, so it must be a boxed
        /// value of that enum or its underlying type; null throws NullReferenceException and any
        /// other type throws InvalidCastException. A zero mask matches nothing and returns None.
        /// </summary>
        public object ResolveFeatureValue( object eddWrapperFeatureValue ) {
            var resultStatusClass = BitStatusClassEnum.None;
            // Enum.GetValues yields each declared member, so the result is built member by member.
            // For example, an input with the DEVICE and ALARM wrapper bits set yields
            // BitStatusClassEnum.DEVICE | BitStatusClassEnum.ALARM.
            foreach( WrapperBitEnumStatusClass wrapperStatusClass in Enum.GetValues( typeof(WrapperBitEnumStatusClass) ) ) {
                // A member is taken when it shares any bit with the input, not only when all its
                // bits are set; a member whose value is zero never matches.
                if( ( (WrapperBitEnumStatusClass)eddWrapperFeatureValue & wrapperStatusClass ) == 0 ) {
                    continue;
                }

                // Throws if an overlapping member has no table entry, so a wrapper member added
                // without a mapping breaks resolution of any mask carrying its bits.
                BitStatusClassEnum statusClass = this.GetClass( wrapperStatusClass );
                resultStatusClass |= statusClass;
            }
            return resultStatusClass;
        }

        /// <summary>
        /// Runs once before the first access to the type, so the table is complete before any
        /// instance can call GetClass.
        /// </summary>
        static BitStatusClassFeatureValueResolver() {
            BitStatusClassFeatureValueResolver.StatusClassEnums = new Dictionary<WrapperBitEnumStatusClass, BitStatusClassEnum> {
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_DEVICE               , BitStatusClassEnum.DEVICE              },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_PROCESS              , BitStatusClassEnum.PROCESS             },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_PRIM_LOOP            , BitStatusClassEnum.PRIMARY_LOOP        },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_SEC_LOOP             , BitStatusClassEnum.SECONDARY_LOOP      },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_MAINTENANCE          , BitStatusClassEnum.MAINTENANCE         },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_ALARM                , BitStatusClassEnum.ALARM               },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_MIRROR               , BitStatusClassEnum.MIRROR              },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_CORRECTABLE          , BitStatusClassEnum.CORRECTABLE         },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_UNCORRECTABLE        , BitStatusClassEnum.UNCORRECTABLE       },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_SUMMARY              , BitStatusClassEnum.SUMMARY             },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_CLASS_DETAILS              , BitStatusClassEnum.DETAILS             },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_DEVICE_SPECIFIC_0          , BitStatusClassEnum.DEVICE_SPECIFIC_0   },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_DEVICE_SPECIFIC_1          , BitStatusClassEnum.DEVICE_SPECIFIC_1   },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_DEVICE_SPECIFIC_2          , BitStatusClassEnum.DEVICE_SPECIFIC_2   },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_DEVICE_SPECIFIC_3          , BitStatusClassEnum.DEVICE_SPECIFIC_3   },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_CLASS_CONFIGURATION_CHANGED       , BitStatusClassEnum.CONFIGURATION_CHANGED },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_CLASS_COLD_RESTART                , BitStatusClassEnum.COLD_RESTART        },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_CLASS_WARM_RESTART                , BitStatusClassEnum.WARM_RESTART        },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_CLASS_UPLOAD_TO_HOST              , BitStatusClassEnum.UPLOAD_TO_HOST      },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_NEEDS_MAINTENANCE          , BitStatusClassEnum.NEEDS_MAINTENANCE   },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_DEVICE_VARIABLE_ALERT      , BitStatusClassEnum.DEVICE_VARIABLE_ALERT },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_SIMULATION_ACTIVE          , BitStatusClassEnum.SIMULATION_ACTIVE   },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_FAILURE                    , BitStatusClassEnum.FAILURE             },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_FUNCTION_CHECK             , BitStatusClassEnum.FUNCTION_CHECK      },
                { WrapperBitEnumStatusClass.DD_BIT_ENUM_STATUS_OUT_OF_SPECIFICATION       , BitStatusClassEnum.OUT_OF_SPECIFICATION }
            };
        }
    }
}
