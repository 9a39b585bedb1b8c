/*
 * Pairs a system identifier with a view value to name one end of a transfer; the parameterless
 * constructor leaves both unset.
 */
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Common.Data.TransferConfig
{
    public class TransferConfigEndPoint
    {
        public TransferConfigEndPoint() { }

        public TransferConfigEndPoint(SystemId systemId, ViewEnum viewEnum)
        {
            SystemId = systemId;
            ViewEnum = viewEnum;
        }
        
        public SystemId SystemId { get; set; }
        public ViewEnum ViewEnum { get; set; }
    }
}
