using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Platform;
using Microsoft.AspNetCore.Builder;
using Xamarin.Essentials;
using Xunit;

namespace IxdeNor.Tests.CalvalixJobs
{
    /// <summary>
    /// The stand-in server in-process, named by CALVALIX_API_URL and IXDENOR_WEBSITE_URL while the
    /// class runs, with a plain client for preparing projects and reading what the app sent.
    /// </summary>
    public sealed class CalvalixServer : IAsyncLifetime
    {
        /// <summary>
        /// Read when the fixture is built, before InitializeAsync overwrites them; DisposeAsync
        /// writes them back, and a null value deletes the variable again.
        /// </summary>
        readonly string savedApi = Environment.GetEnvironmentVariable("CALVALIX_API_URL");
        readonly string savedWebsite = Environment.GetEnvironmentVariable("IXDENOR_WEBSITE_URL");
        WebApplication server;
        string token;

        public string Url { get; private set; }
        public HttpClient Http { get; private set; }

        public async Task InitializeAsync()
        {
            string url;
            (server, url) = await StandInServer.StandInServer.StartAsync();
            Url = url;
            // The trailing slash keeps relative paths such as "login" under /calvalix/ instead of
            // replacing the last path segment.
            Http = new HttpClient { BaseAddress = new Uri(url + "/calvalix/") };
            Environment.SetEnvironmentVariable("CALVALIX_API_URL", url + "/calvalix/");
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", url);
        }

        public async Task DisposeAsync()
        {
            Environment.SetEnvironmentVariable("CALVALIX_API_URL", savedApi);
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", savedWebsite);
            Http.Dispose();
            await server.DisposeAsync();
        }

        /// <summary>The result of a CALVALIX call (form-encoded); fails on an error answer.</summary>
        public async Task<JsonNode> Call(string method, string path, params (string Key, string Value)[] form)
        {
            // Logs in on the first call that is not itself the login and keeps the token for later
            // calls; the login call is sent with an empty token, which also stops the recursion.
            if (token == null && path != "login")
            {
                token = (string)(await Call("POST", "login", ("email", Constants.ApiUser), ("password", Constants.ApiPassword), ("language", "nl")))["token"];
            }
            // The token goes into the query string: "configurations/by-code?code=X" becomes
            // "configurations/by-code?code=X&token=T", a path without a query gets "?token=T".
            var request = new HttpRequestMessage(new HttpMethod(method), path + (path.Contains('?') ? "&" : "?") + "token=" + token);
            if (form.Length > 0)
            {
                request.Content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Key, f.Value)));
            }
            using var response = await Http.SendAsync(request);
            var envelope = JsonNode.Parse(await response.Content.ReadAsStringAsync());
            // Any status other than "ok" fails the test, with the whole envelope as the message.
            Assert.True((string)envelope["status"] == "ok", envelope.ToJsonString());
            return envelope["result"];
        }

        /// <summary>
        /// Blocks on the async call so it can be used from the synchronous tests.
        /// </summary>
        public JsonNode Get(string path) => Call("GET", path).GetAwaiter().GetResult();

        /// <summary>
        /// An absolute URL, so BaseAddress and the token are not used.
        /// </summary>
        public JsonNode Shares() => JsonNode.Parse(Http.GetStringAsync(Url + "/_admin/shares").GetAwaiter().GetResult());
    }

    /// <summary>
    /// A phone (iOS, Dutch, so Home offers the configurator in the app) with a fresh data folder,
    /// optionally holding a project made earlier: Rotterdam, a preset house and a kitchen.
    /// </summary>
    public abstract class CalvalixPhone : IDisposable
    {
        protected readonly CalvalixServer Server;
        protected Phone phone;
        protected int ConfigId;
        protected string Code;

        protected CalvalixPhone(CalvalixServer server)
        {
            Server = server;
        }

        public void Dispose()
        {
            phone?.Dispose();
        }

        protected App App => (App)phone.App;

        /// <summary>
        /// Starts the app; with a prepared project it is on the server and (stored) on the phone.
        /// </summary>
        protected Phone Start(bool prepared = false, bool stored = true, bool building = true)
        {
            // A new folder for each start so preferences from one test never reach another.
            var folder = Path.Combine(Path.GetTempPath(), "ixdenor-calvalix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Set before Prepare stores any setting and before the app starts.
            Preferences.Folder = folder;
            if (prepared)
            {
                Prepare(stored, building).GetAwaiter().GetResult();
            }
            // A new process on a real phone: the tab index is static.
            TabManager.ResetTabs();
            // An iOS phone with a Dutch culture; waits give up after 10 seconds.
            phone = Phone.Start(() => new App(), new PhoneOptions
            {
                DataFolder = folder,
                Output = null,
                RuntimePlatform = "iOS",
                SystemCulture = "nl-NL",
                Timeout = TimeSpan.FromSeconds(10),
            });
            return phone;
        }

        async Task Prepare(bool stored, bool withBuilding)
        {
            // A login of its own, so its token and options can be stored as the app would store
            // them.
            var login = await Server.Call("POST", "login", ("email", Constants.ApiUser), ("password", Constants.ApiPassword), ("language", "nl"));
            var configuration = await Server.Call("POST", "configurations", ("name", "Rijtjeshuis"), ("language", "nl"));
            ConfigId = (int)configuration["id"];
            Code = (string)configuration["code"];
            string path = "configurations/" + ConfigId + "/";
            // This location is the one the jobs expect to show as Rotterdam.
            await Server.Call("POST", path + "location", ("country", "2"), ("region", "205"));
            JsonNode building = null, room = null;
            if (withBuilding)
            {
                // An insulation preset with the custom thickness and lambda values left at zero.
                building = await Server.Call("POST", path + "building", ("insulation", "3"), ("ins_wall_thickness", "0"), ("ins_wall_lambda", "0"),
                    ("ins_vbg_thickness", "0"), ("ins_vbg_lambda", "0"), ("ins_vbk_thickness", "0"), ("ins_vbk_lambda", "0"), ("ins_roof_thickness", "0"),
                    ("ins_roof_lambda", "0"), ("windows_frame", "2"), ("windows_frame_uf", "0"), ("windows_glass", "2"), ("windows_glass_ug", "0"),
                    ("ventilation", "1"), ("heating_regime", "2"), ("departure_temperature", "70"), ("return_temperature", "55"));
                // A kitchen with a single window of 2 m², the room the resumed tests list as
                // "Keuken".
                room = await Server.Call("POST", path + "rooms", ("name", "Keuken"), ("room_type", "2"), ("above_room", "1"), ("below_room", "4"),
                    ("surface", "12"), ("height", "2.5"), ("length_outside_wall", "4"), ("windows", "1"), ("surface_window_1", "2"));
            }
            // Without storing, the project lives only on the server and is reached by its code.
            if (!stored)
            {
                return;
            }
            Settings.Set((string)login["token"], Constants.Key_Token);
            Settings.SetJson(login["options"].ToJsonString(), Constants.Key_MetaOptions);
            Settings.Set(ConfigId, Constants.Key_ConfigurationId);
            Settings.Set(Code, Constants.Key_ConfigurationCode);
            Settings.Set("Rijtjeshuis", Constants.Key_ConfigurationName);
            Settings.Set(2, Constants.Key_SelectedCountry);
            Settings.Set(205, Constants.Key_SelectedRegion);
            if (withBuilding)
            {
                Settings.SetJson(building.ToJsonString(), Constants.Key_BuildingData);
                // Rooms are stored under "rooms", the shape RoomsData serialises to.
                Settings.SetJson(new JsonObject { ["rooms"] = new JsonArray(room.DeepClone()) }.ToJsonString(), Constants.KeyRoomsDatas);
            }
        }

        /// <summary>From Home to the configurator's start page, then (when stored) on to the tabs.</summary>
        protected void Open(bool resume = false)
        {
            phone.Tap("PRODUCT CONFIGURATOR");
            phone.WaitFor("Start a new project");
            if (resume)
            {
                phone.Tap("Resume project");
                phone.WaitFor("Where is the house?");
            }
        }

        /// <summary>The number of the (skip + 1)-th line of the screen that contains the text.</summary>
        protected int Item(string text, int skip = 0)
        {
            // Numbered lines look like " 12. text"; the matches in screen order are skipped by
            // skip and the next number is returned. Example: with "4. Surface in m²" and "9.
            // Window 1 m²", Item("m²", 1) gives 9. First throws when no line matches.
            return phone.Screen().Split('\n').Select(l => Regex.Match(l, @"^\s*(\d+)\. (.*)$")).Where(m => m.Success && m.Groups[2].Value.Contains(text))
                .Select(m => int.Parse(m.Groups[1].Value)).Skip(skip).First();
        }

        /// <summary>Waits for an alert with the title, and closes it.</summary>
        protected void Alert(string title, string button = "OK")
        {
            // An open alert appears in the screen text as a line "-- alert: title --".
            phone.WaitFor("-- alert: " + title + " --");
            phone.Answer(button);
        }

        /// <summary>
        /// Reads a setting by running the getter through phone.Run, like the other reads of app
        /// state in these tests.
        /// </summary>
        protected T Stored<T>(Func<string, T> get, string key) => phone.Run(() => get(key));

        /// <summary>
        /// A configId of 0 means the project id the phone has stored.
        /// </summary>
        protected JsonArray Rooms(int configId = 0) => Server.Get("configurations/" + (configId == 0 ? Stored(Settings.GetInt, Constants.Key_ConfigurationId) : configId) + "/rooms").AsArray();
    }
}
