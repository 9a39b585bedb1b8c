using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A specifier that carries the call context of its request.
    /// </summary>
    public interface ISpecifier
    {
        /// <summary>
        /// CallContext for this ISpecifier.
        /// </summary>
        CallContext Context { get; }

    }
}
