/*
 * Lets an object render itself as indented text through an IFormatter.
 */
namespace Velledex.CCS.Common.Logging.Interfaces {
    public interface IFormattable {
        string Format(uint indentationCount, IFormatter formatter);
    }
}
