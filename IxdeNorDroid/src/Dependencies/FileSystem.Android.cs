/*
 * Gives the folder that holds the app's database.db file and a manuals folder inside the app's
 * private files directory.
 */
using Path = System.IO.Path;
using Android.App;

namespace IxdeNor.Droid.Dependencies
{
    public class FileSystem : IxdeNor.Dependencies.FileSystem
    {
        public override string DatabaseFolder => Application.Context.GetDatabasePath("database.db").ParentFile.Path;
        public override string ManualFilesFolder => Path.Combine(Application.Context.FilesDir.Path, "manuals");
    }
}
