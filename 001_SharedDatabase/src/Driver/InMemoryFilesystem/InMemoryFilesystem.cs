/*
 * Implements the database driver by sending text commands through Client. Init gets a Server for
 * the local IPv4 address and the configured port, and polls its lock for up to about 15 seconds.
 * If the lock clears, it starts that server; otherwise it takes the address stored in the lock.
 * The client connects afterwards in either case. Record methods join fields with ### and map the
 * reply: "OK" or "true" to a bool, JSON to collections, digits to an int. The settings form adds
 * firewall rules through netsh only with admin rights or the Dev flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Shared.Settings;
using System.Security.Principal;
using Shared.Database.Driver.Filesystem;
using Shared.Views.ApplicationLoader;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace Shared.Database.Driver.InMemoryFilesystem
{
    public class InMemoryFilesystem : IDatabaseDriver
    {
        /// <summary>
        /// Both fields are set by Init. Every other member dereferences them with !, so Init must
        /// have finished before any of them is called.
        /// </summary>
        private Client? _client;
        private Server? _server;

        public async Task Init(IApplicationLogger logger)
        {
            var ip = Server.GetLocalIPv4();
            // Read from key InMemoryPort in section General, with 11111 when the key is absent.
            var port = IniParser.GetInt("InMemoryPort", 11111, "General");
            _server = await Server.CreateInstance(logger, ip, port);
            // Polls once per second, at most 15 times. If the lock clears after 3 checks,
            // lockchecks is 3 and this process starts the server. If the lock is still held after
            // 15 checks, the client goes to the IP and port recorded in the lock instead.
            int lockchecks = 0;
            while (_server.IsLocked() && lockchecks < 15)
            {
                lockchecks++;
                await Task.Delay(1000);
            }
            logger.LogMessage($" {lockchecks} lock checks durchgeführt");
            if (lockchecks < 15)
            {
                await _server.Start(logger);
            }
            else
            {
                var @lock = _server.GetLock();
                ip = @lock.IP;
                port = @lock.Port;
            }

            logger.LogMessage("Starte Clientverbindung");
            // When the server was just started here, Client's retries give its listener time to
            // come up.
            _client = await Client.Start(logger, ip, port);
        }

        public async Task Shutdown(IApplicationLogger logger)
        {
            _server!.Stop(logger);
            _client!.Disconnect(logger);
            ConnectionStatus.GetInstance().Close();
            logger.LogMessage("Database was shutdown!");
        }

        public async Task<string?> GetRecord(string typ, string recordId)
        {
            return await _client!.SendMessage($"GetRecord###{typ}###{recordId}");
        }

        public async Task<bool> RecordExists(string typ, string recordId)
        {
            // Only the exact reply "true" counts; null or any other text gives false.
            return await _client!.SendMessage($"RecordExists###{typ}###{recordId}") == "true";
        }

        public async Task<bool> WriteRecord(string typ, string recordId, string content)
        {
            return await _client!.SendMessage($"WriteRecord###{typ}###{recordId}###{content}") == "OK";
        }

        public async Task<bool> DeleteRecord(string typ, string recordId)
        {
            return await _client!.SendMessage($"DeleteRecord###{typ}###{recordId}") == "OK";
        }

        public async Task<Dictionary<string, string>?> LoadRecords(string typ, string parent = "")
        {
            // The request is LoadRecords###typ, with ###parent added only when parent is
            // non-empty; typ Lok and parent 7 give "LoadRecords###Lok###7". The reply is parsed as
            // a JSON object mapping ids to content strings, and a null reply makes Deserialize
            // throw ArgumentNullException.
            return JsonSerializer.Deserialize<Dictionary<string, string>?>(await _client!.SendMessage($"LoadRecords###{typ}{(parent != "" ? $"###{parent}" : "")}"), new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        public async Task<int> GetNextId(string typ)
        {
            // int.Parse throws on a null or non-numeric reply.
            return int.Parse(await _client!.SendMessage($"GetNextId###{typ}"));
        }

        public async Task<bool> SetVersion(string version)
        {
            return await _client!.SendMessage($"SetVersion###{version}") == "OK";
        }

        public async Task<string?> GetVersion()
        {
            return await _client!.SendMessage("GetVersion");
        }

        /// <summary>
        /// Any failure to read the current Windows identity counts as no admin rights.
        /// </summary>
        private bool CheckAdminRights()
        {
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Fehler bei Admin-Prüfung: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Runs netsh hidden, with both output streams redirected, and echoes them to the console.
        /// Success means exit code 0, and a failure to start the process returns false.
        /// </summary>
        private bool ExecuteNetshCommand(string arguments)
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = "netsh",
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    Verb = "runas"
                });

                // Both streams are read to the end before WaitForExit, so the call blocks until
                // netsh closes its output.
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();

                if (!string.IsNullOrWhiteSpace(output))
                {
                    Console.WriteLine($"Output: {output.Trim()}");
                }

                if (!string.IsNullOrWhiteSpace(error))
                {
                    Console.WriteLine($"Error: {error.Trim()}");
                }

                return process.ExitCode == 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Fehler bei netsh-Ausführung: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Replaces both rules: an existing inbound or outbound rule with the same name is deleted
        /// first and then added again, so repeated saves do not pile up duplicate rules. Each rule
        /// name gets a " - in" or " - out" suffix.
        /// </summary>
        private void CreateRules()
        {
            var ruleName = "TODO Betriebswerk";

            if (CheckRuleExists(ruleName, "in"))
            {
                RemoveARule(ruleName, "in");
            }
            if (CheckRuleExists(ruleName, "out"))
            {
                RemoveARule(ruleName, "out");
            }
            CreateARule(ruleName, "in");
            CreateARule(ruleName, "out");
        }

        /// <summary>
        /// A rule counts as present when netsh exits with 0 and its output lacks the text "Keine
        /// Regeln". Errors show a message box and count as absent.
        /// </summary>
        private bool CheckRuleExists(string ruleName, string direction)
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = "netsh",
                    Arguments = $"advfirewall firewall show rule name=\"{ruleName} - {direction}\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                });

                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                // Wenn die Regel existiert, enthält die Ausgabe normalerweise Details
                return process.ExitCode == 0 && !output.Contains("Keine Regeln");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Fehler bei Regel-Prüfung: {ex.Message}");
                return false;
            }
        }

        private void CreateARule(string ruleName, string direction)
        {
            // Allows all traffic in the given direction for the running executable, on every
            // firewall profile.
            var command = @$"advfirewall firewall add rule name=""{ruleName} - {direction}"" " +
                                $"dir={direction} action=allow program=\"{Process.GetCurrentProcess().MainModule!.FileName}\" enable=yes " +
                                $"profile=any description=\"Automatisch erstellte Regel für {ruleName}\"";
            // The result is discarded, so a failure is visible only in the console output.
            _ = ExecuteNetshCommand(command);
        }

        private void RemoveARule(string ruleName, string direction)
        {
            var command = $"advfirewall firewall delete rule name=\"{ruleName} - {direction}\"";
            _ = ExecuteNetshCommand(command);
        }

        /// <summary>
        /// With admin rights or the Dev setting, it shows the Filesystem driver's settings form and
        /// rebuilds the firewall rules on every save. Otherwise it adds only a button that calls
        /// ApplicationHelper.Restart(true) and shows a warning with the exception text if that call
        /// throws.
        /// </summary>
        public void AddSettingsForm(ISettingsManager manager, StackPanel stackPanel)
        {
            if (CheckAdminRights() || IniParser.GetBool("Dev", false, "General"))
            {
                Filesystem.Filesystem.AddTheSettingsForm(stackPanel);

                // A handler is added on every call, so building the form twice with the same
                // manager makes each save run CreateRules twice.
                manager.OnSaveSettings += (sender, e) =>
                {
                    CreateRules();
                };
                return;
            }

            Button restartButton = new()
            {
                Content = "Anwendung mit Adminrechten starten",
                Margin = new Thickness(0, 10, 0, 10),
                Padding = new Thickness(8, 0, 8, 0)
            };
            Grid.SetColumn(restartButton, 2);
            restartButton.Click += (s, e) =>
            {
                try
                {
                    ApplicationHelper.Restart(true);
                }
                catch (Exception ex)
                {
                    _ = MessageBox.Show("Die Anwendung benötigt Administrator-Rechte.\n\n" +
                                   $"Fehler: {ex.Message}",
                                   "Administrator-Rechte erforderlich",
                                   MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            };
            stackPanel.Children.Add(restartButton);
        }

        public async Task<List<string>> GetInstances()
        {
            // Sends the command with an empty argument field and parses the reply as a JSON array
            // of names.
            return JsonSerializer.Deserialize<List<string>>(await _client!.SendMessage("GetInstances###"), new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }

        public async Task<bool> AddInstances(string name)
        {
            return await _client!.SendMessage($"AddInstances###{name}") == "OK";
        }

        public async Task<bool> CreateBackup(string version)
        {
            return await _client!.SendMessage($"CreateBackup###{version}") == "OK";
        }

        public async Task<bool> RestoreBackup(string currentVersion, string oldVersion)
        {
            return await _client!.SendMessage($"RestoreBackup###{currentVersion}###{oldVersion}") == "OK";
        }
    }
}
