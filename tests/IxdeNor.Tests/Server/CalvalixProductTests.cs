using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace IxdeNor.Tests.Server
{
    public class CalvalixProductTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public CalvalixProductTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FiltersNarrowCollectionsAndFamilies()
        {
            // Before a location every market's families count.
            int id = (int)(await server.Ok("POST", "configurations", ("name", "Filters"), ("language", "en")))["id"];
            var all = (await server.Ok("GET", $"configurations/{id}/collections?pos=&type=")).AsArray();
            var verticalElectric = (await server.Ok("GET", $"configurations/{id}/collections?pos=v&type=e")).AsArray();
            Assert.True(verticalElectric.Count < all.Count);
            Assert.True(verticalElectric.Sum(c => (int)c["family_amount"]) < all.Sum(c => (int)c["family_amount"]));

            var families = (await server.Ok("GET", $"configurations/{id}/collections/4/product-families?pos=v&type=e"))["product_families"].AsArray();
            Assert.NotEmpty(families);
            Assert.All(families, f => Assert.Equal(("v", "e", 4), ((string)f["positioning"], (string)f["type"], (int)f["product_families"])));

            // In Italy the family not sold there ("it": 0) drops out.
            var panels = (await server.Ok("GET", $"configurations/{id}/collections/9/product-families?pos=h&type=w"))["product_families"].AsArray();
            await server.Ok("POST", $"configurations/{id}/location", ("country", "5"), ("region", "501"));
            var italianPanels = (await server.Ok("GET", $"configurations/{id}/collections/9/product-families?pos=h&type=w"))["product_families"].AsArray();
            Assert.Equal(panels.Count(f => (int)f["it"] == 1), italianPanels.Count);
            Assert.True(italianPanels.Count < panels.Count);
        }

        [Fact]
        public async Task RadiatorAddChangeAndDeleteAnswerTheRoom()
        {
            int id = await server.Project(2, 201);
            var room = await server.AddRoom(id);
            int roomId = (int)room["id"], demand = (int)room["heat_demand"];

            // Articles that cover the demand come first, smallest first; the rest after, largest first.
            var powers = (await server.Ok("GET", $"configurations/{id}/product-families/41/rooms/{roomId}/articles")).AsArray().Select(a => (int)a["power"]).ToList();
            var covering = powers.TakeWhile(p => p >= demand).ToList();
            Assert.Equal(covering.OrderBy(p => p), covering);
            Assert.Equal(powers.Skip(covering.Count).OrderByDescending(p => p), powers.Skip(covering.Count));
            Assert.True(covering.Count > 0 && covering.Count < powers.Count, string.Join(",", powers) + " for " + demand);

            var options = await server.Ok("GET", $"configurations/{id}/product-families/41/options");
            Assert.NotEmpty(options["colors"].AsArray());
            Assert.NotEmpty(options["connections"].AsArray());

            var article = (await server.Ok("GET", $"configurations/{id}/product-families/41/rooms/{roomId}/articles"))[0];
            var added = await server.Ok("POST", $"configurations/{id}/rooms/{roomId}/radiators", ("code", (string)article["link"]), ("color", "9016"), ("connection", "0001"), ("power", "1"));
            var radiator = added["radiators"][0];
            Assert.Equal(((int)article["power"], roomId), ((int)radiator["power"], (int)radiator["room_id"]));
            Assert.Equal(new[] { "ACC-B100", "ACC-V101" }, radiator["accessories"].AsArray().Select(a => (string)a["article_number"]));

            int radiatorId = (int)radiator["id"];
            var changed = await server.Ok("PUT", $"configurations/{id}/rooms/{roomId}/radiators/{radiatorId}", ("color", "7016"), ("connection", "0002"));
            Assert.Equal(("7016", "0002"), ((string)changed["radiators"][0]["color_code"], (string)changed["radiators"][0]["connection_code"]));
            Assert.Contains("ACC-V102", changed["radiators"][0]["accessories"].AsArray().Select(a => (string)a["article_number"]));

            var refused = await server.Call("PUT", $"configurations/{id}/rooms/{roomId}/radiators/{radiatorId}", ("color", "CHR"), ("connection", "0002"));
            Assert.Equal("error", (string)refused["status"]);

            var deleted = await server.Ok("DELETE", $"configurations/{id}/rooms/{roomId}/radiators/{radiatorId}");
            Assert.Equal((roomId, 0), ((int)deleted["id"], deleted["radiators"].AsArray().Count));
        }

        [Fact]
        public async Task DuplicateIsAnIndependentCopyWithANewCode()
        {
            int id = await server.Project(1, 102);
            int roomId = (int)(await server.AddRoom(id))["id"];
            await server.Ok("POST", $"configurations/{id}/rooms/{roomId}/radiators", ("code", "CA22-0600-1400"), ("color", "9016"), ("connection", "0003"), ("power", "0"));
            string code = (string)(await server.Ok("GET", "configurations"))[0]["code"];
            Assert.Matches("^[A-Z0-9]{10}$", code);

            // The app sends the code as shown, XXX-XXX-XXXX.
            var found = await server.Ok("GET", "configurations/by-code?code=" + Regex.Replace(code, "^(...)(...)", "$1-$2-"));
            Assert.Equal(id, (int)found["id"]);
            var envelope = await server.Call("POST", "configurations/duplicate", ServerFixture.Json(new JsonObject { ["code"] = code, ["name"] = "Copy" }));
            var copy = envelope["result"];
            Assert.NotEqual(id, (int)copy["id"]);
            Assert.NotEqual(code, (string)copy["code"]);
            Assert.Equal((1, 102, "Copy"), ((int)copy["building"]["country"], (int)copy["building"]["region_city"], (string)copy["name"]));
            var copiedRoom = copy["rooms"][0];
            Assert.NotEqual(roomId, (int)copiedRoom["id"]);
            Assert.Equal("CA22-0600-1400", (string)copiedRoom["radiators"][0]["article_number"]);

            int copyId = (int)copy["id"];
            await server.Ok("DELETE", $"configurations/{copyId}/rooms/{(int)copiedRoom["id"]}/radiators/{(int)copiedRoom["radiators"][0]["id"]}");
            await server.Ok("POST", $"configurations/{copyId}/location", ("country", "7"), ("region", "0"));
            var original = (await server.Ok("GET", $"configurations/{id}/rooms"))[0];
            Assert.Single(original["radiators"].AsArray());
            Assert.Equal((int)copiedRoom["heat_demand"], (int)original["heat_demand"]);

            await server.Ok("POST", $"configurations/{copyId}/share", ("name", "Ann"), ("mail", "ann@example.org"));
            var shares = JsonNode.Parse(await server.Http.GetStringAsync(server.BaseUrl + "/_admin/shares")).AsArray();
            Assert.Contains(shares, s => (string)s["code"] == (string)copy["code"] && (string)s["mail"] == "ann@example.org");
        }
    }
}
