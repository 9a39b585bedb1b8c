using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides the references involved in a request.
/// </summary>
public interface IReferenceRequestSource : IRequestContext
{
    /// <summary>
    /// Gets the name of this source.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets RequestBase information of the data source.
    /// </summary>
    RequestBase Request { get; }

    /// <summary>
    /// Determines if a variable (specified by the given variable reference) can be handled by this source.
    /// </summary>
    /// <param name="variableReferenceIdentifier">The variable reference identifier.</param>
    bool CanHandle(IdedValueItemReferenceIdentifier variableReferenceIdentifier);

    /// <summary>
    /// Gets the variable reference identifiers of this source.
    /// </summary>
    IEnumerable<IdedValueItemReferenceIdentifier> GetReferences();

    /// <summary>
    /// Gets the dependent variable reference identifiers of this source.
    /// </summary>
    IEnumerable<IdedValueItemReferenceIdentifier> GetDependentReferences();

    /// <summary>
    /// Gets the description of this source.
    /// </summary>
    string GetDescription();
}
