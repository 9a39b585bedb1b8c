/*
 * Represents a resolved reference. It holds the item type it resolved to, key rows naming item ids
 * and types, and feature rows that each carry a feature type, a variant, a defined flag and an
 * argument type. Callers can look up one feature by type with GetFeature, or walk the rows by
 * index using the count methods with GetFeatureRow and GetReferenceKeyRow.
 */
using System.Linq;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public class WrapperReferenceClass 
        : WrapperReference
        ,IWrapperReference
{
        private readonly ItemType resolvedItemType;

        internal ItemSpec[] KeyRows { get; }

        internal FeatureRowMember[] FeatureRows { get; }

        internal WrapperReferenceClass(ItemType resolvedItemType, ItemSpec[] keyRows, FeatureRowMember[] featureRows)
        {
            this.resolvedItemType = resolvedItemType;
            KeyRows = keyRows;
            FeatureRows = featureRows;
        }

        public int GetFeature(WrapperFeatureTypeEnum featureType, out WrapperValueArgument value)
        {
            // SingleOrDefault throws if two rows share a feature type, so each feature type may
            // appear at most once.
            var row = FeatureRows.SingleOrDefault(x => x.featureType == featureType);
            if (row == null)
            {
                value = null;
                // A missing feature gives a null value and return code 1, while a found feature
                // returns 0.
                return 1;
            }

            if (row.argumentType == WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant)
            {
                value = new WrapperVariantArgumentClass(row.featureValue);
            }
            else
            {
                // The 64-bit rows are built from the row's variant, as in GetFeatureRow; other
                // rows get only a typed argument.
                value = WrapperValueArgumentClass.FromType(row.argumentType, row.featureValue)
                    ?? new WrapperValueArgumentClass(row.argumentType);
            }

            return 0;
        }

        public void GetFeatureRow(uint nIndex, out WrapperFeatureTypeEnum featureType, out WrapperValueArgument value, out int defined)
        {
            // nIndex must be below GetFeatureRowCount, or the array access throws.
            var row = FeatureRows[(int)nIndex];
            featureType = row.featureType;
            defined = row.featureDefined ? 1 : 0;
            // Unlike GetFeature, this can return null for argument types that FromType does not
            // handle.
            value = WrapperValueArgumentClass.FromType(row.argumentType, row.featureValue);
        }

        public uint GetFeatureRowCount()
        {
            return (uint)FeatureRows.Length;
        }

        public uint GetReferenceKeyCount()
        {
            return (uint)KeyRows.Length;
        }

        public void GetReferenceKeyRow(uint nIndex, out uint itemId, out ItemType type)
        {
            // nIndex must be below GetReferenceKeyCount.
            var keyRow = KeyRows[(int)nIndex];
            itemId = keyRow._itemId;
            type = keyRow._itemType;
        }

        public ItemType GetResolvedItemType()
        {
            return resolvedItemType;
        }
    }

    /// <summary>
    /// Every property has a private setter that only this constructor assigns, so a row never
    /// changes once it is built.
    /// </summary>
    internal class FeatureRowMember
    {
        public WrapperFeatureTypeEnum featureType { get; private set; }
        public EddWrapperXProto.VariantXP featureValue { get; private set; }
        public bool featureDefined { get; private set; }
        public WrapperArgumentTypeEnumerations argumentType { get; private set; }


        public FeatureRowMember(WrapperFeatureTypeEnum featureType, EddWrapperXProto.VariantXP featureValue, bool featureDefined, WrapperArgumentTypeEnumerations argumentType)
        {
            this.featureType = featureType;
            this.featureValue = featureValue;
            this.featureDefined = featureDefined;
            this.argumentType = argumentType;
        }
    }
}
