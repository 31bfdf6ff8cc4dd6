/*
 * Keeps one TCP connection to the record server and turns each request into a single
 * request/response exchange. Start builds the shared instance and awaits Connect, which retries
 * the connection. SendMessage then writes one CRLF-terminated UTF-8 message and reads until the
 * reply ends with CRLF. A semaphore lets only one exchange use the stream at a time, so replies
 * are not mixed up. Any send or read failure goes through ClearConnection, which marks the client
 * disconnected and updates the status window. After that, SendMessage on this instance returns
 * null.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Shared.Views.ApplicationLoader;

namespace Shared.Database.Driver.InMemoryFilesystem
{
    public class Client
    {
        /// <summary>
        /// Each Start call replaces this with a new client.
        /// </summary>
        private static Client? _instance;
        private TcpClient? _client;
        private NetworkStream? _stream;
        private CancellationTokenSource? _cancellationTokenSource;


        /// <summary>
        /// Gate checked by SendMessage, ClearConnection and Disconnect. It is set only after a
        /// successful connect.
        /// </summary>
        private bool _isConnected = false;

        /// <summary>
        /// An initial and maximum count of 1 makes this an async mutex around the write-then-read
        /// pair.
        /// </summary>
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private ConnectionStatus? _statusWindow;

        private readonly string _serverAddress;
        private readonly int _port;
        /// <summary>
        /// Frames both directions: it is appended to each request and stripped from each reply.
        /// </summary>
        private const string MESSAGE_DELIMITER = "\r\n";

        /// <summary>
        /// Texts shown in the client row of the status window.
        /// </summary>
        const string NichtVerbunden = "Nicht verbunden";
        const string StarteVerbindung = "Starte Verbindung";
        const string Verbunden = "Verbunden";
        const string Getrennt = "Getrennt";

        private Client(string serverAddress, int port)
        {
            _serverAddress = serverAddress;
            _port = port;
        }

        /// <summary>
        /// If every connect attempt fails, the exception from Connect propagates to the caller, so
        /// no client is returned. The static field is still set to the new, unconnected instance.
        /// </summary>
        public static async Task<Client> Start(IApplicationLogger logger, string serverAddress, int port)
        {
            _instance = new Client(serverAddress, port);
            _instance._statusWindow = ConnectionStatus.GetInstance();
            _instance._statusWindow.UpdateClientStatus(ConnectionStatus.Status.Disconnected, NichtVerbunden);

            await _instance.Connect(logger);

            return _instance;
        }

        private async Task Connect(IApplicationLogger logger)
        {
            _instance._statusWindow.UpdateClientStatus(ConnectionStatus.Status.Connecting, StarteVerbindung);
            // Server-Adresse prüfen
            if (string.IsNullOrWhiteSpace(_serverAddress))
            {
                logger.LogMessage("Server-Adresse fehlt");
                throw new Exception("Server-Adresse fehlt");
            }

            // Ten attempts with 500 ms between them. Attempts 1 to 9 each wait before the next,
            // which gives 9 × 500 = 4500 ms of waiting in total. The tenth failure is rethrown.
            const int maxRetries = 10;
            const int retryDelay = 500;

            for (int retry = 0; retry < maxRetries; retry++)
            {
                try
                {
                    _client = new TcpClient();
                    await _client.ConnectAsync(_serverAddress, _port);
                    _stream = _client.GetStream();
                    _isConnected = true;
                    // A new token source is made per connection. ReadUntilDelimiter reads with its
                    // token, and ClearConnection cancels it.
                    _cancellationTokenSource = new CancellationTokenSource();


                    _statusWindow.UpdateClientStatus(ConnectionStatus.Status.Connected, Verbunden);
                    logger.LogMessage($"Verbunden mit Server {_serverAddress}:{_port}");
                    break;
                }
                catch (Exception e)
                {
                    _client?.Close();
                    if (retry < maxRetries - 1)
                    {
                        logger.LogMessage($"Verbindungsversuch {retry + 1}/{maxRetries} fehlgeschlagen, erneuter Versuch...");
                        await Task.Delay(retryDelay);
                        continue;
                    }
                    logger.LogMessage($"Verbindungsfehler nach {maxRetries} Versuchen: {e.Message}");
                    _statusWindow.UpdateClientStatus(ConnectionStatus.Status.Disconnected, Getrennt);
                    ClearConnection();
                    // A bare throw rethrows the last connect failure with its original stack
                    // trace.
                    throw;
                }
            }
        }

        public async Task<string?> SendMessage(string message)
        {
            // Returns null without touching the stream when not connected or when the message is
            // blank. Callers that compare the result with "OK" or "true" then get false.
            if (!_isConnected || string.IsNullOrWhiteSpace(message))
            {
                return null;
            }

            // The lock is held across both the write and the read, so the reply that is read
            // belongs to this request.
            await _sendLock.WaitAsync();
            try
            {
                // Füge Trennzeichen hinzu
                var messageWithDelimiter = message + MESSAGE_DELIMITER;
                var data = Encoding.UTF8.GetBytes(messageWithDelimiter);
                await _stream!.WriteAsync(data, 0, data.Length);
                await _stream.FlushAsync();
                // The console log drops line breaks and cuts to 50 characters; a 120-character
                // message logs only its first 50.
                var singleLineMessage = message.Replace("\n", "").Replace("\r", "");
                Console.WriteLine($"[Client] Gesendet: {singleLineMessage.Substring(0, Math.Min(singleLineMessage.Length, 50))}");

                // Warte auf Antwort mit Trennzeichen
                return await ReadUntilDelimiter();
            }
            catch (Exception e)
            {
                // Any IO or cancellation error drops the connection, so later calls on this
                // instance return null.
                Console.WriteLine($"[Client] Sendefehler: {e.Message}");
                ClearConnection();
                return null;
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>
        /// Appends UTF-8 text decoded from reads of up to 8192 bytes, a character split between two
        /// reads decoded whole, until the collected text ends with CRLF, then returns it without
        /// the CRLF. If the server closes the stream first (a read returns 0), the text gathered so
        /// far is returned as it is.
        /// </summary>
        private async Task<string> ReadUntilDelimiter()
        {
            var responseBuilder = new StringBuilder();
            var buffer = new byte[8192];
            var decoder = Encoding.UTF8.GetDecoder();
            var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];

            while (true)
            {
                var bytesRead = await _stream!.ReadAsync(buffer, 0, buffer.Length, _cancellationTokenSource!.Token);
                if (bytesRead == 0) return responseBuilder.ToString();

                var chunk = new string(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));
                responseBuilder.Append(chunk);

                // Prüfe auf Trennzeichen am Ende der Nachricht
                var currentResponse = responseBuilder.ToString();
                if (currentResponse.EndsWith(MESSAGE_DELIMITER))
                {
                    break;
                }
            }

            var result = responseBuilder.ToString();
            // Entferne das Trennzeichen vom Ergebnis
            return result.Substring(0, result.Length - MESSAGE_DELIMITER.Length);
        }

        /// <summary>
        /// Runs at most once per connection, because the _isConnected check makes repeat calls do
        /// nothing. Cancel signals any pending ReadAsync before the stream and socket are closed.
        /// </summary>
        private void ClearConnection()
        {
            if (_isConnected)
            {
                _isConnected = false;
                _cancellationTokenSource?.Cancel();
                _stream?.Close();
                _client?.Close();
                _statusWindow.UpdateClientStatus(ConnectionStatus.Status.Disconnected, Getrennt);
            }
        }

        /// <summary>
        /// Logs only when a connection was open; otherwise it does nothing.
        /// </summary>
        public void Disconnect(IApplicationLogger logger)
        {
            if (_isConnected)
            {
                ClearConnection();
                logger.LogMessage("[Client] Verbindung getrennt");
            }
        }
    }
}
