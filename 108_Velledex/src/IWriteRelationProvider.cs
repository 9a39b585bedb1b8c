/*
 * Contract that yields WriteAsOneRelation items for a configuration reference node, a call context
 * and references; the alias makes Reference bind to the configuration item type, whatever the
 * other imported namespaces contain.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public interface IWriteRelationProvider
{
    IEnumerable<WriteAsOneRelation> GetWriteRelations(IConfigurationReferenceNode node, CallContext context, IEnumerable<Reference> references);
}
