/*
 * Presentation style of a UIP; WINDOW is the zero default.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    public enum UipStyle
    {
        WINDOW = 0,
        DIALOG = 1
    }
}
