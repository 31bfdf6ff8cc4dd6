/*
 * Loads project definitions from projects.json, lists them alongside the available serial ports,
 * and builds one input control per configured field for the chosen project. Programming runs in a
 * fixed order: fetch the project's manifest over HTTP, download the firmware it points to into a
 * temp file, flash it through the bootloader, reopen the port as a plain serial connection, then
 * send each field as a key=value line. The shared _serialPort and the _configControls map connect
 * these steps: flashing needs the port released, and WriteConfig reads values back from the
 * controls built on selection. All serial traffic is mirrored to one monitor window kept for the
 * main window's lifetime.
 */
using System.IO;
using System.IO.Ports;
using System.Net.Http;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading;
using System.Windows;
using ESP_Flasher.Models;
using EspDotNet;
using EspDotNet.Communication;
using EspDotNet.Loaders;
using Newtonsoft.Json;
using Path = System.IO.Path;

namespace ESP_Flasher;

public partial class MainWindow : Window
{
    /// <summary>
    /// Null until projects.json is parsed, and it stays null if reading or parsing fails, which the
    /// selection handler checks for.
    /// </summary>
    private ProjectsConfig _projectsConfig;
    private SerialPort? _serialPort;
    /// <summary>
    /// Maps each ConfigField.Key to the control built for it. It is rebuilt on every project
    /// selection and read by WriteConfig.
    /// </summary>
    private Dictionary<string, System.Windows.Controls.Control> _configControls = new();
    /// <summary>
    /// Created once and reused: the monitor hides itself instead of closing, so it can be shown
    /// again and keeps its log.
    /// </summary>
    private SerialMonitorWindow _monitorWindow;
    /// <summary>
    /// A single static client that is shared by the manifest and firmware downloads.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient();

    public MainWindow()
    {
        InitializeComponent();
        _monitorWindow = new SerialMonitorWindow();
        // Controls exist only after InitializeComponent, so loading projects and listing ports
        // must come after it.
        LoadProjects();
        RefreshPorts();
    }

    private void LoadProjects()
    {
        try
        {
            // The file is looked up in the application base directory, not in the current working
            // directory.
            var json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "projects.json"));
            _projectsConfig = JsonConvert.DeserializeObject<ProjectsConfig>(json);
            
            if (_projectsConfig?.Projects != null)
            {
                // The combo box holds only names, and later code maps the selected name back to
                // the first project with that name.
                ProjectComboBox.ItemsSource = _projectsConfig.Projects.Select(p => p.Name).ToList();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Fehler beim Laden der Projektkonfiguration: {ex.Message}", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void RefreshPorts()
    {
        // Sorted alphabetically as strings, so for example COM10 comes before COM3.
        var ports = SerialPort.GetPortNames().OrderBy(p => p).ToList();
        PortComboBox.ItemsSource = ports;
        
        if (ports.Any())
        {
            // Preselects the first port so Program has a port whenever any exists.
            PortComboBox.SelectedIndex = 0;
        }
    }

    private void RefreshPortsButton_Click(object sender, RoutedEventArgs e)
    {
        RefreshPorts();
    }

    private void ProjectComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // The previous project's controls are removed first, so each early return below leaves the
        // panel empty.
        ConfigPanel.Children.Clear();
        _configControls.Clear();

        if (ProjectComboBox.SelectedItem == null || _projectsConfig == null)
            return;

        var selectedProject = ProjectComboBox.SelectedItem.ToString();
        var project = _projectsConfig.Projects.FirstOrDefault(p => p.Name == selectedProject);

        if (project == null)
            return;

        foreach (var field in project.ConfigFields)
        {
            var label = new System.Windows.Controls.TextBlock 
            { 
                Text = field.Label, 
                Foreground = System.Windows.Media.Brushes.White,
                Margin = new Thickness(0, 10, 0, 5)
            };
            ConfigPanel.Children.Add(label);

            // Type is matched case-insensitively. "number" gets the same plain TextBox as unknown
            // types, and a checkbox starts checked only when DefaultValue is exactly "1".
            System.Windows.Controls.Control control = field.Type.ToLower() switch
            {
                "checkbox" => new System.Windows.Controls.CheckBox 
                { 
                    IsChecked = field.DefaultValue == "1",
                    Foreground = System.Windows.Media.Brushes.White,
                    Margin = new Thickness(0, 0, 0, 5)
                },
                "number" => new System.Windows.Controls.TextBox 
                { 
                    Text = field.DefaultValue,
                    Height = 25,
                    Margin = new Thickness(0, 0, 0, 5)
                },
                _ => new System.Windows.Controls.TextBox 
                { 
                    Text = field.DefaultValue,
                    Height = 25,
                    Margin = new Thickness(0, 0, 0, 5)
                }
            };

            ConfigPanel.Children.Add(control);
            // The indexer overwrites existing entries, so if two fields share a key only the last
            // control is kept.
            _configControls[field.Key] = control;
        }
    }

    private async void ProgramButton_Click(object sender, RoutedEventArgs e)
    {
        StatusTextBlock.Text = "Starte Programmierung...";

        try
        {
            // If no port or project is selected, this throws and the catch below reports it like
            // any other failure.
            var port = PortComboBox.SelectedItem.ToString();
            var project = _projectsConfig.Projects.First(p => p.Name == ProjectComboBox.SelectedItem.ToString());

            LogMessage("Lade Manifest..");
            // DownloadManifest turns every download or parse error into null, and this throw stops
            // the sequence before any flashing.
            var manifest = await DownloadManifest(project.ManifestUrl) ?? throw new InvalidOperationException("Manifest konnte nicht geladen werden");

            LogMessage($"Lade Firmware {manifest.Version}..");
            var firmwarePath = await DownloadFirmware(manifest.Firmware_Url);

            LogMessage("Flashe ESP..");
            // The port must be released here because the flasher opens the same port itself.
            CloseSerialPort();
            await FlashESP(port, firmwarePath);

            LogMessage("Öffne Serial Port..");
            // Reopened after flashing so device output reaches the monitor and WriteConfig has a
            // port to write to.
            OpenSerialPort(port);

            LogMessage("Schreibe Konfiguration..");
            await WriteConfig(project);
            LogMessage("Programmierung abgeschlossen");
        }
        catch (Exception ex)
        {
            LogMessage($"Fehler: {ex.Message}");
            MessageBox.Show($"Fehler beim Programmieren: {ex.Message}", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async Task<Manifest?> DownloadManifest(string url)
    {
        try
        {
            // Any HTTP or JSON exception is swallowed and reported to the caller as null.
            var response = await _httpClient.GetStringAsync(url);
            return JsonConvert.DeserializeObject<Manifest>(response);
        }
        catch
        {
            return null;
        }
    }

    private async Task<string> DownloadFirmware(string url)
    {
        // Uses a fixed file name in the temp folder, so each download overwrites the previous one.
        var tempPath = Path.Combine(Path.GetTempPath(), "esp_firmware.bin");
        var data = await _httpClient.GetByteArrayAsync(url);
        await File.WriteAllBytesAsync(tempPath, data);
        return tempPath;
    }

    private async Task FlashESP(string port, string firmwarePath)
    {
        // The upload runs on a thread-pool thread so the UI thread stays responsive.
        await Task.Run(async () =>
        {
            Console.WriteLine("Init ESP Tool");
            ESPToolbox toolbox =  new ESPToolbox();
            Communicator flashTool = toolbox.CreateCommunicator();
            flashTool.OpenSerial(port, 115200);
            
            try
            {
                // The bootloader has to be entered over the opened communicator before an upload
                // tool can be created for it.
                ILoader loader = toolbox.StartBootloaderAsync(flashTool).Result;
                // The chip type is fixed here rather than taken from the project or the manifest.
                var uploadTool = toolbox.CreateUploadFlashTool(loader, ChipTypes.ESP32_S3_Native_JTAG);
                using var firmware = File.OpenRead(firmwarePath);
                await uploadTool.UploadAsync(firmware);
            }
            catch (Exception ex)
            {
                // AppendText marshals to the monitor's thread, so calling it from this pool thread
                // works. The rethrow lets ProgramButton_Click report the error.
                _monitorWindow.AppendText($"FLASH ERROR: {ex.Message}");
                throw;
            }
            finally
            {
                // Closing in finally frees the port for OpenSerialPort, even when flashing fails.
                flashTool.CloseSerial();
            }
         });
    }

    private void OpenSerialPort(string port)
    {
        // Disposes any earlier port first, so only one instance with one handler is active.
        CloseSerialPort();
        
        _serialPort = new SerialPort(port, 115200)
        {
            ReadTimeout = 5000,
            WriteTimeout = 5000
        };
        
        _serialPort.DataReceived += SerialPort_DataReceived;
        _serialPort.Open();
    }

    private void CloseSerialPort()
    {
        // The handler is detached only from an open port, but Dispose runs either way. Nulling the
        // field makes later IsOpen checks fail.
        if (_serialPort?.IsOpen == true)
        {
            _serialPort.DataReceived -= SerialPort_DataReceived;
            _serialPort.Close();
        }
        _serialPort?.Dispose();
        _serialPort = null;
    }

    /// <summary>
    /// Called on a SerialPort worker thread. Read exceptions, for example when the port closes
    /// between the check and ReadExisting, are dropped.
    /// </summary>
    private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        try
        {
            if (_serialPort?.IsOpen == true)
            {
                string data = _serialPort.ReadExisting();
                _monitorWindow.AppendText($"RX: {data}");
            }
        }
        catch { }
    }

    /// <summary>
    /// Writes only when the port is open; otherwise it returns without sending or logging anything.
    /// </summary>
    private async Task SendCommand(string command)
    {
        if (_serialPort?.IsOpen == true)
        {
            LogMessage($"Try send: {command}");
            _serialPort.WriteLine(command + "\n");
            _monitorWindow.AppendText($"TX: {command}");
            LogMessage($"Send: {command}");
            // Together with WriteConfig's 200 ms, this gives 300 ms between lines, so four fields
            // take at least 1.2 s.
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// Discards pending input, writes the command, then polls every 50 ms until timeoutMs elapses.
    /// It always waits the full timeout: 2000 ms means about 40 polls. It returns "" when the port
    /// is closed.
    /// </summary>
    private async Task<string> SendCommandAndWaitForResponse(string command, int timeoutMs)
    {
        string response = "";
        
        if (_serialPort?.IsOpen == true)
        {
            _serialPort.DiscardInBuffer();
            _serialPort.WriteLine(command);
            _monitorWindow.AppendText($"TX: {command}");

            var cts = new CancellationTokenSource(timeoutMs);
            
            try
            {
                await Task.Run(() =>
                {
                    while (!cts.Token.IsCancellationRequested)
                    {
                        if (_serialPort.BytesToRead > 0)
                        {
                            response += _serialPort.ReadExisting();
                        }
                        Thread.Sleep(50);
                    }
                }, cts.Token);
            }
            catch { }
            
            _monitorWindow.AppendText($"RX: {response}");
        }
        
        return response;
    }

    private async Task WriteConfig(ProjectDefinition project)
    {
        foreach (var field in project.ConfigFields)
        {
            // Fields without a control are skipped. A TextBox sends its text as typed, and a
            // CheckBox sends "1" only when checked; unchecked or indeterminate sends "0". For
            // example, key mode checked gives mode=1.
            if (_configControls.TryGetValue(field.Key, out var control))
            {
                string value = "";
                
                if (control is System.Windows.Controls.TextBox textBox)
                {
                    value = textBox.Text;
                }
                else if (control is System.Windows.Controls.CheckBox checkBox)
                {
                    value = checkBox.IsChecked == true ? "1" : "0";
                }

                string command = $"{field.Key}={value}";
                await SendCommand(command);
                await Task.Delay(200);
            }
        }
    }

    private void ShowMonitorButton_Click(object sender, RoutedEventArgs e)
    {
        // Shows the same hidden instance again, with its earlier log intact.
        _monitorWindow.Show();
    }

    protected override void OnClosed(EventArgs e)
    {
        // The monitor's OnClosing turns this Close into a hide. The application still ends because
        // shutdown follows the main window closing.
        CloseSerialPort();
        _monitorWindow.Close();
        base.OnClosed(e);
    }

    private void LogMessage(string message)
    {
        // The status text shows only the most recent message, because each call replaces the
        // previous one.
        StatusTextBlock.Text = message;
        Console.WriteLine(message);
    }
}
