/*
 * Contract that turns a Reference under a node context into an AttributeValueBox.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface IReferenceResolver
{
    AttributeValueBox ResolveReference(Reference reference, NodeContext context);
}
