/*
 * Empty class with no fields, properties or methods.
 */
namespace Velledex.CCS.InformationModel.Data
{
    public class BaseReferenceType
    {
    }
}
