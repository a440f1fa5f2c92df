using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using IxdeNor.StandInServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace IxdeNor.Tests.Server
{
    /// <summary>
    /// The stand-in server started in-process on a free loopback port, with a logged-in CALVALIX
    /// client.
    /// </summary>
    public sealed class ServerFixture : IAsyncLifetime
    {
        private WebApplication app;

        public string BaseUrl { get; private set; }
        public HttpClient Http { get; private set; }
        public string Token { get; private set; }

        public async Task InitializeAsync()
        {
            (app, BaseUrl) = await StandInServer.StandInServer.StartAsync();
            Http = new HttpClient { BaseAddress = new Uri(BaseUrl + "/calvalix/") };
            await Login();
        }

        public async Task Login()
        {
            Token = (string)(await Ok("POST", "login", ("email", StandInServer.Calvalix.ApiUser), ("password", StandInServer.Calvalix.ApiPassword), ("language", "en")))["token"];
        }

        public async Task DisposeAsync()
        {
            Http.Dispose();
            await app.DisposeAsync();
        }

        /// <summary>
        /// Sends a form (or, for a JsonObject, JSON) to a CALVALIX path with the token, and gives
        /// the whole envelope.
        /// </summary>
        public async Task<JsonNode> Call(string method, string path, params (string Key, string Value)[] form)
        {
            return await Call(method, path, form.Length == 0 ? null : new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Key, f.Value))));
        }

        public async Task<JsonNode> Call(string method, string path, HttpContent content)
        {
            string url = path + (path.Contains('?') ? "&" : "?") + "token=" + Token;
            using var response = await Http.SendAsync(new HttpRequestMessage(new HttpMethod(method), url) { Content = content });
            return JsonNode.Parse(await response.Content.ReadAsStringAsync());
        }

        public async Task<JsonNode> Ok(string method, string path, params (string Key, string Value)[] form)
        {
            var envelope = await Call(method, path, form);
            Assert.True((string)envelope["status"] == "ok", envelope.ToJsonString());
            return envelope["result"];
        }

        public static HttpContent Json(JsonNode body)
        {
            return new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// A new configuration with a location and a building (the insulation, glazing and
        /// ventilation keys given; frame 2, regime 2).
        /// </summary>
        public async Task<int> Project(int country, int region, int insulation = 3, int glass = 3, int ventilation = 2)
        {
            int id = (int)(await Ok("POST", "configurations", ("name", "Test house"), ("language", "en")))["id"];
            await Ok("POST", $"configurations/{id}/location", ("country", country.ToString()), ("region", region.ToString()));
            await Building(id, insulation, glass, ventilation);
            return id;
        }

        public Task<JsonNode> Building(int id, int insulation, int glass, int ventilation, params (string, string)[] custom)
        {
            var form = new List<(string, string)> { ("insulation", insulation.ToString()), ("windows_frame", "2"), ("windows_glass", glass.ToString()), ("ventilation", ventilation.ToString()), ("heating_regime", "2") };
            return Ok("POST", $"configurations/{id}/building", form.Concat(custom).ToArray());
        }

        public Task<JsonNode> AddRoom(int id, string name = "Living")
        {
            return Ok("POST", $"configurations/{id}/rooms", ("name", name), ("room_type", "1"), ("above_room", "2"), ("below_room", "4"),
                ("surface", "24.5"), ("height", "2.6"), ("length_outside_wall", "6"), ("windows", "2"), ("surface_window_1", "2.4"), ("surface_window_2", "1.5"));
        }
    }
}
