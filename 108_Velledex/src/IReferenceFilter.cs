/*
 * Contract that pairs a Type support check with a filter; the filter takes references plus a node
 * and a call context and yields references.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public interface IReferenceFilter
{
    bool IsSupportedType(Type type);
    IEnumerable<Reference> FilterReferences(IEnumerable<Reference> references, IConfigurationReferenceNode node, CallContext context);
}
