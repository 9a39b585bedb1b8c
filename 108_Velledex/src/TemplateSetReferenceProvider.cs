/*
 * Publishes the "TemplateSet" child, typed as DdTemplateSetNode, through the generic set provider.
 */
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;

public class TemplateSetReferenceProvider : SetReferenceProvider<DdTemplateSetNode>
{
   public TemplateSetReferenceProvider( ) : base( "TemplateSet" )
   {
   }
}
