/*
 * Supplies references for TemplateSetNode through the object-set base, passing "TemplateSet" to
 * its constructor.
 */
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;

public class TemplateSetReferenceProvider2 : ObjectSetReferenceProvider<TemplateSetNode>
{
    public TemplateSetReferenceProvider2() : base("TemplateSet")
    {
    }
}
