using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// A builtin argument naming an item by reference, resolved within the given block instance into
    /// the reference identifier the builtin needs.
    /// </summary>
    public interface IArgumentReferenceResolver : IConfigurationBuiltinNonValueReferenceArgument
    {
        /// <summary>
        /// A value reference for a parameter, otherwise a non-value reference.
        /// </summary>
        IdedItemReferenceIdentifier GetSimpleOrWholeParameterReference(int blockInstance, CallHandleContext context);

        IdedValueItemReferenceIdentifier GetValueReference(int blockInstance, CallHandleContext context);

        /// <summary>
        /// The reference of a list element: a value reference for a parameter, otherwise a non-value reference.
        /// </summary>
        DdItemReferenceIdentifier GetListItemReference(int blockInstance, CallHandleContext context);
    }
}
