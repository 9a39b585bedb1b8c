/*
 * Shows MessageBoxWindow dialogs owned by the application's main window and tracks each one in a
 * shared static collection keyed by a new Guid. ShowMessageBox creates the collection on first use
 * and adds the dialog before showing it. CloseMessageBox finds a dialog by that Guid, closes it
 * and removes it from the collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ModbusConfigurationTool.View;

namespace ModbusConfigurationTool.Utility
{
    using System;
    using System.Linq;

    public static class WindowDialogService
    {
        public static ObservableCollection<Tuple<Guid, Window>> PopupCollection
        {
            get; set;
        }
        public static MessageBoxResult ShowMessageBox(MessageType notificationState, string message, MessageBoxButton messBoxButtons, bool isModalDialog = true)
        {
            if (PopupCollection == null)
            {
                PopupCollection = new ObservableCollection<Tuple<Guid, Window>>();
            }
            Guid messageBoxId = Guid.NewGuid();
            var dialog = new MessageBoxWindow(messageBoxId, notificationState, message, messBoxButtons);
            try
            {
                dialog.Owner = Application.Current.MainWindow;
                // The entry is added before showing and is not removed here; only CloseMessageBox
                // removes entries.
                PopupCollection.Add(new Tuple<Guid, Window>(messageBoxId, dialog));

                if (isModalDialog)
                {
                    // For a modal dialog this call blocks until the dialog closes, so the result
                    // read below is final.
                    dialog.ShowDialog();
                }
                else
                {
                    // Show returns at once, so the result returned below is whatever
                    // MessageBoxResults holds at that moment.
                    dialog.Show();
                }
            }
            catch (InvalidOperationException)
            {
                // Any failure to set the owner or show the dialog returns None; the entry added
                // above stays in the collection.
                return MessageBoxResult.None;
            }
            catch (Exception)
            {
                return MessageBoxResult.None;
            }
            return dialog.MessageBoxResults;
        }

        public static void CloseMessageBox(Guid guid)
        {
            try
            {
                if (PopupCollection != null && PopupCollection.Count > 0)
                {
                    // An unknown id or an empty collection does nothing; exceptions raised while
                    // closing are swallowed.
                    var popup = PopupCollection.Where(entry => entry.Item1 == guid).FirstOrDefault();
                    if (popup != null)
                    {
                        popup.Item2.Close();
                        PopupCollection.Remove(popup);
                    }
                }
            }
            catch (Exception)
            { }
        }
    }
}
