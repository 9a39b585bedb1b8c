using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Published through the event facilitator to have the device workspaces of a view drop cached
    /// values; the values to drop are in the value list, as in any value change.
    /// </summary>
    public class InvalidateCacheEventArgs : ValueChangedEventArgs
    {
        public InvalidateCacheEventArgs(SystemId systemId, ViewEnum view)
            : base(systemId)
        {
            View = view;
        }

        /// <summary>
        /// Carries the given value changes (the values just written to the view's device), so the
        /// device workspaces of the view treat them as a value change.
        /// </summary>
        public InvalidateCacheEventArgs(ViewEnum view, SystemId systemId, ValueChangedEventArgs changes)
            : base(systemId, changes.IsBuiltinSendWriteCmd)
        {
            View = view;
            ValueList.AddRange(changes.ValueList);
        }

        /// <summary>
        /// The kind of view whose caches are meant.
        /// </summary>
        public ViewEnum View { get; private set; }
    }
}
