/*
 * Platform-supplied folder paths for the database and manual files, resolved through
 * DependencyService.
 */
using Xamarin.Forms;

namespace IxdeNor.Dependencies
{
    public abstract class FileSystem {
        public static FileSystem Instance => DependencyService.Get<FileSystem>();

        public abstract string DatabaseFolder { get; }
        public abstract string ManualFilesFolder { get; }
    }
}
