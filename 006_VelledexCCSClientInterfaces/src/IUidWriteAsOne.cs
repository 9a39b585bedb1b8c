namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A write-as-one element of a UID: its content lists the parameters written together.
    /// </summary>
    public interface IUidWriteAsOne : IUidLayout<IUidWriteAsOneContent>
    {
    }
}
