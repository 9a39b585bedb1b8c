/*
 * Declares what a request naming a node exposes: its relative path and call context.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    public interface INodeSpecifier
    {
        NodeRelativePath NodeRelativePath { get; }
        CallContext CallContext { get; }
    }
}
