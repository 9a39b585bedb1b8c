using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// Builds the browse-path fragment of a child reference for the parent item types it supports (ParameterBrowsePathBuilder
/// picks one by the parent item's type).
/// </summary>
public interface IReferenceNodeTypes
{
    /// <summary>
    /// The parent item types (DD item classes) this builds fragments for.
    /// </summary>
    IEnumerable<Type> GetSupportedTypes();

    /// <summary>
    /// The browse-path fragment that names the reference under its parent.
    /// </summary>
    string BuildBrowsePathFragment(Reference reference);
}
