/*
 * A log window that timestamps every line and hides instead of closing, so the main window can
 * reuse a single instance.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ESP_Flasher;

public partial class SerialMonitorWindow : Window
{
    public SerialMonitorWindow()
    {
        InitializeComponent();
    }

    public void AppendText(string text)
    {
        // Invoke runs on this window's UI thread and blocks the caller until the line is appended,
        // so serial and flashing threads can call it.
        Dispatcher.Invoke(() =>
        {
            MonitorTextBox.AppendText($"[{DateTime.Now:HH:mm:ss.fff}] {text}\r\n");
            MonitorTextBox.ScrollToEnd();
        });
    }

    private void ClearButton_Click(object sender, RoutedEventArgs e)
    {
        MonitorTextBox.Clear();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        e.Cancel = true;
        Hide();
    }
}
