namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// Any element of a UID (layout, parameter, action, text, image, break ...). It has no members
    /// of its own; callers tell the kinds apart by the interfaces an element implements.
    /// </summary>
    public interface IUidBase
    {
    }
}
