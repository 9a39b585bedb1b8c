/*
 * Pairs a node identifier with a relative path string, both settable.
 */
namespace Velledex.CCS.InformationModel.Data
{
    public class NodeRelativePath
    {
        public NodeId NodeId { get; set; }

        public string RelativePath { get; set; }
    }
}
