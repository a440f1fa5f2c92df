using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace IxdeNor.Tests.Server
{
    /// <summary>
    /// The stand-in server started in-process on a free loopback port.
    /// </summary>
    public sealed class ServerFixture : IAsyncLifetime
    {
        private WebApplication app;

        public string BaseUrl { get; private set; }

        public async Task InitializeAsync()
        {
            (app, BaseUrl) = await StandInServer.StandInServer.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await app.DisposeAsync();
        }
    }
}
