using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace IxdeNor.Tests.Server
{
    /// <summary>
    /// The website the app talks to: the stand-in server in-process on a free loopback port,
    /// named by IXDENOR_WEBSITE_URL while the class runs.
    /// </summary>
    public sealed class ServerFixture : IAsyncLifetime
    {
        readonly string saved = Environment.GetEnvironmentVariable("IXDENOR_WEBSITE_URL");
        private WebApplication app;

        public string BaseUrl { get; private set; }

        public async Task InitializeAsync()
        {
            (app, BaseUrl) = await StandInServer.StandInServer.StartAsync();
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", BaseUrl);
        }

        public async Task DisposeAsync()
        {
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", saved);
            await app.DisposeAsync();
        }
    }
}
