// Stand-in for the EspDotNet flashing library: only the members ESP_Flasher calls.
// It opens the real serial port and writes the firmware bytes through it; the ESP ROM protocol is not rebuilt.
using System.IO;
using EspDotNet.Communication;
using EspDotNet.Loaders;

namespace EspDotNet;

public enum ChipTypes
{
    ESP32_S3_Native_JTAG
}

public class ESPToolbox
{
    public Communicator CreateCommunicator() => new Communicator();

    public Task<ILoader> StartBootloaderAsync(Communicator communicator) => Task.FromResult<ILoader>(new SerialLoader(communicator));

    public UploadFlashTool CreateUploadFlashTool(ILoader loader, ChipTypes chipType) => new UploadFlashTool(loader);
}

public class UploadFlashTool(ILoader loader)
{
    public async Task UploadAsync(Stream firmware)
    {
        var block = new byte[4096];
        int read;
        while ((read = await firmware.ReadAsync(block)) > 0)
            loader.Communicator.Write(block, read);
    }
}
