/*
 * Event arguments carrying the SystemId passed to the constructor, which outside code cannot
 * replace.
 */
using System;

namespace Velledex.CCS.Common.Data
{
    public class SyncServiceEventArg : EventArgs
    {
        public SyncServiceEventArg(SystemId systemId)
        {
            this.SystemId = systemId;
        }

        public SystemId SystemId { get; private set; }
    }
}
