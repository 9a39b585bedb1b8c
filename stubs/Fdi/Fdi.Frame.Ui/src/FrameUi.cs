// Stand-in for Fdi.Frame.Ui (FDI host libraries): the user-interface services the host's frame
// offers a UIP (message boxes the host shows for it) and the progress display a UIP reports into.
using System.Windows;

namespace Fdi.Frame.Ui
{
    /// <summary>Called when the user cancels the operation a progress display shows.</summary>
    public delegate void CancelEventHandler();

    public interface IFrameUi
    {
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption);

        MessageBoxResult ShowMessageBox(string messageBoxText);
    }

    public interface IProgressUi
    {
    }
}
