/*
 * Translates item types in both directions between the wrapper's ItemType enumeration and the
 * configuration layer's ItemTypeEnum, and between ItemTypeEnum and AttributeKeyword. It does this
 * through four static tables that every instance shares and that nothing modifies. The two type
 * directions use separate lists because neither can be read backwards: reference variants of
 * arrays, lists, records and collections share a wrapper type with their plain form, and two
 * wrapper library types lead to the same configuration type. Lookups in the lists throw when more
 * than one row matches, and lookups in the dictionaries throw KeyNotFoundException when nothing
 * matches. The Is… predicates look at the last two elements of an attribute-access key to
 * recognise one container/child pairing each, and no call order is required.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Items
{
    /// <summary>
    /// Holds no instance state, since every method reads only the static tables and its argument,
    /// so one instance can serve any number of callers.
    /// </summary>
    public class EddWrapperItemTypeResolver : IEddWrapperItemTypeResolver
    {

        #region Members

        /// <summary>
        /// Wrapper-to-configuration table, searched by wrapper type in ResolveItemType. Lib and
        /// ImplicitLib both map to ImplicitLibrary, so ItemType.Lib and ItemType.ImplicitLib
        /// resolve to the same value. A second row keyed on an existing wrapper type would make
        /// ResolveItemType throw DuplicateNameException for it. Rows for Vector, Block, Const,
        /// Enumeration, MinMaxValues and the two relation-parameter types have no counterpart in
        /// the reverse list.
        /// </summary>
        private static readonly List<ItemTypeMap> ItemTypeMapsFromEddWrapperType = new List<ItemTypeMap>
        {
            new ItemTypeMap(ItemType.Items, ItemTypeEnum.Items),
            new ItemTypeMap(ItemType.Menu, ItemTypeEnum.Menu),
            new ItemTypeMap(ItemType.Variable, ItemTypeEnum.Variable),
            new ItemTypeMap(ItemType.Array, ItemTypeEnum.ValueArray),
            new ItemTypeMap(ItemType.List, ItemTypeEnum.List),
            new ItemTypeMap(ItemType.Record, ItemTypeEnum.Record),
            new ItemTypeMap(ItemType.Collection, ItemTypeEnum.Collection),
            new ItemTypeMap(ItemType.Members, ItemTypeEnum.Members),
            new ItemTypeMap(ItemType.Member, ItemTypeEnum.Member),
            new ItemTypeMap(ItemType.Elements, ItemTypeEnum.Elements),
            new ItemTypeMap(ItemType.ItemArray, ItemTypeEnum.ItemArray),
            new ItemTypeMap(ItemType.Transaction, ItemTypeEnum.Transaction),
            new ItemTypeMap(ItemType.ResponseCodes, ItemTypeEnum.ResponseCodes),
            new ItemTypeMap(ItemType.ExplicitLib, ItemTypeEnum.ExplicitLibrary),
            new ItemTypeMap(ItemType.ImplicitLib, ItemTypeEnum.ImplicitLibrary),
            new ItemTypeMap(ItemType.Lib, ItemTypeEnum.ImplicitLibrary),
            new ItemTypeMap(ItemType.Interface, ItemTypeEnum.Interface),
            new ItemTypeMap(ItemType.PreEditActions, ItemTypeEnum.PreEditActions),
            new ItemTypeMap(ItemType.PostEditActions, ItemTypeEnum.PostEditActions),
            new ItemTypeMap(ItemType.PreReadActions, ItemTypeEnum.PreReadActions),
            new ItemTypeMap(ItemType.PostReadActions, ItemTypeEnum.PostReadActions),
            new ItemTypeMap(ItemType.PreWriteActions, ItemTypeEnum.PreWriteActions),
            new ItemTypeMap(ItemType.PostWriteActions, ItemTypeEnum.PostWriteActions),
            new ItemTypeMap(ItemType.RefreshActions, ItemTypeEnum.RefreshActions),
            new ItemTypeMap(ItemType.PostRequestActions, ItemTypeEnum.PostRequestActions),
            new ItemTypeMap(ItemType.PostUserActions, ItemTypeEnum.PostUserActions),
            new ItemTypeMap(ItemType.Method, ItemTypeEnum.Action),
            new ItemTypeMap(ItemType.Component, ItemTypeEnum.Component),
            new ItemTypeMap(ItemType.Axis, ItemTypeEnum.Axis),
            new ItemTypeMap(ItemType.Chart, ItemTypeEnum.Chart),
            new ItemTypeMap(ItemType.InitActions, ItemTypeEnum.InitActions),
            new ItemTypeMap(ItemType.ExitActions, ItemTypeEnum.ExitActions),
            new ItemTypeMap(ItemType.DisplayItems, ItemTypeEnum.DisplayItems),
            new ItemTypeMap(ItemType.EditDisplay, ItemTypeEnum.EditDisplay),
            new ItemTypeMap(ItemType.EditItems, ItemTypeEnum.EditItems),
            new ItemTypeMap(ItemType.Graph, ItemTypeEnum.Graph),
            new ItemTypeMap(ItemType.Grid, ItemTypeEnum.Grid),
            new ItemTypeMap(ItemType.Image, ItemTypeEnum.Image),
            new ItemTypeMap(ItemType.KeyPoints, ItemTypeEnum.KeyPoints),
            new ItemTypeMap(ItemType.XValues, ItemTypeEnum.XValues),
            new ItemTypeMap(ItemType.YValues, ItemTypeEnum.YValues),
            new ItemTypeMap(ItemType.Source, ItemTypeEnum.Source),
            new ItemTypeMap(ItemType.Vectors, ItemTypeEnum.Vectors),
            new ItemTypeMap(ItemType.Waveform, ItemTypeEnum.WaveForm),
            new ItemTypeMap(ItemType.RequestItems, ItemTypeEnum.RequestItems),
            new ItemTypeMap(ItemType.ReplyItems, ItemTypeEnum.ReplyItems),
            new ItemTypeMap(ItemType.UpdateActions, ItemTypeEnum.UpdateActions),
            new ItemTypeMap(ItemType.WaO, ItemTypeEnum.WriteAsOne),
            new ItemTypeMap(ItemType.File, ItemTypeEnum.File),
            new ItemTypeMap(ItemType.Command, ItemTypeEnum.Commands),
            new ItemTypeMap(ItemType.Program, ItemTypeEnum.Program),
            new ItemTypeMap(ItemType.Unit, ItemTypeEnum.Unit),
            new ItemTypeMap(ItemType.Refresh, ItemTypeEnum.Refresh),
            new ItemTypeMap(ItemType.Interfaces, ItemTypeEnum.Interfaces),
            new ItemTypeMap(ItemType.Components, ItemTypeEnum.Components),
            new ItemTypeMap(ItemType.Plugin, ItemTypeEnum.Plugin),
            new ItemTypeMap(ItemType.Template, ItemTypeEnum.Template),
            new ItemTypeMap(ItemType.VariableList, ItemTypeEnum.VariableList),
            new ItemTypeMap(ItemType.Vector, ItemTypeEnum.Vector),
            new ItemTypeMap(ItemType.Block, ItemTypeEnum.Block),
            new ItemTypeMap(ItemType.Const, ItemTypeEnum.Constant),
            new ItemTypeMap(ItemType.Enumeration, ItemTypeEnum.Enumeration),
            new ItemTypeMap(ItemType.MinMaxValues, ItemTypeEnum.MinMaxValues),
            new ItemTypeMap(ItemType.RelationDominantParameters, ItemTypeEnum.RelationDominantParameters),
            new ItemTypeMap(ItemType.RelationDependentParameters, ItemTypeEnum.RelationDependentParameters)
        };

        /// <summary>
        /// Configuration-to-wrapper table, searched by ItemTypeEnum in ResolveEddWrapperItemType,
        /// where each ItemTypeEnum appears once. Reference variants share a wrapper type with their
        /// plain form: ReferenceRecord→Record, ReferenceCollection→Collection, ReferenceArray→Array
        /// and ReferenceList→List. ItemTypeEnum values not listed here, such as Constant, Block or
        /// Vector, make ResolveEddWrapperItemType throw InvalidOperationException.
        /// </summary>
        private static readonly List<ItemTypeMap> ItemTypeMapsToEddWrapperType = new List<ItemTypeMap>
        {
            new ItemTypeMap(ItemType.Items, ItemTypeEnum.Items),
            new ItemTypeMap(ItemType.Menu, ItemTypeEnum.Menu),
            new ItemTypeMap(ItemType.Variable, ItemTypeEnum.Variable),
            new ItemTypeMap(ItemType.Array, ItemTypeEnum.ValueArray),
            new ItemTypeMap(ItemType.List, ItemTypeEnum.List),
            new ItemTypeMap(ItemType.Record, ItemTypeEnum.Record),
            new ItemTypeMap(ItemType.Record, ItemTypeEnum.ReferenceRecord),
            new ItemTypeMap(ItemType.Collection, ItemTypeEnum.Collection),
            new ItemTypeMap(ItemType.Collection, ItemTypeEnum.ReferenceCollection),
            new ItemTypeMap(ItemType.Members, ItemTypeEnum.Members),
            new ItemTypeMap(ItemType.Member, ItemTypeEnum.Member),
            new ItemTypeMap(ItemType.Elements, ItemTypeEnum.Elements),
            new ItemTypeMap(ItemType.ItemArray, ItemTypeEnum.ItemArray),
            new ItemTypeMap(ItemType.Transaction, ItemTypeEnum.Transaction),
            new ItemTypeMap(ItemType.ResponseCodes, ItemTypeEnum.ResponseCodes),
            new ItemTypeMap(ItemType.ExplicitLib, ItemTypeEnum.ExplicitLibrary),
            new ItemTypeMap(ItemType.ImplicitLib, ItemTypeEnum.ImplicitLibrary),
            new ItemTypeMap(ItemType.Interface, ItemTypeEnum.Interface),
            new ItemTypeMap(ItemType.PreEditActions, ItemTypeEnum.PreEditActions),
            new ItemTypeMap(ItemType.PostEditActions, ItemTypeEnum.PostEditActions),
            new ItemTypeMap(ItemType.PreReadActions, ItemTypeEnum.PreReadActions),
            new ItemTypeMap(ItemType.PostReadActions, ItemTypeEnum.PostReadActions),
            new ItemTypeMap(ItemType.PreWriteActions, ItemTypeEnum.PreWriteActions),
            new ItemTypeMap(ItemType.PostWriteActions, ItemTypeEnum.PostWriteActions),
            new ItemTypeMap(ItemType.RefreshActions, ItemTypeEnum.RefreshActions),
            new ItemTypeMap(ItemType.PostRequestActions, ItemTypeEnum.PostRequestActions),
            new ItemTypeMap(ItemType.PostUserActions, ItemTypeEnum.PostUserActions),
            new ItemTypeMap(ItemType.Method, ItemTypeEnum.Action),
            new ItemTypeMap(ItemType.Component, ItemTypeEnum.Component),
            new ItemTypeMap(ItemType.Axis, ItemTypeEnum.Axis),
            new ItemTypeMap(ItemType.Chart, ItemTypeEnum.Chart),
            new ItemTypeMap(ItemType.InitActions, ItemTypeEnum.InitActions),
            new ItemTypeMap(ItemType.ExitActions, ItemTypeEnum.ExitActions),
            new ItemTypeMap(ItemType.DisplayItems, ItemTypeEnum.DisplayItems),
            new ItemTypeMap(ItemType.EditDisplay, ItemTypeEnum.EditDisplay),
            new ItemTypeMap(ItemType.EditItems, ItemTypeEnum.EditItems),
            new ItemTypeMap(ItemType.Graph, ItemTypeEnum.Graph),
            new ItemTypeMap(ItemType.Grid, ItemTypeEnum.Grid),
            new ItemTypeMap(ItemType.Image, ItemTypeEnum.Image),
            new ItemTypeMap(ItemType.KeyPoints, ItemTypeEnum.KeyPoints),
            new ItemTypeMap(ItemType.XValues, ItemTypeEnum.XValues),
            new ItemTypeMap(ItemType.YValues, ItemTypeEnum.YValues),
            new ItemTypeMap(ItemType.Source, ItemTypeEnum.Source),
            new ItemTypeMap(ItemType.Vectors, ItemTypeEnum.Vectors),
            new ItemTypeMap(ItemType.Waveform, ItemTypeEnum.WaveForm),
            new ItemTypeMap(ItemType.RequestItems, ItemTypeEnum.RequestItems),
            new ItemTypeMap(ItemType.ReplyItems, ItemTypeEnum.ReplyItems),
            new ItemTypeMap(ItemType.UpdateActions, ItemTypeEnum.UpdateActions),
            new ItemTypeMap(ItemType.WaO, ItemTypeEnum.WriteAsOne),
            new ItemTypeMap(ItemType.File, ItemTypeEnum.File),
            new ItemTypeMap(ItemType.Command, ItemTypeEnum.Commands),
            new ItemTypeMap(ItemType.Program, ItemTypeEnum.Program),
            new ItemTypeMap(ItemType.Unit, ItemTypeEnum.Unit),
            new ItemTypeMap(ItemType.Refresh, ItemTypeEnum.Refresh),
            new ItemTypeMap(ItemType.Interfaces, ItemTypeEnum.Interfaces),
            new ItemTypeMap(ItemType.Components, ItemTypeEnum.Components),
            new ItemTypeMap(ItemType.Plugin, ItemTypeEnum.Plugin),
            new ItemTypeMap(ItemType.Template, ItemTypeEnum.Template),
            new ItemTypeMap(ItemType.VariableList, ItemTypeEnum.VariableList),
            new ItemTypeMap(ItemType.Array, ItemTypeEnum.ReferenceArray),
            new ItemTypeMap(ItemType.List, ItemTypeEnum.ReferenceList)
        };

        /// <summary>
        /// Keyword-to-type table used by GetItemTypeByAttributeKeyword, with 28 entries. A repeated
        /// key in this collection initializer throws ArgumentException while the static fields
        /// initialise. That surfaces as a TypeInitializationException on the first use of the
        /// class, which breaks every method, not just this lookup.
        /// </summary>
        private static readonly Dictionary<AttributeKeyword, ItemTypeEnum> AttributeKeywordToItemTypeMaps = new Dictionary<AttributeKeyword, ItemTypeEnum>
        {
            {AttributeKeyword.ELEMENTS, ItemTypeEnum.Elements},
            {AttributeKeyword.ITEMS, ItemTypeEnum.Items},
            {AttributeKeyword.MEMBERS, ItemTypeEnum.Members},
            {AttributeKeyword.PRE_EDIT_ACTIONS, ItemTypeEnum.PreEditActions},
            {AttributeKeyword.POST_EDIT_ACTIONS, ItemTypeEnum.PostEditActions},
            {AttributeKeyword.PRE_READ_ACTIONS, ItemTypeEnum.PreReadActions},
            {AttributeKeyword.POST_READ_ACTIONS, ItemTypeEnum.PostReadActions},
            {AttributeKeyword.PRE_WRITE_ACTIONS, ItemTypeEnum.PreWriteActions},
            {AttributeKeyword.POST_WRITE_ACTIONS, ItemTypeEnum.PostWriteActions},
            {AttributeKeyword.REFRESH_ACTIONS, ItemTypeEnum.RefreshActions},
            {AttributeKeyword.POST_RQST_ACTIONS, ItemTypeEnum.PostRequestActions},
            {AttributeKeyword.POST_USER_ACTIONS, ItemTypeEnum.PostUserActions},
            {AttributeKeyword.EDIT_ITEMS, ItemTypeEnum.EditItems},
            {AttributeKeyword.DISPLAY_ITEMS, ItemTypeEnum.DisplayItems},
            {AttributeKeyword.VECTORS, ItemTypeEnum.Vectors},
            {AttributeKeyword.REQUEST_ITEMS, ItemTypeEnum.RequestItems},
            {AttributeKeyword.REPLY_ITEMS, ItemTypeEnum.ReplyItems},
            {AttributeKeyword.KEY_POINTS, ItemTypeEnum.KeyPoints},
            {AttributeKeyword.X_VALUES, ItemTypeEnum.XValues},
            {AttributeKeyword.INIT_ACTIONS, ItemTypeEnum.InitActions},
            {AttributeKeyword.EXIT_ACTIONS, ItemTypeEnum.ExitActions},
            {AttributeKeyword.Y_VALUES, ItemTypeEnum.YValues},
            {AttributeKeyword.UPDATE_ACTIONS, ItemTypeEnum.UpdateActions},
            {AttributeKeyword.FILE, ItemTypeEnum.File},
            {AttributeKeyword.COMPONENTS, ItemTypeEnum.Components},
            {AttributeKeyword.INTERFACES, ItemTypeEnum.Interfaces},
            {AttributeKeyword.RelationDominantParameters, ItemTypeEnum.RelationDominantParameters},
            {AttributeKeyword.RelationDependentParameters, ItemTypeEnum.RelationDependentParameters},
        };

        /// <summary>
        /// Reverse of the table above, but without a File entry. AttributeKeyword.FILE resolves to
        /// ItemTypeEnum.File, while GetAttributeKeywordByItemType(ItemTypeEnum.File) throws
        /// KeyNotFoundException. A keyword added to one table needs a matching entry in the other
        /// for a round trip to work.
        /// </summary>
        private static readonly Dictionary<ItemTypeEnum, AttributeKeyword> ItemTypeToAttributeKeywordMaps = new Dictionary<ItemTypeEnum, AttributeKeyword>
        {
            {ItemTypeEnum.Elements, AttributeKeyword.ELEMENTS},
            {ItemTypeEnum.Items, AttributeKeyword.ITEMS},
            {ItemTypeEnum.Members, AttributeKeyword.MEMBERS},
            {ItemTypeEnum.PreEditActions, AttributeKeyword.PRE_EDIT_ACTIONS},
            {ItemTypeEnum.PostEditActions, AttributeKeyword.POST_EDIT_ACTIONS},
            {ItemTypeEnum.PreReadActions, AttributeKeyword.PRE_READ_ACTIONS},
            {ItemTypeEnum.PostReadActions, AttributeKeyword.POST_READ_ACTIONS},
            {ItemTypeEnum.PreWriteActions, AttributeKeyword.PRE_WRITE_ACTIONS},
            {ItemTypeEnum.PostWriteActions, AttributeKeyword.POST_WRITE_ACTIONS},
            {ItemTypeEnum.RefreshActions, AttributeKeyword.REFRESH_ACTIONS},
            {ItemTypeEnum.PostRequestActions, AttributeKeyword.POST_RQST_ACTIONS},
            {ItemTypeEnum.PostUserActions, AttributeKeyword.POST_USER_ACTIONS},
            {ItemTypeEnum.EditItems, AttributeKeyword.EDIT_ITEMS},
            {ItemTypeEnum.DisplayItems, AttributeKeyword.DISPLAY_ITEMS},
            {ItemTypeEnum.Vectors, AttributeKeyword.VECTORS},
            {ItemTypeEnum.RequestItems, AttributeKeyword.REQUEST_ITEMS},
            {ItemTypeEnum.ReplyItems, AttributeKeyword.REPLY_ITEMS},
            {ItemTypeEnum.KeyPoints, AttributeKeyword.KEY_POINTS},
            {ItemTypeEnum.XValues, AttributeKeyword.X_VALUES},
            {ItemTypeEnum.InitActions, AttributeKeyword.INIT_ACTIONS},
            {ItemTypeEnum.ExitActions, AttributeKeyword.EXIT_ACTIONS},
            {ItemTypeEnum.YValues, AttributeKeyword.Y_VALUES},
            {ItemTypeEnum.UpdateActions, AttributeKeyword.UPDATE_ACTIONS},
            {ItemTypeEnum.Components, AttributeKeyword.COMPONENTS},
            {ItemTypeEnum.Interfaces, AttributeKeyword.INTERFACES},
            {ItemTypeEnum.RelationDominantParameters, AttributeKeyword.RelationDominantParameters},
            {ItemTypeEnum.RelationDependentParameters, AttributeKeyword.RelationDependentParameters},
        };

        #endregion

        #region Interface Implementations
        /// <summary>
        /// Converts a configuration type to its wrapper type with a linear scan of the to-wrapper
        /// list. For example, ItemTypeEnum.ReferenceList matches only the last row and returns
        /// ItemType.List, and ItemTypeEnum.Record returns ItemType.Record.
        /// </summary>
        public ItemType ResolveEddWrapperItemType(ItemTypeEnum itemType)
        {
            var mappedLibType = ItemTypeMapsToEddWrapperType.Where(typeMap => typeMap.ItemType == itemType).Select(typeMap => typeMap.EddWrapperItemType);
            // The Where/Select query is not normally an IList, so it is materialised here once.
            // Count, Any and First then read the same list instead of running the scan up to three
            // times.
            var mappedLibTypeList = mappedLibType as IList<ItemType> ?? mappedLibType.ToList();
            // Enforces the one-row-per-ItemTypeEnum rule of the to-wrapper list; without it, a
            // duplicated row would quietly return whichever came first.
            if (mappedLibTypeList.Count() > 1)
            {
                throw new DuplicateNameException(
                    $"Item type {itemType} duplicated  in EddWrapperItemTypeResolver");
            }
            // An unlisted type gets an exception that names it, instead of the generic error First
            // raises on an empty sequence.
            if (!mappedLibTypeList.Any())
            {
                throw new InvalidOperationException(
                    $"Item type {itemType} not found in mapping");
            }
            return mappedLibTypeList.First();
        }

        /// <summary>
        /// Converts a wrapper type to the configuration type by scanning the from-wrapper list. For
        /// example, ItemType.Array returns ItemTypeEnum.ValueArray, never ReferenceArray, because
        /// that list has only one Array row.
        /// </summary>
        public ItemTypeEnum ResolveItemType(ItemType itemType)
        {
            // Matches on the wrapper side of each row and projects the configuration side, the
            // opposite of ResolveEddWrapperItemType.
            var mappedLibType = ItemTypeMapsFromEddWrapperType.Where(typeMap => typeMap.EddWrapperItemType == itemType).Select(typeMap => typeMap.ItemType);
            var mappedLibTypeList = mappedLibType as IList<ItemTypeEnum> ?? mappedLibType.ToList();
            if (mappedLibTypeList.Count() > 1)
            {
                throw new DuplicateNameException(
                    $"Item type {itemType} duplicated  in EddWrapperItemTypeResolver");
            }

            // No empty check comes before this line, so a wrapper type absent from the list
            // reaches First on an empty list. LINQ then throws InvalidOperationException, and its
            // message does not name the type.
            return mappedLibTypeList.First();
        }

        /// <summary>
        /// Returns true when the key path ends in RefreshActions directly under a Variable. Key
        /// element types [Variable, RefreshActions] give true, while [Menu, RefreshActions] or a
        /// lone [RefreshActions] give false.
        /// </summary>
        public bool IsVariableRefreshAction(DdItemReferenceIdentifier ddItemReferenceIdentifier)
        {
            // Any argument that does not implement IDdAttributeAccessIdentifier, null included, is
            // rejected with the NullReferenceException below rather than answered with false; the
            // same holds for the other four predicates.
            var identifier = ddItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (identifier == null)
                throw new NullReferenceException("ddAttributeAccessIdentifier");

            // The count test comes first so that && stops before Last and ElementAt, which would
            // throw on an empty sequence. ElementAt(count - 2) is the element just before the
            // last. KeyElements is enumerated several times, so it must yield the same sequence on
            // each pass.
            var keyElementsCount = identifier.AttributeAccessKey.KeyElements.Count();
            return keyElementsCount >= 2 &&
                   identifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.RefreshActions &&
                   identifier.AttributeAccessKey.KeyElements.ElementAt(keyElementsCount - 2).ItemType ==
                   ItemTypeEnum.Variable;
        }

        /// <summary>
        /// Same pattern as IsVariableRefreshAction: the last key element must be Vectors and the
        /// one before it Grid. The bound count &gt; 1 means the same as &gt;= 2 there; for example,
        /// [Grid, Vectors] gives true and [Chart, Vectors] gives false.
        /// </summary>
        public bool IsGridVectors(DdItemReferenceIdentifier ddItemReferenceIdentifier)
        {
            var identifier = ddItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (identifier == null)
                throw new NullReferenceException("ddAttributeAccessIdentifier");

            var keyElementsCount = identifier.AttributeAccessKey.KeyElements.Count();
            return keyElementsCount > 1 &&
                   identifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.Vectors &&
                   identifier.AttributeAccessKey.KeyElements.ElementAt(keyElementsCount - 2).ItemType ==
                   ItemTypeEnum.Grid;
        }

        /// <summary>
        /// Returns true for an Elements child of an array container, plain or reference.
        /// [ValueArray, Elements] and [ReferenceArray, Elements] give true, while [List, Elements]
        /// gives false here and is answered by IsListElements.
        /// </summary>
        public bool IsValueArrayElements(DdItemReferenceIdentifier ddItemReferenceIdentifier)
        {
            var identifier = ddItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (identifier == null)
                throw new NullReferenceException("ddAttributeAccessIdentifier");

            var keyElementsCount = identifier.AttributeAccessKey.KeyElements.Count();
            // Returns early for zero or one key element, because ElementAt(count - 2) would then
            // be out of range.
            if (keyElementsCount <= 1) return false;
            // The container is the second-to-last key element. Only the last two elements are
            // checked, so anything earlier in the path, such as an enclosing record, does not
            // affect the result.
            var containerType = identifier.AttributeAccessKey.KeyElements.ElementAt(keyElementsCount - 2).ItemType;
            var isValueArrayElement = identifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.Elements &&
                                      (containerType == ItemTypeEnum.ValueArray ||
                                       containerType == ItemTypeEnum.ReferenceArray);
            return isValueArrayElement;
        }

        /// <summary>
        /// Mirror of IsValueArrayElements for List and ReferenceList containers. For any key, at
        /// most one of the two predicates is true, since they require different container types
        /// under the same Elements child.
        /// </summary>
        public bool IsListElements(DdItemReferenceIdentifier ddItemReferenceIdentifier)
        {
            var identifier = ddItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (identifier == null)
                throw new NullReferenceException("ddAttributeAccessIdentifier");

            var keyElementsCount = identifier.AttributeAccessKey.KeyElements.Count();
            if (keyElementsCount <= 1) return false;
            var containerType = identifier.AttributeAccessKey.KeyElements.ElementAt(keyElementsCount - 2).ItemType;
            var isListElement = identifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.Elements &&
                                (containerType == ItemTypeEnum.List ||
                                 containerType == ItemTypeEnum.ReferenceList);
            return isListElement;
        }

        /// <summary>
        /// Returns true for a Members child of Record or ReferenceRecord. A Members child under
        /// another container, for example [Collection, Members], gives false, as does a key of one
        /// element.
        /// </summary>
        public bool IsRecordMembers(DdItemReferenceIdentifier ddItemReferenceIdentifier)
        {
            var identifier = ddItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (identifier == null)
                throw new NullReferenceException("ddAttributeAccessIdentifier");

            var keyElementsCount = identifier.AttributeAccessKey.KeyElements.Count();
            if (keyElementsCount <= 1) return false;
            var containerType = identifier.AttributeAccessKey.KeyElements.ElementAt(keyElementsCount - 2).ItemType;
            var isRecordMember = identifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.Members &&
                                 (containerType == ItemTypeEnum.Record ||
                                  containerType == ItemTypeEnum.ReferenceRecord);
            return isRecordMember;
        }

        /// <summary>
        /// Dictionary lookup on the keyword-to-type table. A keyword with no entry throws
        /// KeyNotFoundException naming it, rather than returning a default ItemTypeEnum; for
        /// example, AttributeKeyword.FILE returns ItemTypeEnum.File.
        /// </summary>
        public ItemTypeEnum GetItemTypeByAttributeKeyword(AttributeKeyword attributeKeyword)
        {
            ItemTypeEnum itemType;
            if (!AttributeKeywordToItemTypeMaps.TryGetValue(attributeKeyword, out itemType))
            {
                throw new KeyNotFoundException($"attribute keyword {attributeKeyword} not found");
            }

            return itemType;
        }

        /// <summary>
        /// Inverse lookup using the reverse table. Misses throw KeyNotFoundException naming the
        /// type. That includes File, and any type that is not a listed child kind, such as Variable
        /// or Record.
        /// </summary>
        public AttributeKeyword GetAttributeKeywordByItemType(ItemTypeEnum itemType)
        {
            AttributeKeyword attributeKeyword;
            if (!ItemTypeToAttributeKeywordMaps.TryGetValue(itemType, out attributeKeyword))
            {
                throw new KeyNotFoundException($"itemType {itemType} not found");
            }

            return attributeKeyword;
        }
        #endregion
    }
}
