using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides default values, reference lists and list and count parameters.
/// </summary>
public interface IReferenceListProvider
{
    /// <summary>
    /// Gets the default value of the specified variable.
    /// </summary>
    /// <param name="variableReferenceIdentifier">The variable reference identifier.</param>
    /// <param name="context">Call handler context.</param>
    DefaultValue GetDefaultValue(IdedValueItemReferenceIdentifier variableReferenceIdentifier, CallHandleContext context);

    /// <summary>
    /// Returns the list and count parameters related to the given reference, which can be any
    /// reference identifier rather than only a value item.
    /// </summary>
    IEnumerable<ListAndCountParameter> GetListAndCountParameters(ReferenceIdentifier referenceIdentifier, CallHandleContext context);

    /// <summary>
    /// Builds the reference list with the given ReferenceListBuilder.
    /// </summary>
    /// <param name="referenceListBuilder">ReferenceListBuilder</param>
    /// <param name="context">Call handler context.</param>
    void BuildReferenceList(IReferenceListBuilder referenceListBuilder, CallHandleContext context);
}
