/*
 * A filter whose Validate accepts every reference info, even null.
 */
namespace Velledex.CCS.InformationModel.Data
{
    public class NullFilter : IFilter
    {
        public bool Validate(ReferenceInfo referenceInfo)
        {
            return true;
        }
    }
}
