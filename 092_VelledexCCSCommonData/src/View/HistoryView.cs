/*
 * History view for a system, holding its SystemId and always reporting ViewEnum.Historic.
 */
namespace Velledex.CCS.Common.Data.View
    {
    public class HistoryView : IHistoryView
        {
        public SystemId SystemId { get; private set; }

        public ViewEnum ViewEnum => ViewEnum.Historic;

        public HistoryView(SystemId systemId)
            {
            this.SystemId = systemId;
            }
        }
    }
