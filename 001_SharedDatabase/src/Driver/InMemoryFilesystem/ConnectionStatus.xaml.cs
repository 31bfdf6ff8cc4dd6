/*
 * Code-behind for one small, always-on-top window that shows a coloured dot and a text for the
 * server connection and the client connection. GetInstance creates and shows the window on its
 * first call and returns that same window afterwards. Updates may come from any thread: SetStatus
 * re-invokes itself on the window's dispatcher when it is called off the UI thread.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Shared.Database.Driver.InMemoryFilesystem
{
    public partial class ConnectionStatus : Window
    {
        /// <summary>
        /// Set only by GetInstance and never reset in this class.
        /// </summary>
        private static ConnectionStatus? _instance;

        public enum Status
        {
            NotStarted,
            Connecting,
            Connected,
            Disconnected
        }

        private ConnectionStatus()
        {
            InitializeComponent();

            // Fenster rechts unten auszurichten
            Rect screen = SystemParameters.WorkArea;
            Left = screen.Right - Width;
            Top = screen.Bottom - Height;
        }

        /// <summary>
        /// The first call creates and shows a WPF window, so it has to run on a thread that can own
        /// windows.
        /// </summary>
        public static ConnectionStatus GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ConnectionStatus();
                _instance.Show();
            }
            return _instance;
        }

        private void SetStatus(Ellipse statusIndicator, System.Windows.Controls.Label statusLabel, Status status, string statusText)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Invoke blocks the calling thread until the UI thread has applied the update.
                Dispatcher.Invoke(() => SetStatus(statusIndicator, statusLabel, status, statusText));
                return;
            }
            switch (status)
            {
                case Status.NotStarted:
                    statusIndicator.Fill = Brushes.Gray;
                    break;
                case Status.Connecting:
                    statusIndicator.Fill = Brushes.Yellow;
                    break;
                case Status.Connected:
                    statusIndicator.Fill = Brushes.Green;
                    break;
                case Status.Disconnected:
                    statusIndicator.Fill = Brushes.Red;
                    break;
            }
            statusLabel.Content = statusText;
        }

        public void UpdateServerStatus(Status status, string text)
        {
            SetStatus(serverStatusIndicator, lblServerStatus, status, text);
        }
        public void UpdateClientStatus(Status status, string text)
        {
            SetStatus(clientStatusIndicator, lblClientStatus, status, text);
        }
    }
}
