/*
 * Produces a running byte identifier that starts at 1 on a new instance.
 */
namespace Velledex.CdbServices.SerialCommInterfaces
{
    public class CUniqueId
    {
        private byte _mUniqueId;

        public byte Generate()
        {
            _mUniqueId++;

            // After 255 the byte wraps to 0, which is skipped, so the next value is 1.
            if (_mUniqueId == 0)
            {
                _mUniqueId = 1;
            }

            return _mUniqueId;
        }
    }
}
