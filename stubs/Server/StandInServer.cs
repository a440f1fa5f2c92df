// Stand-in for the two remote servers the app talks to: the website API under /{lang}/eua/...
// (Services/ApiService.cs) and the CALVALIX API under /calvalix/ (Services/CALVALIX/ApiService.cs).
// Written from the app's calls; PATHS.md lists the paths and the settings that point the app here.
// The catalogue comes from catalogue.json beside the program; all else is kept in memory, and the
// CALVALIX state also in the file that the setting IXDENOR_SERVER_STATE names, if it is set.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace IxdeNor.StandInServer
{
    public static class StandInServer
    {
        /// <summary>
        /// Builds the server; args are the usual host arguments (--urls http://127.0.0.1:PORT).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            var catalogue = Catalogue.Load(Path.Combine(AppContext.BaseDirectory, "catalogue.json"));
            new Website(catalogue.Website).Map(app);
            new Calvalix(catalogue.Calvalix, Environment.GetEnvironmentVariable("IXDENOR_SERVER_STATE")).Map(app);
            return app;
        }

        /// <summary>
        /// Starts the server on a free loopback port and gives its base address, e.g.
        /// "http://127.0.0.1:41234" (no trailing slash).
        /// </summary>
        public static async Task<(WebApplication App, string BaseUrl)> StartAsync()
        {
            var app = Build(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return (app, address.TrimEnd('/'));
        }

        /// <summary>
        /// The scheme and host the request came to, so links point back at this server.
        /// </summary>
        internal static string Origin(HttpContext context)
        {
            return context.Request.Scheme + "://" + context.Request.Host;
        }

        internal static string ImageUrl(HttpContext context, string name)
        {
            return Origin(context) + "/files/images/" + name + ".png";
        }
    }
}
