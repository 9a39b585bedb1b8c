/*
 * Wraps a SystemId as an IConventionalDeviceView whose view kind is fixed to Conventional.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Conventional.Core.Data.View
{
    public class ConventionalDeviceView : IConventionalDeviceView
    {
        /// <summary>
        /// Assigned only by the constructor.
        /// </summary>
        public SystemId SystemId { get; private set; }
        public ViewEnum ViewEnum => ViewEnum.Conventional;
        public ConventionalDeviceView(SystemId systemId)
        {
            SystemId = systemId;
        }
    }
}
