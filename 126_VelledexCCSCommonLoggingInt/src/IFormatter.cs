/*
 * Declares formatting of any object into indented text, registration of per-type IObjectFormatter
 * instances, and indentation-string lookup.
 */
namespace Velledex.CCS.Common.Logging.Interfaces
    {
        public interface IFormatter 
        {
            string Format(object objectToFormat,uint indentationCount);
            void AddFormatter(IObjectFormatter objectFormatter);
            string GetIndentation(uint indentationCount);
        }
    }
