/*
 * Holds one write request's item id, variable name and string value, set in the constructor and
 * read-only outside it.
 */
namespace Velledex.UIPHosting
{
    public class WriteData
    {
        public string ItemId { get; private set; }
        public string VariableName { get; private set; }
        public string Value { get; private set; }

        public WriteData(string itemId, string variableName, string value)
        {
            ItemId = itemId;
            VariableName = variableName;
            Value = value;
        }
    }
}
