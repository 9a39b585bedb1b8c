/*
 * Produces a ParameterItem from an XML string passed to CreateBaseT.
 */
namespace Velledex.CCS.Client.Implementation
{
    public interface IBaseTFactory
    {
        ParameterItem CreateBaseT(string xml);
    }
}
