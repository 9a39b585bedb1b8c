/*
 * Holds a data change callback together with the update rate requested for it, both set once by
 * the constructor.
 */
using Fdi.DeviceAccess;

namespace Velledex.UIPHosting
{
    public class InboundSubData
    {
        public readonly DataChangeCallback Callback;

        private readonly uint _requestedUpdateRate;

        public InboundSubData(DataChangeCallback dataChangeCallback, uint requestedUpdateRate)
        {
            Callback = dataChangeCallback;
            _requestedUpdateRate = requestedUpdateRate;
        }
    }
}
