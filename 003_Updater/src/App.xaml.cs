/*
 * Keeps the application to one running instance. The constructor sets up crash reporting.
 * OnStartup then tries to create a global named mutex owned by this process. A second instance
 * shows a warning and shuts down, while the first keeps the mutex in a static field until OnExit
 * releases it.
 */
using System.Threading;
using System.Windows;

namespace Updater
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static Mutex? _mutex;

        public App()
        {
            CrashReporter.Initialize();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            const string mutexName = @"Global\UpdaterSingleInstance_8A7F3D91-E2B4-4C9A-9F1D-3E6A8B9C2D4F";
            // When another process already created the mutex, isNewInstance is false and this
            // process does not own it.
            _mutex = new Mutex(initiallyOwned: true, name: mutexName, out bool isNewInstance);

            if (!isNewInstance)
            {
                MessageBox.Show(
                    "Der Updater läuft bereits in einer anderen Instanz.",
                    "Updater bereits gestartet",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                // Cleared so OnExit finds null and does not release a mutex this instance never
                // owned.
                _mutex.Dispose();
                _mutex = null;
                Current.Shutdown();
                return;
            }

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _mutex?.ReleaseMutex();
            _mutex?.Dispose();
            base.OnExit(e);
        }
    }
}
