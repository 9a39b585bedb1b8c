/*
 * Holds an unsigned 32-bit index for a workspace variable. Normal and forced sets share one path:
 * check the type, narrow to uint, then flag the item as modified. Reads return the stored value.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.WorkspaceStorage.DataItems
{
    public class UnsignedIndexVariable: IndexVariableBase, IListIndex
    {
        private uint indexValue;

        private uint IndexValue
        {
            get { return indexValue; }
            set { indexValue = value; }
        }

        public UnsignedIndexVariable(uint variableKey, uint itemKey, List<ReferenceIdentifierElement> referenceIdentifierElements, IConfigurationSettings fdiSettings) : base(variableKey, itemKey, referenceIdentifierElements, fdiSettings)
        {
        }

        protected override void SetValueCore(
            SystemId systemId,
            IDataSource dataSource,
            IEddService eddService,
            IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier,
            object value,
            CallHandleContext callHandleContext)
        {
            // Only uint or ulong values match, so an int such as 5 does not, while 5u or 5UL do.
            WorkspaceValueItem.AssertTypeOneOf(new List<Type> { typeof(uint), typeof(ulong) }, value.GetType());
            // A ulong of 5 becomes 5u, but one above uint.MaxValue makes Convert.ToUInt32 throw
            // OverflowException, leaving the value and IsModified unchanged.
            IndexValue = Convert.ToUInt32(value);
            IsModified = true;
        }

        protected override void ForceSetValueCore(
          SystemId systemId,
          IDataSource dataSource,
          IEddService eddService,
          IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier,
          object currentValue,
          CallHandleContext callHandleContext)
        {
            // A forced set applies the same type check and narrowing as a normal set.
            SetValueCore(systemId, dataSource, eddService, idedValueItemReferenceIdentifier, currentValue, callHandleContext);
        }

        public override List<KeyedValue> BuildModifiedKeyedValues()
        {
            return GetValueList();
        }

        protected override object GetValueCore(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier)
        {
            // Always yields a boxed uint, even when a ulong was set.
            return IndexValue;
        }
    }
}
