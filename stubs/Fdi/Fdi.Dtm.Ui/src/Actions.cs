// Stand-in for the action sets of Fdi.Dtm.Ui (FDI host libraries): the standard actions (OK,
// Cancel, Apply, Help, Close) and the UIP's own (application-specific) actions that the host
// shows as buttons, each with its id and enabled state; the UIP raises the Changed event with the
// new set, and the host runs an action through Execute.

namespace Fdi.Dtm.Ui
{
    public enum StandardActionId
    {
        Ok,
        Cancel,
        Apply,
        Help,
        Close,
    }

    public class StandardActionItem
    {
        public StandardActionItem(StandardActionId actionId, bool enabled)
        {
            ActionId = actionId;
            Enabled = enabled;
        }

        public StandardActionId ActionId { get; }

        public bool Enabled { get; set; }
    }

    public class ApplicationSpecificActionItem
    {
        public ApplicationSpecificActionItem(string actionId, string label, string descriptor, bool enabled)
        {
            ActionId = actionId;
            Label = label;
            Descriptor = descriptor;
            Enabled = enabled;
        }

        public string ActionId { get; }

        public string Label { get; }

        public string Descriptor { get; }

        public bool Enabled { get; set; }
    }

    public delegate void StandardActionItemSetChangedHandler(FdiList<StandardActionItem> standardActionItems);

    public delegate void ApplicationSpecificActionItemSetChangedHandler(FdiList<ApplicationSpecificActionItem> applicationSpecificActionItems);

    public interface IStandardActions
    {
        FdiList<StandardActionItem> ActionItemSet { get; }

        event StandardActionItemSetChangedHandler StandardActionItemSetChanged;

        /// <summary>Runs the standard action in the UIP (apply its changes, show its help ...).</summary>
        void Execute(StandardActionId actionId);
    }

    public interface IApplicationSpecificActions
    {
        FdiList<ApplicationSpecificActionItem> ApplicationSpecificActionItemSet { get; }

        event ApplicationSpecificActionItemSetChangedHandler ApplicationSpecificActionItemSetChanged;

        /// <summary>Runs the UIP's own action with that id.</summary>
        void Execute(string actionId);
    }
}
