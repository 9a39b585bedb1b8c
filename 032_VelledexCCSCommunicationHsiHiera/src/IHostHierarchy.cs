/*
 * Contract for a source that returns a root HierarchyItem tree and can be shut down.
 */
namespace Velledex.CCS.Communication.Hsi.Hierarchy
{
    public interface IHostHierarchy
    {
        HierarchyItem GetHierarchy();

        void Shutdown();
    }
}
