namespace Velledex.CCS.Client.Interfaces.Data
{
    /// <summary>
    /// This class defines all info needed to allow a user to read and write a properties device attribute
    /// </summary>
    public class AttributeValue
    {
        /// <summary>
        /// The value of an attribute
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Name for properties device attribute.   This is the way to match response entry with request entry.
        /// </summary>
        public string Name { get; private set; }

        //
        //  This is the actual contruction
        //
        public AttributeValue(string attributename, object attributeValue)
        {
            // Neither argument is checked here, so Name and Value may be null.
            Name = attributename;
            Value = attributeValue;
        }
    }
}
