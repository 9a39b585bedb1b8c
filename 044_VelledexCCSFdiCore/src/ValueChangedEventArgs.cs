/*
 * Event payload carrying a batch of ValueChange entries for one SystemId. The list starts empty
 * and can still be filled through its List methods despite the private setter. The flag defaults
 * to false.
 */
using Velledex.CCS.Common.Data;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
    public class ValueChangedEventArgs : EventArgs
    {
        public List<ValueChange> ValueList { get; private set; }

        public SystemId SystemId { get; private set; }

        public bool IsBuiltinSendWriteCmd { get; private set; }

        public ValueChangedEventArgs(SystemId systemId, bool isBuiltinSendWriteCmd = false)
        {
            ValueList = new List<ValueChange>();
            this.SystemId = systemId;
            this.IsBuiltinSendWriteCmd = isBuiltinSendWriteCmd;
        }
    }
}
