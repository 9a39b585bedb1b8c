namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    /// <summary>
    /// An entry of a default menu tree (Menu, Parameter and its kinds, Action); readers tell the kinds apart by type.
    /// </summary>
    public interface IMenuItem
    {
    }
}
