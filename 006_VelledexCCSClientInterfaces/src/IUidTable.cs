namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A table: a layout whose items are shown in rows and columns.
    /// </summary>
    public interface IUidTable : IUidLayoutSummary
    {
    }
}
