/*
 * Keeps one shared SQLite connection to manuals.db in the platform database folder. GetInstance
 * creates it lazily: it makes sure the folder exists, opens the connection and creates the five
 * tables before handing the connection out.
 */
using System.IO;
using System.Threading.Tasks;
using SQLite;
using IxdeNor.Database.Models;
using IxdeNor.Dependencies;

namespace IxdeNor.Database {
    public class ManualsDatabase : SQLiteAsyncConnection {
        private static ManualsDatabase instance = null;
        public static async Task<ManualsDatabase> GetInstance() {
            if (instance != null) {
                return instance;
            }
            Directory.CreateDirectory(FileSystem.Instance.DatabaseFolder);

            var database = new ManualsDatabase();
            await database.Init();
            instance = database;

            return instance;
        }

        /// <summary>
        /// The true argument is sqlite-net's storeDateTimeAsTicks flag, and the private constructor
        /// makes GetInstance the only way to get a connection.
        /// </summary>
        private ManualsDatabase() : base(Path.Combine(FileSystem.Instance.DatabaseFolder, "manuals.db"), true) { }

        private async Task Init() {
            await CreateTableAsync<RadiatorCollection>();
            await CreateTableAsync<RadiatorModel>();
            await CreateTableAsync<RadiatorConnectionDiagram>();
            await CreateTableAsync<RadiatorManual>();
            await CreateTableAsync<RadiatorModelManual>();
        }
    }
}
