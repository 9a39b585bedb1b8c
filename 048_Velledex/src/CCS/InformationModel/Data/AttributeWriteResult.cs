/*
 * Reports a write outcome as a Status and an attribute name, carrying no value; with no
 * constructors declared, both are set through properties.
 */
namespace Velledex.CCS.InformationModel.Data
{
    using Common.Status;

    public class AttributeWriteResult
    {
        private Status status;
        private string attributeName;

        public Status Status
        {
            get { return status; }
            set { status = value; }
        }

        public string AttributeName
        {
            get { return attributeName; }
            set { attributeName = value; }
        }
    }
}
