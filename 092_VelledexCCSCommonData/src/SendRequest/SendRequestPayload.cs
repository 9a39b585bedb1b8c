/*
 * Base for request payloads; each subclass must supply its own full-text description.
 */
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Common.Data.SendRequest
{
    public abstract class SendRequestPayload
    {
        protected SendRequestPayload()
        {
            // emtpy
        }

        public abstract string ToFullString();
    }
}
