namespace Velledex.CCS.Configuration.EddWrapper.Interop;

/// <summary>
/// Fixed list of child references held in the order given at construction.
/// </summary>
public class WrapperReferenceListClass
    : IWrapperReferenceList
    , WrapperReferenceList
{
    private WrapperReference[] _children;
    public WrapperReferenceListClass(WrapperReference[] children)
    {
        _children = children;
    }

    public uint GetChildCount()
    {
        return (uint)_children.Length;
    }

    public void GetChildReference(uint nIndex, out WrapperReference refList)
    {
        // Indexes past GetChildCount throw IndexOutOfRangeException.
        refList = _children[nIndex];
    }
}
