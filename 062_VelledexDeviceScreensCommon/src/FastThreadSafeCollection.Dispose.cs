using System;

namespace Velledex.DeviceScreens.Common
{
    public partial class FastThreadSafeCollection<T>
    {
        /// <summary>
        /// Releases the collection's subscribers (the views bound to it), so a disposed collection
        /// keeps none of them alive and notifies no one.
        /// </summary>
        public void Dispose()
        {
            CollectionChanged = null;
        }
    }
}
