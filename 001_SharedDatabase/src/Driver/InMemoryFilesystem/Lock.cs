/*
 * Lock data. Init reads IP and Port from it when the lock stays held.
 */
using System;

namespace Shared.Database.Driver.InMemoryFilesystem
{
    public class Lock
    {
        public string IP { get; set; }
        public int Port { get; set; }
        public DateTime LastKeepAlive { get; set; }
    }
}
