using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace IxdeNor.Tests.Server
{
    public class WebsiteServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public WebsiteServerTests(ServerFixture server)
        {
            this.server = server;
        }

        private async Task<JsonNode> Get(string path)
        {
            return JsonNode.Parse(await server.Http.GetStringAsync(server.BaseUrl + "/nl-be/eua" + path));
        }

        [Fact]
        public async Task CategoryFilterNarrowsAndUnknownIdsAre404()
        {
            var all = (await Get("/radiator-collections")).AsArray();
            string category = (string)(await Get("/radiator-collection-categories"))[1]["id"];
            var filtered = (await Get("/radiator-collections?category=" + category)).AsArray();
            Assert.InRange(filtered.Count, 1, all.Count - 1);
            Assert.Empty((await Get("/radiator-collections?category=nothing")).AsArray());

            var collection = await Get("/radiator-collection/" + (string)filtered[0]["id"]);
            var model = await Get("/radiator-model/" + (string)collection["models"][0]["id"]);
            Assert.NotEmpty(model["dimensions"].AsArray());

            foreach (string path in new[] { "/radiator-collection/999", "/radiator-model/999" })
            {
                using var response = await server.Http.GetAsync(server.BaseUrl + "/nl-be/eua" + path);
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            }
        }

        [Fact]
        public async Task ManualsDownloadWithTheirSizeAndATouchMovesUpdatedAtOn()
        {
            var manual = (await Get("/manuals"))["radiators"][0]["models"][0]["manuals"][0];
            byte[] file = await server.Http.GetByteArrayAsync((string)manual["url"]);
            Assert.Equal((long)manual["fileSize"], file.Length);
            Assert.Equal("%PDF-", System.Text.Encoding.ASCII.GetString(file, 0, 5));

            await server.Http.PostAsync($"{server.BaseUrl}/_admin/manuals/{(int)manual["id"]}/touch", null);
            var manuals = (await Get("/manuals"))["radiators"].AsArray().SelectMany(c => c["models"].AsArray()).SelectMany(m => m["manuals"].AsArray());
            Assert.All(manuals.Where(m => (int)m["id"] == (int)manual["id"]), m => Assert.True((long)m["updatedAt"] > (long)manual["updatedAt"]));
        }
    }
}
