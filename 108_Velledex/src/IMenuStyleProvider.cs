/*
 * Contract that yields an ImsMenuStyle for a node adapter and a reference under a call context.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public interface IMenuStyleProvider
{
    ImsMenuStyle GetMenuStyle(ConfigNodeAdapter node, Reference reference, CallContext context);
}
