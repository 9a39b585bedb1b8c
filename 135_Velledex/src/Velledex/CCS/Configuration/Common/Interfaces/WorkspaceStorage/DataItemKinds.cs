namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// A record (a collection of members held as one value) in the workspace storage.
    /// </summary>
    public interface IRecord : IDataItem
    {
    }

    /// <summary>
    /// A collection (its members held as separate items) in the workspace storage.
    /// </summary>
    public interface ICollection : IDataItem
    {
    }

    /// <summary>
    /// A value array in the workspace storage.
    /// </summary>
    public interface IValueArray : IDataItem
    {
    }

    /// <summary>
    /// A reference array in the workspace storage.
    /// </summary>
    public interface IReferenceArray : IDataItem
    {
    }

    /// <summary>
    /// A block of a block-based device in the workspace storage.
    /// </summary>
    public interface IBlock : IDataItem
    {
    }

    /// <summary>
    /// The index of a block instance in the workspace storage.
    /// </summary>
    public interface IBlockIndex : IDataItem
    {
    }
}
