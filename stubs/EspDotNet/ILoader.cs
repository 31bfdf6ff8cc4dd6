// Stand-in for the EspDotNet flashing library: the loader running on the chip after the bootloader starts.
using EspDotNet.Communication;

namespace EspDotNet.Loaders;

public interface ILoader
{
    Communicator Communicator { get; }
}

public class SerialLoader(Communicator communicator) : ILoader
{
    public Communicator Communicator { get; } = communicator;
}
