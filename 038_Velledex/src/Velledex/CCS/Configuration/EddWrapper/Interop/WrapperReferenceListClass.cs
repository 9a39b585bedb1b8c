namespace Velledex.CCS.Configuration.EddWrapper.Interop;

/// <summary>
/// Fixed list of child references held in the order given at construction.
/// </summary>
public class WrapperReferenceListClass
    : IWrapperReferenceList
    , WrapperReferenceList
{
    private WrapperReference[] _children;

    /// <summary>
    /// An empty list, as a coclass is created before the engine fills an out argument.
    /// </summary>
    public WrapperReferenceListClass() : this(new WrapperReference[0])
    {
    }

    public WrapperReferenceListClass(WrapperReference[] children)
    {
        _children = children;
    }

    public uint GetChildCount()
    {
        return (uint)_children.Length;
    }

    public void GetChildReference(uint nIndex, out WrapperReference child)
    {
        // Indexes past GetChildCount throw IndexOutOfRangeException.
        child = _children[nIndex];
    }
}
