using System.Linq;
using System.Threading.Tasks;
using IxdeNor.Models.CALVALIX;
using Newtonsoft.Json;
using Xunit;

namespace IxdeNor.Tests.Server
{
    public class CalvalixServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public CalvalixServerTests(ServerFixture server)
        {
            this.server = server;
        }

        private async Task<int> Demand(int id)
        {
            return (int)(await server.Ok("GET", $"configurations/{id}/rooms"))[0]["heat_demand"];
        }

        [Fact]
        public async Task HeatDemandRisesWithAWorseBuildingAndAColderRegion()
        {
            // Italy, Naples; very well insulated, triple glazing, heat recovery.
            int id = await server.Project(5, 503, insulation: 4, glass: 4, ventilation: 3);
            int good = (int)(await server.AddRoom(id))["heat_demand"];
            Assert.True(good > 0);

            var building = await server.Building(id, 1, 1, 1);
            Assert.Equal(5.8, (double)building["windows_glass_ug"]);
            int poor = await Demand(id);
            Assert.True(poor > 2 * good, $"{poor} vs {good}");

            // Germany, Munich.
            await server.Ok("POST", $"configurations/{id}/location", ("country", "4"), ("region", "405"));
            int cold = await Demand(id);
            Assert.True(cold > poor, $"{cold} vs {poor}");

            // Custom values (the last insulation entry): thick insulation everywhere.
            var custom = await server.Building(id, 5, 1, 1, ("ins_wall_thickness", "30"), ("ins_wall_lambda", "0.02"), ("ins_vbg_thickness", "30"),
                ("ins_vbg_lambda", "0.02"), ("ins_vbk_thickness", "30"), ("ins_vbk_lambda", "0.02"), ("ins_roof_thickness", "30"), ("ins_roof_lambda", "0.02"));
            Assert.Equal(0.02, (double)custom["ins_roof_lambda"]);
            Assert.True(await Demand(id) < cold);
        }

        [Fact]
        public async Task LoginGivesTheOptionListsInTheOrderTheAppReads()
        {
            var envelope = await server.Call("POST", "login", ("email", "someone@else"), ("password", "x"));
            Assert.Equal("error", (string)envelope["status"]);

            var result = await server.Ok("POST", "login", ("email", StandInServer.Calvalix.ApiUser), ("password", StandInServer.Calvalix.ApiPassword), ("language", "nl"));
            var meta = JsonConvert.DeserializeObject<Meta>(result["options"].ToJsonString());
            // LocationViewModel reads picker index 1 as the Netherlands and 2 as Belgium.
            Assert.Equal(new[] { 2, 1 }, meta.Building.Countries.Skip(1).Take(2).Select(c => c.Key));
            Assert.Equal(new[] { 1, 2, 3, 4 }, meta.Building.HeatingRegime.Take(4).Select(h => h.Key));
            Assert.Equal("Custom values", meta.Building.Insulations.Last().Value);
            Assert.Equal("Custom values", meta.Building.WindowGlazings.Last().Value);
            Assert.NotEmpty(meta.Room.BelowRooms);
        }

        [Fact]
        public async Task BadOrExpiredTokensGetTheErrorEnvelope()
        {
            using var response = await server.Http.GetAsync("meta?lang=en&token=nonsense");
            Assert.Equal("{\"status\":\"error\",\"result\":\"invalid token\"}", await response.Content.ReadAsStringAsync());

            await server.Http.PostAsync(server.BaseUrl + "/_admin/tokens/expire", null);
            var expired = await server.Call("GET", "configurations");
            Assert.Equal("token has expired", (string)expired["result"]);
            await server.Login();
        }
    }
}
