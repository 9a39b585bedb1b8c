namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
    /// <summary>
    /// Where the UIP window shell is in its life: open, a close asked for (by the window's close
    /// command), or closed.
    /// </summary>
    public enum State
    {
        Opened,
        CloseCommandTriggered,
        ShellClosed
    }
}
