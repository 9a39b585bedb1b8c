/*
 * Two events report value changes and value writes with one argument type.
 */
namespace Velledex.CCS.Fdi.Core
{
    public interface IDataNotification
    {
        event System.Action<ValueChangedEventArgs> NotifyValueChanged;
        event System.Action<ValueChangedEventArgs> NotifyValueWritten;
    }
}
