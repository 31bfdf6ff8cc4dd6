#define DebugMode

using Shared.Database.Driver.Filesystem;
using Shared.Settings;
using Shared.Views.ApplicationLoader;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Shared.Database.Driver.InMemoryFilesystem
{
    public class Server : Filesystem.Filesystem
    {
        #region Static

        private const string NichtGestartet = "Nicht gestartet";
        private const string WirdGestartet = "Wird gestartet";
        private const string Gestartet = "Gestartet";
        private const string Beendet = "Beendet";
        
        private static Server _instance;

        private readonly Dictionary<string, Dictionary<string, string>> _records = new();
        private readonly SemaphoreSlim _recordsLock = new(1, 1);

        private TcpListener server;
        private CancellationTokenSource cancellationTokenSource;
        private bool isRunning = false;
        
        private ConnectionStatus statusWindow;
        
        public static async Task<Server> CreateInstance(IApplicationLogger logger, string ip = "", int port = 0)
        {
            if (_instance == null)
            {
                _instance = new Server();
                _instance.statusWindow = ConnectionStatus.GetInstance();
                _instance.statusWindow.UpdateServerStatus(ConnectionStatus.Status.Disconnected, NichtGestartet);
                _instance.ip = ip;
                _instance.port = port;
               
                await _instance.Init(logger);
            }
            return _instance;
        }

        public async Task Start(IApplicationLogger logger)
        {
            logger.LogMessage("Starte Datenbankserver auf " + ip + ":" + port);
            await LoadRecordsToMemory(logger);
            await Connect(logger, ip, port);
        }

        private async Task LoadRecordsToMemory(IApplicationLogger logger)
        {
            _baseFolder = Path.Combine(
                IniParser.GetString("DatabasePath", AppDomain.CurrentDomain.BaseDirectory),
                IniParser.GetString("Instance"));
            
            string[] folders = Directory.GetDirectories(_baseFolder);
            
            foreach (string folder in folders)
            {
                string relative = Path.GetFileName(folder);
                ImportType(logger, relative);
            }
        }
        
        private void ImportType(IApplicationLogger logger, string type)
        {
            _records[type] = new Dictionary<string, string>();
            logger.LogMessage("Load " + type);
            foreach (string file in Directory.EnumerateFiles(Path.Combine(_baseFolder, type), "*", SearchOption.AllDirectories))
            {
                _records[type][Path.GetFileName(file)] = File.ReadAllText(file);
            }
        }
        

        private async Task Connect(IApplicationLogger logger, string ip, int port)
        {
            try
            {
                statusWindow.UpdateServerStatus(ConnectionStatus.Status.Connecting, WirdGestartet);
                
                SetLockFileContent();
                
                server = new TcpListener(IPAddress.Parse(ip), port);
                server.Start();
                isRunning = true;

                cancellationTokenSource = new CancellationTokenSource();
                _ = Task.Run(() => AcceptClients(cancellationTokenSource.Token));
                _ = Task.Run(() => LockLoop(cancellationTokenSource.Token));
                
                await Task.Delay(100);
                statusWindow.UpdateServerStatus(ConnectionStatus.Status.Connected, Gestartet);
                logger.LogMessage($"TCP-Server gestartet auf Port {port}");
            }
            catch (Exception ex)
            {
                statusWindow.UpdateServerStatus(ConnectionStatus.Status.Disconnected, Beendet);
                logger.LogMessage($"Fehler beim Starten: {ex.Message}");
                throw;
            }
        }

        public void Stop(IApplicationLogger logger)
        {
            if (isRunning)
            {
                isRunning = false;
                server?.Stop();
                Task.Delay(100).Wait();
                cancellationTokenSource?.Cancel();

                statusWindow.UpdateServerStatus(ConnectionStatus.Status.Disconnected, Beendet);
                logger.LogMessage("TCP-Server gestoppt");
            }
        }

        private async Task AcceptClients(CancellationToken token)
        {
            while (isRunning && !token.IsCancellationRequested)
            {
                try
                {
                    TcpClient client = await server.AcceptTcpClientAsync();
                    Console.WriteLine($"Client verbunden: {client.Client.RemoteEndPoint}");
                    _ = Task.Run(() => HandleClient(client, token), token);
                }
                catch (Exception ex)
                {
                    if (isRunning) Console.WriteLine("Fehler beim Akzeptieren: " + ex.Message);
                }
            }
        }

        private async Task LockLoop(CancellationToken token)
        {
            while (isRunning && !token.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(10000, token);
                    if (isRunning && !token.IsCancellationRequested)
                        SetLockFileContent();
                }
                catch (TaskCanceledException)
                {
                    break;
                }
                catch { }
            }
        }
        
        private string GetJsonString(Dictionary<string, string> records)
        {
            foreach (string key in records.Keys)
            {
                records[key] = records[key].Replace("\n", "").Replace("\r", "");
            }
            return JsonSerializer.Serialize(records, new JsonSerializerOptions { WriteIndented = false });
        }

        private void InitRecords(string type)
        {
            if (!_records.ContainsKey(type))
                _records[type] = new Dictionary<string, string>();
        }
        #endregion

        #region Networking

        private async Task HandleClient(TcpClient client, CancellationToken token)
        {
#if DebugMode
            try
            {
                EndPoint? remoteEndPoint = client.Client.RemoteEndPoint;
#endif
                using (client)
                using (NetworkStream stream = client.GetStream())
                {

                    while (!token.IsCancellationRequested && client.Connected)
                    {
                        string request = await ReadUntilDelimiter(stream, token);

                        if (string.IsNullOrEmpty(request)) break;

#if DebugMode
                        string logLine = request.Replace("\n", "").Replace("\r", "");
                        Console.WriteLine($"[Server] Empfangen von {client.Client.RemoteEndPoint}: {logLine.Substring(0, Math.Min(logLine.Length, 100))}");
#endif
                        string[] parts = request.Split("###");
                        string response = "OK";

                        await _recordsLock.WaitAsync(token);
                        try
                        {
                            switch (parts[0])
                            {
                                case "WriteRecord":
                                {
                                    InitRecords(parts[1]);
                            
                                    if (await WriteRecord(parts[1], parts[2], parts[3]))
                                    {
                                        _records[parts[1]][parts[2]] = parts[3];
                                    }
                                }; break;
                                case "RecordExists" :
                                {
                                    InitRecords(parts[1]);
                                    response = _records[parts[1]].ContainsKey(parts[2]) ? "true" : "false";
                                }; break; 
                                case "GetRecord":
                                {
                                    InitRecords(parts[1]);
                                    response = _records[parts[1]].ContainsKey(parts[2]) ? _records[parts[1]][parts[2]] : null;
                                }; break;
                                case "DeleteRecord":
                                {
                                    InitRecords(parts[1]);

                                    if (await DeleteRecord(parts[1], parts[2]))
                                    {
                                        _records[parts[1]].Remove(parts[2]);
                                    }
                                
                                }; break;
                                case "LoadRecords":
                                {
                                    InitRecords(parts[1]);
                                    Dictionary<string, string> records = new();

                                    if (parts.Length == 3)
                                    {
                                        foreach (string key in _records[parts[1]].Keys)
                                        {
                                            if (key.StartsWith(parts[2] + "_"))
                                            {
                                                records[key] = _records[parts[1]][key];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        records = new Dictionary<string, string>(_records[parts[1]]);
                                    }
                                    response = GetJsonString(records);
                                }; break;
                                case "GetNextId":
                                {
                                    response = (await GetNextId(parts[1])).ToString();
                                }; break;
                                case "SetVersion":
                                {
                                    await SetVersion(parts[1]);
                                }; break;
                                case "GetVersion":
                                {
                                    response = await GetVersion();
                                }; break;
                                case "GetInstances":
                                {
                                    response = JsonSerializer.Serialize(await GetInstances(), new JsonSerializerOptions { WriteIndented = false });
                                } ; break;
                                case "AddInstances":
                                {
                                    await AddInstances(parts[1]);
                                }; break;
                                case "CreateBackup":
                                {
                                    await CreateBackup(parts[1]);
                                }; break;
                                case "RestoreBackup":
                                {
                                    await RestoreBackup(parts[1], parts[2]);
                                }; break;
                            }
                        }
                        finally
                        {
                            _recordsLock.Release();
                        }

                        string data = response + MESSAGE_DELIMITER;
                        byte[] responseBytes = Encoding.UTF8.GetBytes(data);
                        await stream.WriteAsync(responseBytes, 0, responseBytes.Length, token);
                        await stream.FlushAsync(token);
                    }
                }
#if DebugMode
                Console.WriteLine($"[Server] Client getrennt: {remoteEndPoint}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[Server] Fehler bei Client-Kommunikation: {ex.Message} :: {ex.StackTrace}");
            }
#endif
        }

        private string? _baseFolder;

        private const string MESSAGE_DELIMITER = "\r\n";

        private string ip;

        private int port;

        private async Task<string> ReadUntilDelimiter(NetworkStream stream, CancellationToken token)
        {
            StringBuilder messageBuilder = new StringBuilder();
            byte[] buffer = new byte[8192];
            var decoder = Encoding.UTF8.GetDecoder();
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];

            while (!token.IsCancellationRequested)
            {
                int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, token);
                if (bytesRead == 0) break;

                string chunk = new string(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));
                messageBuilder.Append(chunk);

                if (messageBuilder.ToString().EndsWith(MESSAGE_DELIMITER))
                {
                    string fullMessage = messageBuilder.ToString();
                    return fullMessage.Substring(0, fullMessage.Length - MESSAGE_DELIMITER.Length);
                }
            }

            return messageBuilder.ToString();
        }

        #endregion

        private string GetLockFile(string? databasePath = null, string? instance = null )
        {
            return Path.Combine(GetInstanceDir(), "lockfile");
        }

        public void SetLockFileContent()
        {
            File.WriteAllText(GetLockFile(), ip + "\n" + port.ToString() + "\n" + DateTime.Now);
        }

        public Lock? GetLock()
        {
            if (!File.Exists(GetLockFile())) return null;

            string[] lines = File.ReadAllLines(GetLockFile());

            if (lines.Length != 3) return null;

            return new Lock
            {
                IP = lines[0],
                Port = int.Parse(lines[1]),
                LastKeepAlive = DateTime.Parse(lines[2])
            };
        }

        public bool IsLocked()
        {
            Lock? @lock = GetLock();
            
            if(@lock == null) return false;

            return (ip != @lock.IP || port != @lock.Port) && (DateTime.Now - @lock.LastKeepAlive <= TimeSpan.FromSeconds(15));
        }

        

        public static string? GetLocalIPv4()
        {
            string hostName = Dns.GetHostName();
            IPHostEntry host = Dns.GetHostEntry(hostName);

            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                    return ip.ToString();
            }

            return null;
        }
    }
}
