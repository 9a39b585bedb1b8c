/*
 * Generic holder pairing a typed attribute value with a Status.
 */
namespace Velledex.CCS.InformationModel.Data
{
    using Common.Status;

    public class AttributeResult<T>
    {
        public AttributeResult()
        {
        }

        public AttributeResult(T value)
        {
            this.AttributeValue = value;
            // The value constructor always builds a success Status; the Status constructor leaves
            // the value at default(T), and the parameterless one leaves both unset.
            this.Status = new Common.Status.Status(null, StatusType.Success, true);
        }

        public AttributeResult(Status status)
        {
            this.Status = status;
        }

        private Status status;

        public Status Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        private T attributeValue;

        public T AttributeValue
        {
            get
            {
                return this.attributeValue;
            }
            set
            {
                this.attributeValue = value;
            }
        }
    }
}
