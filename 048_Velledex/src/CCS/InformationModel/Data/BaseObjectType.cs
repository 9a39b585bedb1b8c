/*
 * Empty class; Node.TypeDefinition holds a value of this type.
 */
namespace Velledex.CCS.InformationModel.Data
{
    public class BaseObjectType
    {
    }
}
