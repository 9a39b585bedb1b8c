/*
 * Translates attribute-type values from the wrapper interop enum into the internal FeatureType
 * through a static dictionary that the static constructor fills before first use.
 * ResolveEddWrapperFeatureType is a plain lookup and keeps no state between calls. The FeatureType
 * it returns is the same key type that FeatureValueResolverLocator indexes resolvers by. For
 * example, DD_ATTR_TYPE_BIT_ENUM_STATUS_CLASS yields BIT_ENUM_STATUS_CLASS, which is the single
 * type that BitStatusClassFeatureValueResolver declares.
 */
using System.Collections.Generic;

using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Features {
    /// <summary>
    /// Maps wrapper attribute types one to one onto internal feature types.
    /// </summary>
    public class FeatureTypeResolver : IFeatureTypeResolver {
        /// <summary>
        /// Keyed by the wrapper enum. Entry names do not always match across the two enums:
        /// FeatureType_MemberID maps to MemberId, and FeatureType_BitEnumOutput maps to
        /// BitOutputClass. DD_ATTR_TYPE_INDEX and FeatureType_Index are separate keys that map to
        /// the separate members INDEX and Index.
        /// </summary>
        private static readonly IDictionary<WrapperFeatureTypeEnum, FeatureType> FeatureTypes;


        /// <summary>
        /// Any wrapper type not listed in the static map throws KeyNotFoundException; there is no
        /// fallback type.
        /// </summary>
        public FeatureType ResolveEddWrapperFeatureType( WrapperFeatureTypeEnum wrapperFeatureType ) {
            // Left at its default until TryGetValue assigns it, and it is only returned after a
            // successful lookup.
            FeatureType result;
            // TryGetValue is used instead of the indexer so that a miss raises an exception whose
            // message names the wrapper value that was not found.
            if( !FeatureTypes.TryGetValue( wrapperFeatureType, out result ) ) {
                // The message uses the enum's string form, so a value that matches no defined
                // wrapper member appears as its number rather than as a name.
                throw new KeyNotFoundException( $"WrapperFeatureType {wrapperFeatureType} not found" );
            }
            return result;
        }

        /// <summary>
        /// A new wrapper attribute type must be added to this map or resolving it will throw. Built
        /// once and shared by all instances, the map is read-only afterwards.
        /// </summary>
        static FeatureTypeResolver() {
            // The collection initializer calls Add for each pair, so a duplicated wrapper key
            // throws ArgumentException while the type is being initialized. The type then cannot
            // be used, and any access fails with TypeInitializationException.
            FeatureTypeResolver.FeatureTypes = new Dictionary<WrapperFeatureTypeEnum, FeatureType> {
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_ASCII        , FeatureType.ASCII },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_PACKED_ASCII , FeatureType.PACKED_ASCII },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_PASSWORD     , FeatureType.PASSWORD },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_BIT_ENUM     , FeatureType.BIT_ENUM },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_ENUM         , FeatureType.ENUM },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_INDEX        , FeatureType.INDEX },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_INTEGER      , FeatureType.INTEGER },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_UNSIGNED     , FeatureType.UNSIGNED },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_FLOAT        , FeatureType.FLOAT },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_DOUBLE       , FeatureType.DOUBLE },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_DATE         , FeatureType.DATE },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_EUC          , FeatureType.EUC },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_TIME         , FeatureType.TIME },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_TIME_VALUE   , FeatureType.TIME_VALUE },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_DATE_AND_TIME, FeatureType.DATE_AND_TIME },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_DURATION     , FeatureType.DURATION },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_BIT_ENUM_STATUS_CLASS, FeatureType.BIT_ENUM_STATUS_CLASS },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_BOOLEAN      , FeatureType.BOOLEAN },
                { WrapperFeatureTypeEnum.DD_ATTR_TYPE_BITSTRING    , FeatureType.BITSTRING },
                { WrapperFeatureTypeEnum.FeatureType_SymbolName    , FeatureType.SymbolName },
                { WrapperFeatureTypeEnum.FeatureType_Description   , FeatureType.Description },
                { WrapperFeatureTypeEnum.FeatureType_Help          , FeatureType.Help },
                { WrapperFeatureTypeEnum.FeatureType_Index         , FeatureType.Index },
                { WrapperFeatureTypeEnum.FeatureType_Value         , FeatureType.Value },
                { WrapperFeatureTypeEnum.FeatureType_MenuQualifiers, FeatureType.MenuQualifiers },
                { WrapperFeatureTypeEnum.FeatureType_MemberName    , FeatureType.MemberName },
                { WrapperFeatureTypeEnum.FeatureType_MemberID      , FeatureType.MemberId },
                { WrapperFeatureTypeEnum.FeatureType_ParameterName , FeatureType.ParameterName },
                { WrapperFeatureTypeEnum.FeatureType_MinValue      , FeatureType.MinValue },
                { WrapperFeatureTypeEnum.FeatureType_MaxValue      , FeatureType.MaxValue },
                { WrapperFeatureTypeEnum.FeatureType_CmdDataItemMask , FeatureType.CmdDataItemMask },
                { WrapperFeatureTypeEnum.FeatureType_CmdDataItemWidth, FeatureType.CmdDataItemWidth },
                { WrapperFeatureTypeEnum.FeatureType_CmdDataItemFlag , FeatureType.CmdDataItemFlag },
                { WrapperFeatureTypeEnum.FeatureType_BitEnumFunctionalClass, FeatureType.BitFunctionalClass },
                { WrapperFeatureTypeEnum.FeatureType_BitEnumOutput , FeatureType.BitOutputClass },
            };
        }
    }
}
