/*
 * Converts between the protobuf messages in EddWrapperXProto and the interop types of the wrapper,
 * in both directions. ToProtobuf methods read interop objects through their getter methods and
 * build messages, while ToInterop methods build interop objects from parsed messages. Enum values
 * are carried by direct numeric casts, so each protobuf enum must keep the same numeric values as
 * its interop counterpart. Composite conversions are built from the smaller ones here: a reference
 * message is assembled from key rows and feature rows, and a block list from per-block
 * conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using EddWrapperXP.Interop.Proxy.pInvoke.shared.Helpers;
using Google.Protobuf.Collections;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Helpers
{
    static class ProtobufExtensions
    {
        public static EddWrapperXProto.ItemSpec ToProtobuf(this ItemSpec item)
        {
            // Item type is cast by number between the two enums, so an id/type pair round-trips
            // unchanged through ToProtobuf and ToInterop.
            return new EddWrapperXProto.ItemSpec
            {
                ItemId = item._itemId,
                ItemType = (EddWrapperXProto.ItemType)item._itemType
            };
        }

        public static ItemSpec ToInterop(this EddWrapperXProto.ItemSpec item)
        {
            return new ItemSpec
            {
                _itemId = item.ItemId,
                _itemType = (ItemType)item.ItemType
            };
        }

        /// <summary>
        /// A key row carries the same id and type fields as an item spec, so it maps to an ItemSpec
        /// the same way.
        /// </summary>
        public static ItemSpec ToInterop(this EddWrapperXProto.KeyRowMember item)
        {
            return new ItemSpec
            {
                _itemId = item.ItemId,
                _itemType = (ItemType)item.ItemType
            };
        }

        public static FeatureRowMember ToInterop(this EddWrapperXProto.FeatureRowMember feature)
        {
            return new FeatureRowMember((WrapperFeatureTypeEnum)feature.FeatureType, feature.FeatureValue, feature.FeatureDefined, (WrapperArgumentTypeEnumerations)feature.FeatureValueType);
        }

        public static WrapperReference ToWrapperReferenceInterop(this EddWrapperXProto.ReferenceMember member)
        {
            // A message with neither key nor feature rows stands for no reference and yields null,
            // so the vector and default-value conversions below can produce null entries.
            if (member.ListOfKeyMembers.Count == 0 && member.ListOfFeatureMembers.Count == 0)
            {
                return null;
            }

            // Key rows and feature rows are converted in message order, so row indexes in the
            // resulting reference match those in the message.
            return new WrapperReferenceClass((ItemType)member.ResolvedItemType,
                         member.ListOfKeyMembers.Select(x => (x.ToInterop()))
                         .ToArray(),
                         member.ListOfFeatureMembers.Select(x => x.ToInterop())
                         .ToArray());
        }

        /// <summary>
        /// Lazy iterator: nothing is read from the reference until the sequence is enumerated, and
        /// each new enumeration reads the rows again.
        /// </summary>
        public static IEnumerable<EddWrapperXProto.FeatureRowMember> GetFeatureRowMembers(this WrapperReference reference)
        {
            var featureCount = reference.GetFeatureRowCount();

            for (uint featureIdx = 0; featureIdx < featureCount; featureIdx++)
            {
                // The out value is used only for its argument type. The value itself is taken from
                // FeatureRows, which requires the reference to be a WrapperReferenceClass;
                // otherwise the cast below throws InvalidCastException.
                reference.GetFeatureRow(featureIdx, out WrapperFeatureTypeEnum featureType, out WrapperValueArgument featureValue, out int defined);

                // Any nonzero defined flag maps to true, so 1 and -1 both give FeatureDefined =
                // true, and only 0 gives false.
                yield return new EddWrapperXProto.FeatureRowMember
                {
                    FeatureDefined = defined == 0 ? false : true,
                    FeatureType = (EddWrapperXProto.WrapperFeatureTypeEnum)featureType,
                    FeatureValue = ((WrapperReferenceClass)reference).FeatureRows[(int)featureIdx].featureValue,
                    FeatureValueType = (EddWrapperXProto.WrapperArgumentTypeEnumerations)featureValue.GetArgumentType()
                };
            }// for
        }

        /// <summary>
        /// Lazy like GetFeatureRowMembers, yielding one message per key row from index 0 up to the
        /// count.
        /// </summary>
        public static IEnumerable<EddWrapperXProto.KeyRowMember> GetKeyRowMembers(this WrapperReference reference)
        {
            var referenceCount = reference.GetReferenceKeyCount();

            for (uint keyIdx = 0; keyIdx < referenceCount; keyIdx++)
            {
                reference.GetReferenceKeyRow(keyIdx, out uint itemId, out ItemType referenceType);

                yield return new EddWrapperXProto.KeyRowMember
                {
                    ItemId = itemId,
                    ItemType = (EddWrapperXProto.ItemType)referenceType,
                };
            }
        }

        public static EddWrapperXProto.WrapperReference ToProtobuf(this WrapperReference reference)
        {
            var protoReference = new EddWrapperXProto.ReferenceMember
            {
                ResolvedItemType = (EddWrapperXProto.ItemType)reference.GetResolvedItemType()
            };
            
            // AddRange enumerates the lazy row iterators at this point, so the rows are read from
            // the reference here, keys before features.
            protoReference.ListOfKeyMembers.AddRange(reference.GetKeyRowMembers());
            protoReference.ListOfFeatureMembers.AddRange(reference.GetFeatureRowMembers());

            return new EddWrapperXProto.WrapperReference
            {
                ReferenceMember = protoReference
            };
        }

        public static WrapperVector ToInterop(this EddWrapperXProto.WrapperVector vector)
        {
            var protoItems = vector.VectorItems;
            // A null item list gives an empty array; individual items still become null where
            // ToWrapperReferenceInterop finds no rows.
            var protoItemsArray = protoItems?.Select(i => i.ToWrapperReferenceInterop()).ToArray();
            var refItems = protoItemsArray ?? Array.Empty<WrapperReference>();
            return new WrapperVectorClass(vector.Description, refItems);
        }

        public static WrapperDefaultValue ToInterop(this EddWrapperXProto.WrapperDefaultValue dv)
        {
            // The reference part is null when the message has no rows; the value is always wrapped
            // as a variant argument.
            return new WrapperDefaultValueClass(dv.ReferenceMember.ToWrapperReferenceInterop(), new WrapperVariantArgumentClass(dv.Value));
        }

        public static AttributeRowMember ToInterop(this EddWrapperXProto.AttributeRowMember proto)
        {
            WrapperValueArgument value = null;
            // Only the variant, long long and unsigned long long types build a value from
            // AttrValue; any type not listed falls to default and leaves value null.
            switch (proto.ValueType)
            {
                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone:
                    {
                        throw new NotImplementedException("TODO");
                    }
                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant:
                    {
                        value = new WrapperVariantArgumentClass(proto.AttrValue);
                        break;
                    }
                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeReference:
                    {
                        throw new NotImplementedException("TODO");
                    }
                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeAcknowledgeCallback:
                    {
                        throw new NotImplementedException("TODO");
                    }
                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeLonglong:
                    {
                        value = new WrapperLONGLONGArgumentClass(proto.AttrValue);
                        break;
                    }

                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeUlonglong:
                    {
                        value = new WrapperULONGLONGArgumentClass(proto.AttrValue);
                        break;
                    }

                default:
                    {
                        break;
                    }

            }
            // The attribute error goes through the error-struct conversion below, and value may be
            // null as described above.
            return new AttributeRowMember((WrapperAttributeEnum)proto.AttrEnum, proto.AttrErr.ToInterop(), value);
        }

        public static EddWrapperErrorStruct ToInterop(this EddWrapperXProto.EddWrapperErrorStruct proto)
        {
            return new EddWrapperErrorStruct
            {
                ercode = (int)proto.ErCode,
                erType = (ErrorType)proto.ErType
            };
        }

        public static WrapperCommandListElement ToInterop(this EddWrapperXProto.WrapperCommandListElement proto)
        {
            var element = proto.CommandElement;
            // Each index entry becomes a CommandIndex with the same id and value, kept in message
            // order.
            var commandIndexes = element.IndexList.Select(ils =>
                {
                    return new CommandIndex(ils.Id, ils.Value);
                })
                .ToList();

            // Weight is narrowed to ushort, and in the default unchecked context only the low 16
            // bits remain; for example, 70000 becomes 4464.
            return new WrapperCommandListElementClass(element.CommandId, element.Transaction, (ushort)element.Weight, commandIndexes);
        }

        public static WrapperCommandOperation ToInterop(this EddWrapperXProto.WrapperCommandOperation proto)
        {
            return (WrapperCommandOperation)proto;
        }

        public static WrapperValueArgument ToInterop(this EddWrapperXProto.WrapperValueArgument proto)
        {
            // Construction is delegated to WrapperValueArgumentClass.FromType, which receives the
            // argument type and the message value.
            return WrapperValueArgumentClass.FromType((WrapperArgumentTypeEnumerations)proto.ArgumentTypeEnumeration, proto.Value);
        }

        public static EddWrapperXProto.WrapperValueArgument ToProtobuf(this WrapperValueArgument wrapperValueArgument)
        {
            // A null argument becomes an empty message with the default type and no value, instead
            // of throwing.
            if (wrapperValueArgument == null)
            {
                return new EddWrapperXProto.WrapperValueArgument();
            }

            var argType = (EddWrapperXProto.WrapperArgumentTypeEnumerations)wrapperValueArgument.GetArgumentType();
            var protoArgument = new EddWrapperXProto.WrapperValueArgument
            {
                ArgumentTypeEnumeration = argType
            };

            object value = null;

            // The native value is read through the interface that matches the reported type; the
            // cast throws if the object does not implement it.
            switch (argType)
            {
                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeLonglong:
                    value = ((IWrapperLONGLONGArgument)wrapperValueArgument).GetLONGLONG();
                    break;
                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeUlonglong:
                    value = ((IWrapperULONGLONGArgument)wrapperValueArgument).GetULONGLONG();
                    break;
                case EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant:
                    value = ((WrapperVariantArgument)wrapperValueArgument).GetVariant();
                    break;
            }
            // For these three types the value is turned into an XP variant and stored. For any
            // other type only ArgumentTypeEnumeration is set, and Value stays unset.
            if (argType == EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant ||
                argType == EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeUlonglong ||
                argType == EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeLonglong)
            {
                // Wrapping the value in WrapperVariantArgumentClass and reading GetVariantXP back
                // gives the message's variant form, whether the value is long, unsigned long or a
                // variant.
                var valueArgumentClass = new WrapperVariantArgumentClass(VariantHelper.GetXPVariant(value));
                protoArgument.Value = valueArgumentClass.GetVariantXP();
            }

            return protoArgument;
        }

        public static EddWrapperXProto.WrapperMethodAsyncResult ToProtobuf(this WrapperMethodAsyncResult wrapperMethodAsyncResult)
        {
            var asyncResult = new EddWrapperXProto.WrapperMethodAsyncResult();
            // The action value goes through the argument conversion above, so a null action value
            // becomes an empty message.
            asyncResult.ActionValue = wrapperMethodAsyncResult.GetActionValue().ToProtobuf();
            // State and end result are plain objects, converted to XP variants with VariantHelper.
            asyncResult.AsyncState = VariantHelper.GetXPVariant(wrapperMethodAsyncResult.GetAsyncState());
            asyncResult.EndResult = VariantHelper.GetXPVariant(wrapperMethodAsyncResult.GetEndResult());
            return asyncResult;
        }

        public static EddWrapperXProto.BlockReference ToProtobuf(this BlockReference reference)
        {
            // Block index and type come from the key call; the thirteen characteristic fields are
            // then read one at a time as untyped objects.
            reference.GetBlockReferenceKeys(out uint blockIndex, out BlockEnumType blockType);

            reference.GetBlockCharacteristicsRow(CharRecordMember.Tag, out object tag);
            reference.GetBlockCharacteristicsRow(CharRecordMember.DDMemberId, out object ddMemberId);
            reference.GetBlockCharacteristicsRow(CharRecordMember.DDItemId, out object ddItemId);
            reference.GetBlockCharacteristicsRow(CharRecordMember.DDRevision, out object ddRevision);
            reference.GetBlockCharacteristicsRow(CharRecordMember.Profile, out object profile);
            reference.GetBlockCharacteristicsRow(CharRecordMember.ProfileRev, out object profileRev);
            reference.GetBlockCharacteristicsRow(CharRecordMember.ExecTime, out object execTime);
            reference.GetBlockCharacteristicsRow(CharRecordMember.PeriodOfExec, out object periodOfExec);
            reference.GetBlockCharacteristicsRow(CharRecordMember.NumOfParams, out object numOfParams);
            reference.GetBlockCharacteristicsRow(CharRecordMember.NextFb, out object nextFb);
            reference.GetBlockCharacteristicsRow(CharRecordMember.ViewIndex, out object viewIndex);
            reference.GetBlockCharacteristicsRow(CharRecordMember.NumOfView3, out object numOfView3);
            reference.GetBlockCharacteristicsRow(CharRecordMember.NumOfView4, out object numOfView4);

            // Convert.ToString turns a null tag into an empty string, and Convert.ToUInt32 turns
            // null into 0. A negative or too large numeric value throws OverflowException, and a
            // non-numeric string throws FormatException.
            return new EddWrapperXProto.BlockReference
            {
                BlockIndex = blockIndex,
                BlockType = (EddWrapperXProto.BlockTypeEnum)blockType,
                CharRecord = new EddWrapperXProto.CharacteristicsRecord
                {
                    Tag = Convert.ToString(tag),
                    DDMemberId = Convert.ToUInt32(ddMemberId),
                    DDItemId = Convert.ToUInt32(ddItemId),
                    DDRevision = Convert.ToUInt32(ddRevision),
                    Profile = Convert.ToUInt32(profile),
                    ProfileRev = Convert.ToUInt32(profileRev),
                    ExecTime = Convert.ToUInt32(execTime),
                    PeriodOfExec = Convert.ToUInt32(periodOfExec),
                    NumOfParams = Convert.ToUInt32(numOfParams),
                    NextFb = Convert.ToUInt32(nextFb),
                    ViewIndex = Convert.ToUInt32(viewIndex),
                    NumOfView3 = Convert.ToUInt32(numOfView3),
                    NumOfView4 = Convert.ToUInt32(numOfView4)
                }
            };
        }

        public static EddWrapperXProto.BlockReferenceList ToProtobuf(this BlockReferenceList blocklist)
        {
            var blockReferenceList = new EddWrapperXProto.BlockReferenceList();
            var blockCount = blocklist.GetBlockCount();

            // Blocks are read by index from 0 to count minus 1 and appended in that order, so
            // child positions match block indexes; a count of 0 gives an empty list.
            for (uint i = 0; i < blockCount; i++)
            {
                blocklist.GetBlockReference(i, out BlockReference blockReference);
                blockReferenceList.ListOfChildren.Add(blockReference.ToProtobuf());
            }
            return blockReferenceList;
        }
    }
}
