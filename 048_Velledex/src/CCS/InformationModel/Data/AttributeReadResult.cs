/*
 * Adds an attribute name to an object-valued AttributeResult; with only the parameterless
 * constructor, every property is set afterwards.
 */
namespace Velledex.CCS.InformationModel.Data
{
    public class AttributeReadResult : AttributeResult<object>
    {
        private string attributeName;

        public string AttributeName
        {
            get { return this.attributeName; }
            set { this.attributeName = value; }
        }
    }
}
