/*
 * Shows a custom message dialog whose properties carry the text, notification state and button
 * set, and records which button closed it. Each button handler stores a result and then asks
 * WindowDialogService to close the window registered under WindowID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ModbusConfigurationTool.Utility;

namespace ModbusConfigurationTool.View
{
  /// <summary>
  /// Interaction logic for MessageBoxWindow.xaml
  /// </summary>
  public partial class MessageBoxWindow : Window
  {
    public Guid WindowID { get; set; }
    public MessageBoxResult MessageBoxResults { get; set; }
    public MessageType NotificationState { get; set; }
    public string Message { get; set; }
    public MessageBoxButton MessageBoxButtons { get; set; }

    public MessageBoxWindow(Guid guid, MessageType notificationState, string message, MessageBoxButton messBoxButtons)
    {
      InitializeComponent();
      // The window is its own data context, so the XAML bindings read these properties directly.
      DataContext = this;
      WindowID = guid;
      MessageBoxButtons = messBoxButtons;
      NotificationState = notificationState;
      Message = message;
    }

    private void OnCloseDialog(object sender, RoutedEventArgs e)
    {
      MessageBoxResults = MessageBoxResult.Cancel;
      WindowDialogService.CloseMessageBox(WindowID);
    }

    private void OnYesDialog(object sender, RoutedEventArgs e)
    {
      MessageBoxResults = MessageBoxResult.Yes;
      WindowDialogService.CloseMessageBox(WindowID);
    }

    private void OnNoDialog(object sender, RoutedEventArgs e)
    {
      MessageBoxResults = MessageBoxResult.No;
      WindowDialogService.CloseMessageBox(WindowID);
    }

    private void OnOkDialog(object sender, RoutedEventArgs e)
    {
      MessageBoxResults = MessageBoxResult.OK;
      WindowDialogService.CloseMessageBox(WindowID);
    }

    /// <summary>
    /// Closes without assigning a result, so MessageBoxResults keeps its current value,
    /// MessageBoxResult.None unless set earlier.
    /// </summary>
    private void btn_MsgClose_Click(object sender, RoutedEventArgs e)
    {
      WindowDialogService.CloseMessageBox(WindowID);
    }
  }
}
