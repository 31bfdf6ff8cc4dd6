// Stand-in for the EspDotNet flashing library: the serial connection to the chip.
using System.IO.Ports;

namespace EspDotNet.Communication;

public class Communicator
{
    private SerialPort? _port;

    public void OpenSerial(string portName, int baudRate)
    {
        _port = new SerialPort(portName, baudRate);
        _port.Open();
    }

    public void Write(byte[] buffer, int count) => _port!.Write(buffer, 0, count);

    public void CloseSerial() => _port?.Close();
}
