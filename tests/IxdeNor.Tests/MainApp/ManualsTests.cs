using System;
using System.IO;
using System.Linq;
using System.Net;
using IxdeNor.Database.Models;
using IxdeNor.Models;
using SQLite;
using Xunit;

namespace IxdeNor.Tests.MainApp
{
    public class ManualsTests
    {
        const string ManualsJson = @"{""radiators"":[{""id"":""c1"",""name"":""Collection"",""models"":[{""id"":""m1"",""name"":""Model"",
            ""manuals"":[{""id"":""u1"",""name"":""Installation"",""url"":""http://127.0.0.1/u1.pdf"",""fileSize"":2500000,""updatedAt"":1700000000}],
            ""connectionDiagrams"":[{""id"":""d1"",""image"":""http://127.0.0.1/d1.png""}]}]}]}";

        [Fact]
        public void WebsiteManualsFitTheDatabaseTables()
        {
            var manuals = new ApiResponse<Manuals>(ManualsJson, HttpStatusCode.OK).ParseContent();
            var model = manuals.RadiatorCollections.Single().Models.Single();
            var manual = model.Manuals.Single();
            Assert.Equal(2500000, manual.FileSize);
            Assert.Equal(1700000000, manual.UpdatedAt);
            Assert.Null(manual.DownloadedAt);
            Assert.Equal("http://127.0.0.1/d1.png", model.ConnectionDiagrams.Single().ImageUrl);

            // The nested lists and Current are not columns, so the tables take the parsed objects.
            var path = Path.Combine(Path.GetTempPath(), "ixdenor-manuals-" + Guid.NewGuid().ToString("N") + ".db");
            using (var database = new SQLiteConnection(path))
            {
                database.CreateTable<Database.Models.RadiatorCollection>();
                database.CreateTable<Database.Models.RadiatorModel>();
                database.CreateTable<RadiatorConnectionDiagram>();
                database.CreateTable<RadiatorManual>();
                database.CreateTable<RadiatorModelManual>();

                model.RadiatorCollectionId = "c1";
                manual.DownloadedAt = 1700000100;
                database.Insert(manuals.RadiatorCollections.Single());
                database.Insert(model);
                database.Insert(manual);
                database.Insert(new RadiatorModelManual { RadiatorModelId = model.Id, RadiatorManualId = manual.Id });

                var manualIds = database.Table<RadiatorModelManual>().Where(j => j.RadiatorModelId == "m1").Select(j => j.RadiatorManualId).ToList();
                var stored = database.Get<RadiatorManual>(manualIds.Single());
                Assert.Equal(1700000100, stored.DownloadedAt);
                Assert.Equal("c1", database.Get<Database.Models.RadiatorModel>("m1").RadiatorCollectionId);
            }
            File.Delete(path);
        }
    }
}
