/*
 * Declares an asynchronous upgrade step that receives the UpdateWindow it runs in.
 */
using Shared;
using Shared.Database;
using System.Text.Json;

namespace Updater.Upgrades
{
    public interface IUpgrade
    {
        public Task Upgrade(UpdateWindow updateWindow);
    }

}
