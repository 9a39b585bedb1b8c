/*
 * Translates attribute identifiers between the configuration-side AttributeNameEnum and the
 * interop WrapperAttributeEnum, and picks the wrapper attribute used to read an item type's
 * children. Three static lookup tables hold every mapping: a forward table, a reverse table, and a
 * table keyed by ItemTypeEnum. The instance contributes only the logger. The list conversion and
 * the single reverse conversion log an error on a miss and keep going, while the children lookup
 * throws. The forward and reverse tables are kept separately by hand and are not exact inverses,
 * so no call order matters but round trips can change a value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    /// <summary>
    /// Apart from the logger set in the constructor, the class holds no instance state. All lookups
    /// read the shared static tables, so one instance can serve any number of conversions in any
    /// order.
    /// </summary>
    public class AttributeNameResolver : IAttributeNameResolver
    {
        /// <summary>
        /// Used only to report values missing from the tables. It is never null after construction.
        /// </summary>
        private readonly ILogger _logger;

        public AttributeNameResolver(ILogger logger)
        {
            // Rejecting null here lets both lookup methods call ShouldLog and Log without their
            // own checks. Without this check, a null logger would only fail later, on the first
            // unmapped value.
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            _logger = logger;
        }

        /// <summary>
        /// Converts each name in input order and returns one wrapper value per input element, so
        /// the output length equals the list count and positions line up. An empty list gives an
        /// empty array. A null list throws NullReferenceException at the foreach. Duplicate names
        /// give duplicate outputs, because nothing is merged.
        /// </summary>
        public WrapperAttributeEnum[] ResolveEddWrapperAttributeNames(List<AttributeNameEnum> attributeNameEnums)
        {
            var ret = new List<WrapperAttributeEnum>();
            foreach (var attributeNameEnum in attributeNameEnums)
            {
                // On a miss, TryGetValue leaves the out variable at default(WrapperAttributeEnum),
                // the member with numeric value zero. Example: ItemId is not a key of the forward
                // table, so [Help, ItemId] yields WRAPPER_ATTRIBUTE_HELP followed by that default
                // value, plus one error entry.
                if (!AttributeNameEnums.TryGetValue(attributeNameEnum, out var eddWrapperAttributeName))
                {
                    // The KeyNotFoundException is created only to travel as the "Exception"
                    // extended property. It is never thrown, so it has no stack trace and the loop
                    // simply moves on to the next name.
                    var logEntry = new LogEntry($"Unable to convert attribute name {attributeNameEnum}", TraceEventType.Error)
                    {
                        ExtendedProperties = { { "Exception", new KeyNotFoundException($"AttributeNameEnum {attributeNameEnum} not found") } }
                    };
                    // The entry is written only when the logger's ShouldLog accepts it. The
                    // message and exception are built before this check, so that work happens on
                    // every miss, logged or not.
                    if (_logger.ShouldLog(logEntry))
                    {
                        _logger.Log(logEntry);
                    }
                }

                // This runs for hits and misses alike, which keeps output positions aligned with
                // input positions. Adding only on a hit would shorten the array and shift every
                // later element.
                ret.Add(eddWrapperAttributeName);
            }
            // The list is local to this call, so the returned array belongs to the caller and
            // reflects no later table state.
            return ret.ToArray();
        }

        /// <summary>
        /// Converts one wrapper attribute back to the configuration enum. An unmapped value does
        /// not throw. It is logged and resolved to AttributeNameEnum.ItemId.
        /// </summary>
        public AttributeNameEnum ResolveAttributeSpecifierNameEnum(WrapperAttributeEnum wrapperAttributeEnum)
        {
            // The reverse table has exactly one key per wrapper value. For example,
            // WRAPPER_ATTRIBUTE_LABEL comes back as Label, never ShortLabel, because ShortLabel
            // has no reverse entry. WRAPPER_ATTRIBUTE_UNKNOWN comes back as NotDefined through its
            // own entry, not through the fallback below.
            if (!EddWrapperEnums.TryGetValue(wrapperAttributeEnum, out var attributeNameEnum))
            {
                // The fallback ItemId is distinct from NotDefined and is not a key of the forward
                // table. Passing this result back into ResolveEddWrapperAttributeNames therefore
                // takes that method's miss path and logs a second error.
                attributeNameEnum = AttributeNameEnum.ItemId;
                // The enum is formatted with its ToString, so a numeric value with no named member
                // appears in the message as its number.
                var logEntry = new LogEntry($"Unable to convert attribute name {wrapperAttributeEnum}", TraceEventType.Error)
                {
                    ExtendedProperties = { { "Exception", new KeyNotFoundException($"WrapperAttributeEnum {wrapperAttributeEnum} not found") } }
                };
                // This uses the same ShouldLog gate as the list conversion. Either way the method
                // returns normally with the fallback already assigned.
                if (_logger.ShouldLog(logEntry))
                {
                    _logger.Log(logEntry);
                }
            }

            // Holds either the mapped value or ItemId. A missing key never escapes this method as
            // an exception.
            return attributeNameEnum;
        }

        /// <summary>
        /// Unlike the other two methods, a miss here throws instead of logging. Callers must catch
        /// KeyNotFoundException or pass only item types listed in GetChildrenAttributeNames.
        /// Example: Block, BlockA and Choice all return WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS, while
        /// Menu returns Keywords and Menu2 returns WRAPPER_ATTRIBUTE_CHILDREN_MENU2.
        /// </summary>
        public WrapperAttributeEnum ResolveEddWrapperGetChildrenAttributeName(ItemTypeEnum itemType)
        {
            if (!GetChildrenAttributeNames.TryGetValue(itemType, out var wrapperAttributeEnum))
            {
                // The item type is carried in the message only. Nothing is logged here, so
                // reporting is left to whoever catches it.
                throw new KeyNotFoundException($"Item type {itemType} not found");
            }

            // Several item types resolve to the same attribute, so the result alone cannot tell
            // which item type was asked for.
            return wrapperAttributeEnum;
        }

        /// <summary>
        /// Reverse table, wrapper value to configuration name. The collection initializer calls
        /// Add, so a duplicate key would throw ArgumentException during static initialization and
        /// make every first use of the class fail with TypeInitializationException. Each value here
        /// is also a key of the forward table that maps straight back. A new attribute must be
        /// added to both tables, since neither is derived from the other.
        /// </summary>
        private static readonly Dictionary<WrapperAttributeEnum, AttributeNameEnum> EddWrapperEnums = new Dictionary<WrapperAttributeEnum, AttributeNameEnum>()
        {
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_HELP, AttributeNameEnum.Help},
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_HANDLING, AttributeNameEnum.Handling},
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_EDIT_DISPLAY, AttributeNameEnum.EditDisplay },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_POST_EDIT_ACTION, AttributeNameEnum.PostEditAction },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_WAO, AttributeNameEnum.WriteAsOne },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_VALIDITY, AttributeNameEnum.Validity },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_REF_ARRAY_ELEM, AttributeNameEnum.ReferenceArrayElement },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_LABEL, AttributeNameEnum.Label },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_UNKNOWN, AttributeNameEnum.NotDefined },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CONSTANT_UNIT, AttributeNameEnum.ConstantUnits },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_UNIT, AttributeNameEnum.Units },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_TAG, AttributeNameEnum.Tag},
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_LIMITS, AttributeNameEnum.Limits},
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_MIN_VAL, AttributeNameEnum.MinValue},
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_MAX_VAL, AttributeNameEnum.MaxValue},
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_LINE_TYPE, AttributeNameEnum.LineType },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_INDEX_ITEM_ARRAY, AttributeNameEnum.IndexItemArray },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_INDEX, AttributeNameEnum.Index },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_DECIMAL, AttributeNameEnum.Decimal },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ENUMS, AttributeNameEnum.EnumeratedItemSet },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ESCAPE, AttributeNameEnum.Escape },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_NULL, AttributeNameEnum.InitializedValueNull },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_VALUE_ARRAY, AttributeNameEnum.InitializedValueArray },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_SCALE_FACTOR, AttributeNameEnum.ScalingFactor },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_OFFSET, AttributeNameEnum.Offset },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ARRAY_ELEM, AttributeNameEnum.ArrayElements },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ARRAY_NAME, AttributeNameEnum.ArrayNames },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_COND_TYPE, AttributeNameEnum.ConditionalType },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_SELECTN, AttributeNameEnum.Selection },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_SELECT_VAR, AttributeNameEnum.SelectVariable },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_SELECT_VAL, AttributeNameEnum.SelectValue },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_BIT_ENUM, AttributeNameEnum.BitEnumeratedItemSet },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_BIT_MASK, AttributeNameEnum.BitMask },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_BIT_VALUE, AttributeNameEnum.BitValue },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_TRANS_CURVE, AttributeNameEnum.TransferCurve },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_TRANS_NUM_POINTS, AttributeNameEnum.NumberOfValues },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_TRANS_VALUES, AttributeNameEnum.TransferValues },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CONTAINED_OBJ, AttributeNameEnum.ObjectReference },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_COMPLEX, AttributeNameEnum.Complex },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_OBJ_INDEX, AttributeNameEnum.ObjectIndex },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_NUM_ARRAY_ELEM, AttributeNameEnum.NumberOfElements },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_RANGE, AttributeNameEnum.MinMaxValues },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_VALUE, AttributeNameEnum.Value },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ARRAY_TYPE, AttributeNameEnum.ArrayElementType },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ENUM_VALUE, AttributeNameEnum.EnumValue },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_RESP_CODES, AttributeNameEnum.ResponseCodes },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_READ_HANDLING, AttributeNameEnum.ReadHandling },
            {WrapperAttributeEnum.WRAPPER_ATTRIBUTE_WRITE_HANDLING, AttributeNameEnum.WriteHandling },
            {WrapperAttributeEnum.ClassAttr, AttributeNameEnum.Class },
            {WrapperAttributeEnum.VariableType, AttributeNameEnum.VariableType },
            {WrapperAttributeEnum.VariableSize, AttributeNameEnum.VariableSize },
            {WrapperAttributeEnum.TimeScale, AttributeNameEnum.TimeScale },
            {WrapperAttributeEnum.Definition, AttributeNameEnum.Definition },
            {WrapperAttributeEnum.Style, AttributeNameEnum.MenuStyle },
            {WrapperAttributeEnum.DefaultValue, AttributeNameEnum.DefaultValue },
            {WrapperAttributeEnum.Guid, AttributeNameEnum.Uuid }
        };

        /// <summary>
        /// Forward table, configuration name to wrapper value. The only many-to-one pair is Label
        /// and ShortLabel, which both map to WRAPPER_ATTRIBUTE_LABEL. That is why ShortLabel has no
        /// reverse entry: inverting this table mechanically would produce a duplicate key. Entry
        /// order differs slightly from the reverse table (Index, ReadHandling and WriteHandling sit
        /// elsewhere), but dictionary lookup does not depend on order.
        /// </summary>
        private static readonly Dictionary<AttributeNameEnum, WrapperAttributeEnum> AttributeNameEnums = new Dictionary<AttributeNameEnum, WrapperAttributeEnum>()
        {
            {AttributeNameEnum.Help, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_HELP},
            {AttributeNameEnum.Handling, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_HANDLING},
            {AttributeNameEnum.EditDisplay, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_EDIT_DISPLAY },
            {AttributeNameEnum.PostEditAction, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_POST_EDIT_ACTION },
            {AttributeNameEnum.WriteAsOne, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_WAO },
            {AttributeNameEnum.Validity, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_VALIDITY },
            {AttributeNameEnum.ReferenceArrayElement, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_REF_ARRAY_ELEM },
            {AttributeNameEnum.Label, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_LABEL },
            {AttributeNameEnum.NotDefined, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_UNKNOWN },
            {AttributeNameEnum.ConstantUnits, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CONSTANT_UNIT },
            {AttributeNameEnum.Units, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_UNIT },
            {AttributeNameEnum.Tag, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_TAG},
            {AttributeNameEnum.Limits, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_LIMITS},
            {AttributeNameEnum.MinValue, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_MIN_VAL},
            {AttributeNameEnum.MaxValue, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_MAX_VAL},
            {AttributeNameEnum.LineType, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_LINE_TYPE },
            {AttributeNameEnum.IndexItemArray, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_INDEX_ITEM_ARRAY },
            {AttributeNameEnum.Decimal, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_DECIMAL },
            {AttributeNameEnum.EnumeratedItemSet, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ENUMS },
            {AttributeNameEnum.Escape, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ESCAPE },
            {AttributeNameEnum.InitializedValueNull, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_NULL },
            {AttributeNameEnum.InitializedValueArray, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_VALUE_ARRAY },
            {AttributeNameEnum.Index, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_INDEX },
            {AttributeNameEnum.ScalingFactor, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_SCALE_FACTOR },
            {AttributeNameEnum.Offset, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_OFFSET },
            {AttributeNameEnum.ArrayElements, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ARRAY_ELEM },
            {AttributeNameEnum.ArrayNames, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ARRAY_NAME },
            {AttributeNameEnum.ConditionalType, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_COND_TYPE },
            {AttributeNameEnum.Selection, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_SELECTN },
            {AttributeNameEnum.SelectVariable, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_SELECT_VAR },
            {AttributeNameEnum.SelectValue, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_SELECT_VAL },
            {AttributeNameEnum.BitEnumeratedItemSet, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_BIT_ENUM },
            {AttributeNameEnum.BitMask, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_BIT_MASK },
            {AttributeNameEnum.BitValue, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_BIT_VALUE },
            {AttributeNameEnum.TransferCurve, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_TRANS_CURVE },
            {AttributeNameEnum.NumberOfValues, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_TRANS_NUM_POINTS },
            {AttributeNameEnum.TransferValues, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_TRANS_VALUES },
            {AttributeNameEnum.ObjectReference, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CONTAINED_OBJ },
            {AttributeNameEnum.Complex, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_COMPLEX },
            {AttributeNameEnum.ObjectIndex, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_OBJ_INDEX },
            {AttributeNameEnum.NumberOfElements, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_NUM_ARRAY_ELEM },
            {AttributeNameEnum.MinMaxValues, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_RANGE },
            {AttributeNameEnum.Value, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_VALUE },
            {AttributeNameEnum.ArrayElementType, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ARRAY_TYPE },
            {AttributeNameEnum.EnumValue, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ENUM_VALUE },
            {AttributeNameEnum.ResponseCodes, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_RESP_CODES },
            {AttributeNameEnum.WriteHandling, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_WRITE_HANDLING },
            {AttributeNameEnum.ReadHandling, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_READ_HANDLING },
            {AttributeNameEnum.ShortLabel, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_LABEL },
            {AttributeNameEnum.Class, WrapperAttributeEnum.ClassAttr },
            {AttributeNameEnum.VariableType, WrapperAttributeEnum.VariableType },
            {AttributeNameEnum.VariableSize, WrapperAttributeEnum.VariableSize },
            {AttributeNameEnum.TimeScale, WrapperAttributeEnum.TimeScale },
            {AttributeNameEnum.Definition, WrapperAttributeEnum.Definition },
            {AttributeNameEnum.MenuStyle, WrapperAttributeEnum.Style },
            {AttributeNameEnum.DefaultValue, WrapperAttributeEnum.DefaultValue },
            {AttributeNameEnum.Uuid, WrapperAttributeEnum.Guid }
        };

        /// <summary>
        /// Item type to the wrapper attribute used for reading that item's children. Values repeat
        /// freely. Many types share WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS; Menu, Unit and UnitRelation
        /// share Keywords; Elements shares WRAPPER_ATTRIBUTE_CHILDREN_ARRAY with Array;
        /// Enumerations shares WRAPPER_ATTRIBUTE_CHILDREN_ENUM_VALUE with EnumValue. Not every
        /// target is a CHILDREN_ attribute: BitEnumerations uses WRAPPER_ATTRIBUTE_ENUMS,
        /// MinMaxValues uses WRAPPER_ATTRIBUTE_RANGE, and the action lists use their Keyword
        /// attributes, with ExitActions mapped to KeywordExithActions as named. Only keys must stay
        /// unique, because this table is never inverted.
        /// </summary>
        private static readonly Dictionary<ItemTypeEnum, WrapperAttributeEnum> GetChildrenAttributeNames = new Dictionary<ItemTypeEnum, WrapperAttributeEnum>()
        {
            {ItemTypeEnum.Array, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_ARRAY},
            {ItemTypeEnum.Block, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.BlockA, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.BlockB, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Choice, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.ChoiceIdentifier, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Collection, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Command, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Document, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.ValueArray, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.GridCell, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_GRID_CELL},
            {ItemTypeEnum.Image, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_IMAGE},
            {ItemTypeEnum.List, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_LIST},
            {ItemTypeEnum.Menu, WrapperAttributeEnum.Keywords},
            {ItemTypeEnum.Action, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_METHOD},
            {ItemTypeEnum.Package, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_PACKAGE},
            {ItemTypeEnum.Relation, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_RELATION},
            {ItemTypeEnum.Unit, WrapperAttributeEnum.Keywords},
            {ItemTypeEnum.UnitRelation, WrapperAttributeEnum.Keywords},
            {ItemTypeEnum.RelationDominantParameters, WrapperAttributeEnum.KeywordRelationDominantParameters},
            {ItemTypeEnum.RelationDependentParameters, WrapperAttributeEnum.KeywordRelationDependentParameters},
            {ItemTypeEnum.ResponseCode, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_RESPONSE_CODE},
            {ItemTypeEnum.TransferFunction, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_TRANSFER_FUNCTION },
            {ItemTypeEnum.AxisX, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_AXIS_X },
            {ItemTypeEnum.AxisY, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_AXIS_Y},
            {ItemTypeEnum.Variable, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_VARIABLE},
            {ItemTypeEnum.Edd, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_EDD},
            {ItemTypeEnum.Grid, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.EnumValue, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_ENUM_VALUE},
            {ItemTypeEnum.Map, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MAP},
            {ItemTypeEnum.Menu2, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MENU2},
            {ItemTypeEnum.OptionGrid, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_OPTION_GRID },
            {ItemTypeEnum.ValueReference, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_VALUE_REFERENCE},
            {ItemTypeEnum.GridElement, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_GRID_ELEMENT},
            {ItemTypeEnum.Chart, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_CHART},
            {ItemTypeEnum.Graph, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_GRAPH},
            {ItemTypeEnum.WaveForm, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Source, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.File, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Record, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.VariableList, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.ItemArray, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Program, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Domain, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Component, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.ComponentFolder, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_COMPONENT_FOLDER},
            {ItemTypeEnum.ComponentReference, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_COMPONENT_REFERENCE},
            {ItemTypeEnum.ComponentRelation, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_COMPONENT_RELATION},
            {ItemTypeEnum.Template, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Plugin, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Blob, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Interface, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Row, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_ROW},
            {ItemTypeEnum.Column, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_COLUMN},
            {ItemTypeEnum.Parameter, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.LocalParameter, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Member, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Reference, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Items, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MENU},
            {ItemTypeEnum.Members, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS},
            {ItemTypeEnum.Elements, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_ARRAY},
            {ItemTypeEnum.Enumerations, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_CHILDREN_ENUM_VALUE},
            {ItemTypeEnum.BitEnumerations, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_ENUMS},
            {ItemTypeEnum.MinMaxValues, WrapperAttributeEnum.WRAPPER_ATTRIBUTE_RANGE},
            {ItemTypeEnum.PreReadActions, WrapperAttributeEnum.KeywordPreReadActions},
            {ItemTypeEnum.PostReadActions, WrapperAttributeEnum.KeywordPostReadActions},
            {ItemTypeEnum.PreWriteActions, WrapperAttributeEnum.KeywordPreWriteActions},
            {ItemTypeEnum.PostWriteActions, WrapperAttributeEnum.KeywordPostWriteActions},
            {ItemTypeEnum.PreEditActions, WrapperAttributeEnum.KeywordPreEditActions},
            {ItemTypeEnum.PostEditActions, WrapperAttributeEnum.KeywordPostEditActions},
            {ItemTypeEnum.RefreshActions, WrapperAttributeEnum.KeywordRefreshActions},
            {ItemTypeEnum.InitActions, WrapperAttributeEnum.KeywordInitActions},
            {ItemTypeEnum.ExitActions, WrapperAttributeEnum.KeywordExithActions}
        };
    }
}
