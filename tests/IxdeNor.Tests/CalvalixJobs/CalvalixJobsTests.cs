using System;
using System.Linq;
using System.Reflection;
using IxdeNor.Helpers.CALVALIX;
using Xunit;

namespace IxdeNor.Tests.CalvalixJobs
{
    /// <summary>The configurator's jobs, from Home's card on, as a user runs them on the screen.</summary>
    [Collection("Phone")]
    public class CalvalixJobsTests : CalvalixPhone, IClassFixture<CalvalixServer>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own phone, while
        /// IClassFixture shares one CalvalixServer across the whole class.
        /// </summary>
        public CalvalixJobsTests(CalvalixServer server) : base(server)
        {
        }

        [Fact]
        public void NewProjectThroughLocationHouseAndRooms()
        {
            // Without a prepared project the data folder starts empty, so the start page has
            // nothing to resume.
            Start();
            Open();
            // Nothing to resume yet, so no confirmation; the popup wants a name.
            Assert.DoesNotContain("Resume project", phone.Screen());
            phone.Tap("Start a new project");
            phone.Tap("Start");
            // Start with an empty name is refused; the name is then typed into item 1 of the
            // screen, the popup's entry.
            Alert("Please give the project a name.");
            phone.Type(1, "Ons huis");
            phone.Tap("Start");

            // Location: a country with cities wants one, picked from the searchable list.
            phone.WaitFor("Where is the house?");
            Assert.Equal("Ons huis", Stored(Settings.GetString, Constants.Key_ConfigurationName));
            phone.Tap("Next");
            Alert("No region selected");
            // The city list is searchable: typing "ant" must leave Antwerp and hide Brussels.
            phone.Pick("Netherlands", "Belgium");
            phone.Tap("Select the closest city");
            phone.Type("Search", "ant");
            Assert.DoesNotContain("Brussels", phone.Screen());
            phone.Tap("Antwerp");
            Assert.Contains("Closest city | Antwerp", phone.Screen());
            phone.Tap("Next");

            // House: custom insulation values are checked, the other sections take presets.
            phone.WaitFor("Tell us how the house is insulated");
            // The location is checked on the server, found through the configuration code the app
            // stored, as the ids of the picked country and city.
            var where = Server.Get("configurations/by-code?code=" + Stored(Settings.GetString, Constants.Key_ConfigurationCode));
            Assert.Equal((1, 101), ((int)where["country"], (int)where["region_city"]));
            phone.Tap("Next");
            Alert("Please complete all the fields before you continue.");
            // "Custom values" comes last so that the insulation fields to be filled in are shown.
            foreach (string preset in new[] { "PVC", "Double glazing", "Mechanical extraction", "55/45 °C", "Custom values" })
            {
                phone.Tap(preset);
            }
            // Fields are addressed by their line number counted from the "Wall" line: wall + 2 is
            // the wall thickness (the stored 10 below shows it) and wall + 4 its lambda, here
            // typed with a decimal comma.
            int wall = Item("Wall");
            phone.Type(wall + 2, "1");
            phone.Type(wall + 4, "0,035");
            phone.Tap("Next");
            // A thickness of 1 is refused; it is then changed to 10 and the three further sections
            // at offsets 7, 12 and 17 are filled, after which Next goes on.
            Alert("Invalid value");
            phone.Type(wall + 2, "10");
            foreach (int offset in new[] { 7, 12, 17 })
            {
                phone.Type(wall + offset, "8");
                phone.Type(wall + offset + 2, "0.04");
            }
            phone.Tap("Next");

            // Rooms: a room is refused until complete, then saved with its windows.
            phone.WaitFor("Add a room");
            Assert.Contains("\"ins_wall_thickness\":10", Stored(Settings.GetJson, Constants.Key_BuildingData));
            phone.Tap("Add a room");
            phone.Tap("Save room");
            Alert("Not complete");
            phone.Type("For example: living room", "Woonkamer");
            phone.Pick("Type", "Living room");
            phone.Pick("Space above", "Heated room");
            phone.Pick("Space below", "Ground");
            phone.Type("Surface in m²", "25");
            phone.Type("Height in m", "2,6");
            phone.Type("Length in m", "8");
            // Item("m²", 1) is the second line mentioning m² (after the surface), so the line
            // after it is the first window's area; after "Add a window", the third such line leads
            // to the second window.
            phone.Type(Item("m²", 1) + 1, "3");
            phone.Tap("Add a window");
            phone.Type(Item("m²", 2) + 1, "1.5");
            phone.Tap("Save room");
            phone.WaitFor("Woonkamer");
            var room = Rooms().Single();
            // The heat demand comes from the server; with no radiators yet, the whole demand must
            // show as still needed.
            int demand = (int)room["heat_demand"];
            Assert.True(demand > 0);
            Assert.Equal(new[] { 3f, 1.5f }, new[] { (float)room["surface_window_1"], (float)room["surface_window_2"] });
            Assert.Contains($"Woonkamer | Living room | Heat demand | {demand}", phone.Screen());
            Assert.Contains($"{demand} W still needed to cover the heat demand.", phone.Screen());

            // Edit: a larger room needs more heat.
            phone.Tap("Woonkamer");
            phone.WaitFor("Change room");
            phone.Type("Surface in m²", "30");
            phone.Tap("Save room");
            phone.WaitFor("Add a room");
            int larger = (int)Rooms().Single()["heat_demand"];
            // Raising the surface from 25 to 30 m² must give a strictly larger heat demand, saved
            // on the server and shown on the list.
            Assert.True(larger > demand);
            Assert.Contains($"Heat demand | {larger}", phone.Screen());

            // Delete, from the room's page.
            phone.Tap("Woonkamer");
            phone.Tap("calvalix_rubbish.png");
            // The rubbish icon asks for confirmation, answered with "Delete"; only then is the
            // room removed on the server.
            Alert("Delete room", "Delete");
            phone.WaitFor("Add a room");
            Assert.DoesNotContain("Woonkamer", phone.Screen());
            Assert.Empty(Rooms());
        }

        [Fact]
        public void AddAProductToARoomThenChangeAndDeleteIt()
        {
            // Prepared and stored: the kitchen project from CalvalixPhone is on the server and in
            // the phone's settings, so the tabs can be resumed.
            Start(prepared: true);
            Open(resume: true);
            phone.Tap("Rooms");
            phone.WaitFor("Keuken | Kitchen");
            int demand = (int)Rooms().Single()["heat_demand"];
            phone.Tap("Add a product");

            // Collections, filtered by position and type.
            phone.WaitFor("Select collections");
            // Brisa is listed for the vertical position but filtered out for the horizontal one.
            phone.Tap("Vertical");
            Assert.Contains("Brisa", phone.Screen());
            phone.Tap("Horizontal");
            Assert.DoesNotContain("Brisa", phone.Screen());
            phone.Tap("Aurel");
            phone.Tap("Aurel Horizontal");

            // Dimensions: those that cover the demand first, the smallest of them on top.
            phone.WaitFor("Select the dimensions");
            Assert.Contains($"{demand} W still needed", phone.Screen());
            int first = Item("Height | Width | Power") + 1;
            // Reads the power of the first dimension line from its last column; for an
            // illustrative line "  7. 600 | 1000 | 1512 W" the text after the last bar is "1512 W"
            // and its first word gives 1512.
            var power = int.Parse(phone.Screen().Split('\n').First(l => l.StartsWith($"{first,3}. ")).Split('|').Last().Trim().Split(' ')[0]);
            Assert.True(power >= demand);
            phone.Tap(first);

            // Options: a colour and a connection.
            phone.WaitFor("Select the options");
            // The colour is tapped by its image name and the connection by its line number after
            // the "No image" line; the first connection is stored as code 0002 and the second,
            // used below, as 0003.
            phone.Tap("color-9005.png");
            phone.Tap(Item("No image") + 1);
            phone.Tap("Add a product");
            phone.WaitFor("The heat demand of this room is covered.");
            // The radiator is read back from the server to learn the codes, description and power
            // the app saved.
            var radiator = Rooms().Single()["radiators"].AsArray().Single();
            Assert.Equal(("9005", "0002"), ((string)radiator["color_code"], (string)radiator["connection_code"]));
            string name = (string)radiator["description"];
            Assert.Contains($"{name} | {(int)radiator["power"]}", phone.Screen());

            phone.Tap("Show accessories");
            phone.WaitFor("Article number");
            // Every accessory the server holds for the radiator must be listed on the accessories
            // page by its article number.
            foreach (var accessory in radiator["accessories"].AsArray())
            {
                Assert.Contains((string)accessory["article_number"], phone.Screen());
            }
            phone.Back();

            // Tapping the radiator changes its colour and connection.
            phone.Tap(name);
            phone.WaitFor("Change product");
            phone.Tap("color-7016.png");
            phone.Tap(Item("No image") + 2);
            phone.Tap("Change product");
            phone.WaitFor("Add a room");
            radiator = Rooms().Single()["radiators"].AsArray().Single();
            Assert.Equal(("7016", "0003"), ((string)radiator["color_code"], (string)radiator["connection_code"]));

            // ... or deletes it.
            phone.Tap(name);
            phone.Tap("calvalix_rubbish.png");
            Alert("Delete radiator");
            // With the only radiator deleted, the room's full demand is needed again.
            phone.WaitFor($"{demand} W still needed");
            Assert.Empty(Rooms().Single()["radiators"].AsArray());
        }

        [Fact]
        public void EnterACodeThenResumeAndGoHome()
        {
            // A project shared from another phone: this one has nothing stored.
            Start(prepared: true, stored: false);
            int original = ConfigId;
            Open();
            phone.Tap("Enter a project code");
            // A code cut to nine characters plus a dash is refused by the app itself; a
            // well-formed but unknown code reaches the server and gives an error; the lowercase
            // form of the real code is accepted.
            phone.Type("CodeEntry", Code.Substring(0, 9) + "-");
            phone.Tap("Open project");
            Alert("Invalid code");
            phone.Type("CodeEntry", "AAAAAAAAAA");
            phone.Tap("Open project");
            Alert("Error");
            phone.Type("CodeEntry", Code.ToLowerInvariant());
            phone.Tap("Open project");

            // A copy under its own id and code, opened on its location.
            phone.WaitFor("Where is the house?");
            // The prepared project's location comes up on the location page.
            Assert.Contains("City | Rotterdam", phone.Screen());
            int copy = Stored(Settings.GetInt, Constants.Key_ConfigurationId);
            // Opening by code makes a copy with a new id and code, which the phone stores in place
            // of the original.
            Assert.NotEqual(original, copy);
            Assert.NotEqual(Code, Stored(Settings.GetString, Constants.Key_ConfigurationCode));
            phone.Tap("Rooms");
            phone.WaitFor("Keuken | Kitchen");
            // The copy's rooms are read from the server by the copy's id, not the stored one.
            Assert.Equal("Keuken", (string)Rooms(copy).Single()["name"]);

            // The home icon leads to the start page, which now offers to resume.
            phone.Tap("calvalix_icon_back.png");
            phone.Tap("Resume project");
            phone.WaitFor("Keuken | Kitchen");
            // Only the rooms panel shown listens for room changes, not that of the tabs before.
            var listeners = phone.Run(() => (Delegate)typeof(App).GetField("CALVALIXOnRoomsChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(App));
            Assert.Single(listeners.GetInvocationList());
            phone.Tap("calvalix_icon_back.png");

            // A new project would replace it: asked first.
            phone.Tap("Start a new project");
            // Cancel keeps the current project, both for a new project and for entering a code.
            Alert("Start a new project", "Cancel");
            phone.Tap("Enter a project code");
            Alert("Open another project", "Cancel");

            phone.Tap("Home");
            phone.WaitFor("PRODUCT CONFIGURATOR");
            // Home leaves a navigation stack of a single page.
            Assert.Equal(1, phone.Run(() => App.MainPage.Navigation.NavigationStack.Count));
        }

        [Fact]
        public void ShareTheProjectAndFindADealer()
        {
            Start(prepared: true);
            Open(resume: true);
            phone.Tap("Rooms");
            phone.Tap("Find a dealer");
            // The dealer locator is opened on the website URL that the fixture set, under the
            // Dutch path.
            Assert.Equal(Server.Url + "/nl/dealer-locator", phone.OpenedUris.Last());

            phone.Tap("Share project");
            phone.Tap("Send to me");
            Alert("");
            int name = Item("Name") + 1;
            phone.Type(name, "Jan");
            phone.Type(name + 2, "jan@example");
            phone.Tap("Send to me");
            // "jan@example" has no dot in its domain, so the app shows the message and sends
            // nothing until it is corrected.
            Assert.Contains("Please enter a valid e-mail address.", phone.Screen());
            phone.Answer("OK");
            phone.Type(name + 2, "jan@example.nl");
            phone.Tap("Send to me");
            Alert("Project sent");
            var share = Server.Shares().AsArray().Last();
            Assert.Equal((Code, "Jan", "jan@example.nl"), ((string)share["code"], (string)share["name"], (string)share["mail"]));

            phone.Tap("Privacy policy");
            Assert.StartsWith("https://", phone.OpenedUris.Last());

            // Name and e-mail are remembered for the next share.
            phone.Tap("calvalix_icon_back.png");
            phone.Tap("Share project");
            // The remembered values appear quoted in the reopened form's entries.
            Assert.Contains("\"jan@example.nl\"", phone.Screen());
            Assert.Contains("\"Jan\"", phone.Screen());
        }
    }
}
