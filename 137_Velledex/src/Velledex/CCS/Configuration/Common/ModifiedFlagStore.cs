/*
 * Stores one boolean as a workspace value item. The normal set path and the forced set path behave
 * the same way: each checks that the incoming value is a bool, stores it and marks the item
 * modified. Reads return the stored flag, and the list of modified values comes straight from the
 * base value list.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common
{
    public class ModifiedFlagStore : WorkspaceValueItem
    {
        private bool flag;

        public ModifiedFlagStore(uint itemId, List<ReferenceIdentifierElement> keyElements, IConfigurationSettings configurationSettings) : base(itemId, keyElements, configurationSettings)
        {
        }

        public override List<KeyedValue> BuildModifiedKeyedValues()
        {
            return base.GetValueList();
        }

        protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
        {
            // A null value throws at GetType before the type check runs.
            WorkspaceValueItem.AssertTypeEquals(typeof(bool), value.GetType());
            this.Flag = (bool)value;
            // This is set even when the new value equals the old one.
            base.IsModified = true;
        }

        protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
        {
            WorkspaceValueItem.AssertTypeEquals(typeof(bool), value.GetType());
            this.Flag = (bool)value;
            base.IsModified = true;
        }

        protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
        {
            // The reference identifier is ignored, so every key reads the same flag.
            return this.Flag;
        }

        private bool Flag
        {
            get
            {
                return this.flag;
            }
            set
            {
                this.flag = value;
            }
        }
    }
}
