/*
 * Runs the manuals and inspiration jobs through the Phone harness against the in-process server
 * from ServerFixture, then calls FindManualsPage.StoreManuals and RadiatorManualsPage.GetManuals
 * directly on the manuals database. Start clears the ManualsDatabase singleton and points
 * IXDENOR_WEBSITE_URL at the server or at a closed loopback port, so each new phone opens its own
 * database in its data folder, online or offline. OpenManuals and OpenManual walk the screens and
 * wait on the log, where ViewedFiles counts how often manual 1's file reached the viewer;
 * downloads are checked under the data folder's files/manuals path.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using IxdeNor.Database;
using IxdeNor.Database.Models;
using IxdeNor.Pages.Manuals;
using IxdeNor.Platform;
using IxdeNor.Tests.Server;
using Xunit;
using ManualsList = IxdeNor.Models.Manuals;

namespace IxdeNor.Tests.ManualsAndInspiration
{
    /// <summary>
    /// The manuals and inspiration jobs on the stand-in phone against the in-process stand-in
    /// server, then the rules of the stored manuals list.
    /// </summary>
    [Collection("Phone")]
    public class ManualsTests : IClassFixture<ServerFixture>, IDisposable
    {
        /// <summary>
        /// The class fixture's server; its BaseUrl is the online website address.
        /// </summary>
        readonly ServerFixture server;
        Phone phone;

        public ManualsTests(ServerFixture server)
        {
            this.server = server;
        }

        public void Dispose()
        {
            phone?.Dispose();
        }

        /// <summary>
        /// Starts the app with the data folder (a fresh one by default), online or not. The app
        /// opens its database once a run (ManualsDatabase keeps it): a new phone is a new run.
        /// </summary>
        Phone Start(string dataFolder = null, bool online = true)
        {
            // instance is the private static field holding the open database; it is closed and
            // cleared so the next GetInstance opens the database in the new phone's data folder
            // instead of reusing the last one.
            var instance = typeof(ManualsDatabase).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            (instance.GetValue(null) as ManualsDatabase)?.CloseAsync().Wait();
            instance.SetValue(null, null);

            // Set before the app starts, so the App built below reads the online or offline
            // address; the previous phone is disposed before the new one starts.
            Environment.SetEnvironmentVariable("IXDENOR_WEBSITE_URL", online ? server.BaseUrl : ClosedPort());
            phone?.Dispose();
            phone = Phone.Start(() => new App(), new PhoneOptions
            {
                DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "ixdenor-test-" + Guid.NewGuid().ToString("N")),
                Output = null,
            });
            return phone;
        }

        static string ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        /// <summary>Home, Manuals, the collection and the model picked, View manuals.</summary>
        void OpenManuals(string collection, string model)
        {
            // Each tap names visible text; waiting for the Connection diagrams heading shows the
            // model's manuals page has loaded.
            phone.Tap("Manuals");
            phone.Tap("Select a collection");
            phone.Tap(collection);
            phone.Tap("Select a model");
            phone.Tap(model);
            phone.Tap("View manuals");
            phone.WaitFor("Connection diagrams");
        }

        /// <summary>
        /// For id 1 this gives DataFolder/files/manuals/1.pdf.
        /// </summary>
        string ManualPath(string id) => Path.Combine(phone.Options.DataFolder, "files", "manuals", id + ".pdf");

        /// <summary>
        /// Counts log lines for manual 1 reaching the viewer; the log belongs to the current phone,
        /// so the count restarts at zero after each Start.
        /// </summary>
        int ViewedFiles => phone.Log.Count(l => l == "view file: " + ManualPath("1"));

        void OpenManual(int viewedBefore)
        {
            phone.Tap("Aurel installation manual");
            // viewedBefore must be the count already logged on this phone; the wait ends only when
            // one more view appears.
            phone.WaitUntil(() => ViewedFiles == viewedBefore + 1, "the manual in the viewer");
        }

        [Fact]
        public void FindsAModelsDiagramsAndManuals()
        {
            Start();
            OpenManuals("Aurel", "Aurel Horizontal");

            var screen = phone.Screen();
            Assert.Contains("diagram-aurel-h", screen);
            Assert.Contains("Aurel Horizontal technical sheet | PDF, 0 MB", screen);
            Assert.Contains("Aurel installation manual | PDF, 0 MB", screen);
            Assert.DoesNotContain("Aurel Vertical technical sheet", screen);
        }

        [Fact]
        public void AManualIsDownloadedOnceThenOpenedFromTheManualsFolder()
        {
            Start();
            OpenManuals("Aurel", "Aurel Horizontal");

            OpenManual(0);
            // The first open downloads the whole file from the server, 48213 bytes.
            Assert.Equal(48213, new FileInfo(ManualPath("1")).Length);
            phone.WaitFor("Aurel installation manual | Downloaded, 0 MB");

            // Downloaded and not changed since: the file in the folder is opened as it is, also
            // after the list was fetched again.
            File.WriteAllText(ManualPath("1"), "kept");
            // Overwriting the file with known text shows later whether the app downloaded again;
            // it must still read kept after both opens.
            OpenManual(1);
            // The pages' own back links: to the manuals, then home.
            phone.Tap("Manuals");
            phone.Tap("Home");
            // Opening another model fetches the list again; manual 1 is listed there too and keeps
            // its Downloaded status.
            OpenManuals("Aurel", "Aurel Vertical");
            phone.WaitFor("Aurel installation manual | Downloaded, 0 MB");
            // Two views are already logged on this phone.
            OpenManual(2);
            Assert.Equal("kept", File.ReadAllText(ManualPath("1")));
        }

        [Fact]
        public void AManualUpdatedOnTheWebsiteIsDownloadedAgain()
        {
            Start();
            OpenManuals("Aurel", "Aurel Horizontal");
            OpenManual(0);
            File.WriteAllText(ManualPath("1"), "old");

            // The update is newer than the download (both in whole seconds).
            Thread.Sleep(1100);
            // Posting to the admin touch route moves manual 1's update time on the server;
            // EnsureSuccessStatusCode stops the test if the post fails.
            using (var http = new HttpClient())
                http.PostAsync(server.BaseUrl + "/_admin/manuals/1/touch", null).Result.EnsureSuccessStatusCode();
            // Two back steps leave the manuals page before the path is walked again, which fetches
            // the changed list.
            phone.Back();
            phone.Back();
            OpenManuals("Aurel", "Aurel Horizontal");
            phone.WaitFor("Aurel installation manual | Update available, 0 MB");

            OpenManual(1);
            // Opening it fetches the full file again, replacing the old text.
            Assert.Equal(48213, new FileInfo(ManualPath("1")).Length);
            phone.WaitFor("Aurel installation manual | Downloaded, 0 MB");
        }

        [Fact]
        public void OfflineTheListStoredLastStandsInAndWithoutOneThePageSaysSo()
        {
            // A fresh folder offline has no stored list, so the page shows No manuals and no
            // collection picker.
            Start(online: false);
            phone.Tap("Manuals");
            phone.WaitFor("No manuals");
            Assert.DoesNotContain("Select a collection", phone.Screen());

            // An online run in a new folder stores the list and downloads manual 1; its folder is
            // kept for the next run.
            var dataFolder = Start().Options.DataFolder;
            OpenManuals("Aurel", "Aurel Horizontal");
            OpenManual(0);

            // Offline in that folder the stored list is used and the file opens from disk; the
            // view count starts at zero on the new phone.
            Start(dataFolder, online: false);
            OpenManuals("Aurel", "Aurel Horizontal");
            phone.WaitFor("Aurel installation manual | Downloaded, 0 MB");
            OpenManual(0);
        }

        [Fact]
        public void InspirationOpensEachOfItsWebsitePages()
        {
            Start();
            phone.Tap("Inspiration");
            foreach (var entry in new[] { "Brochures", "Videos", "Photos", "Colours" })
                phone.Tap(entry);

            // Entries open in tap order under the server's /en/inspiration/ path.
            var site = server.BaseUrl + "/en/inspiration/";
            Assert.Equal(new[] { site + "brochures", site + "videos", site + "photos", site + "colours" }, phone.OpenedUris);
            Assert.Contains(phone.Log, l => l.Contains("inspiration_colors"));
            phone.Tap("Home");
            phone.WaitFor("== HomePage ==");
        }

        /// <summary>
        /// Single quotes in the test JSON become double quotes, so the JSON fits in a verbatim
        /// string unescaped; ApiResponse with status OK then parses it.
        /// </summary>
        static ManualsList Parse(string json) => new IxdeNor.Models.ApiResponse<ManualsList>(json.Replace('\'', '"'), HttpStatusCode.OK).ParseContent();

        [Fact]
        public void ARefreshKeepsTheDownloadTimesOfTheManualsItStillListsAndDropsTheRest()
        {
            Start();
            var database = ManualsDatabase.GetInstance().Result;
            // First list: manuals 1 and 2 with updatedAt 100, and diagram 5 for model 11.
            FindManualsPage.StoreManuals(database, Parse(@"{'radiators':[{'id':1,'name':'C','models':[{'id':11,'name':'M',
                'manuals':[{'id':1,'name':'A','url':'u1','fileSize':1,'updatedAt':100},{'id':2,'name':'B','url':'u2','fileSize':1,'updatedAt':100}],
                'connectionDiagrams':[{'id':5,'image':'d5'}]}]}]}")).Wait();
            // Marks every stored manual as downloaded at 150.
            database.ExecuteAsync("update RadiatorManual set DownloadedAt = ?", 150).Wait();

            // Second list: manual 1 updated to 200, manual 2 gone, manual 3 new, and no diagrams.
            FindManualsPage.StoreManuals(database, Parse(@"{'radiators':[{'id':1,'name':'C','models':[{'id':11,'name':'M',
                'manuals':[{'id':1,'name':'A','url':'u1','fileSize':1,'updatedAt':200},{'id':3,'name':'C','url':'u3','fileSize':1,'updatedAt':100}],
                'connectionDiagrams':[]}]}]}")).Wait();

            var manuals = RadiatorManualsPage.GetManuals(database, "11").Result;
            // Manual 1 keeps DownloadedAt 150 next to UpdatedAt 200, manual 3 has none, manual 2
            // is dropped, and the diagram table ends up empty.
            Assert.Equal(new[] { ("1", 200L, (long?)150), ("3", 100L, (long?)null) }, manuals.Select(m => (m.Id, m.UpdatedAt, m.DownloadedAt)));
            Assert.Equal(0, database.Table<RadiatorConnectionDiagram>().CountAsync().Result);
        }

        [Fact]
        public void ModelsShareAManualThroughTheJoinWithoutDuplicatesAfterARefresh()
        {
            Start();
            var database = ManualsDatabase.GetInstance().Result;
            var json = @"{'radiators':[{'id':1,'name':'C','models':[
                {'id':11,'name':'M1','manuals':[{'id':1,'name':'Shared','url':'u1','fileSize':1,'updatedAt':1},{'id':2,'name':'Own','url':'u2','fileSize':1,'updatedAt':1}],'connectionDiagrams':[]},
                {'id':12,'name':'M2','manuals':[{'id':1,'name':'Shared','url':'u1','fileSize':1,'updatedAt':1}],'connectionDiagrams':[]}]}]}";
            // Storing the same list twice must not duplicate any rows.
            FindManualsPage.StoreManuals(database, Parse(json)).Wait();
            FindManualsPage.StoreManuals(database, Parse(json)).Wait();

            // Model 11's manuals come back sorted by name, Own before Shared.
            Assert.Equal(new[] { "Own", "Shared" }, RadiatorManualsPage.GetManuals(database, "11").Result.Select(m => m.Name));
            Assert.Equal(new[] { "Shared" }, RadiatorManualsPage.GetManuals(database, "12").Result.Select(m => m.Name));
            // Manual 1 is stored once although both models list it; the join holds 11 to 1, 11 to
            // 2 and 12 to 1, three rows.
            Assert.Equal(2, database.Table<RadiatorManual>().CountAsync().Result);
            Assert.Equal(3, database.Table<RadiatorModelManual>().CountAsync().Result);
            // Each model row keeps the id of the collection it was listed under.
            Assert.Equal("1", database.Table<RadiatorModel>().Where(m => m.Id == "12").FirstAsync().Result.RadiatorCollectionId);
        }
    }
}
