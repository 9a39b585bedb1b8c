/*
 * Current-templates view for a system, holding its SystemId set at construction and always
 * reporting ViewEnum.Template.
 */
namespace Velledex.CCS.Common.Data.View
    {
    public class TemplatesCurrentView : ITemplatesCurrentView
        {
        public SystemId SystemId { get; private set; }

        public ViewEnum ViewEnum => ViewEnum.Template;

        public TemplatesCurrentView(SystemId systemId)
            {
            this.SystemId = systemId;
            }
        }
    }
