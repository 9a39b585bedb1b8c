namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A menu: a layout whose items are pages, groups, windows, dialogs, actions and further menus.
    /// </summary>
    public interface IUidMenu : IUidLayoutSummary
    {
    }
}
