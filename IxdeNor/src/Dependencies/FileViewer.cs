/*
 * Platform file viewer from DependencyService; ViewFile takes a path and returns a bool.
 */
using Xamarin.Forms;

namespace IxdeNor.Dependencies
{
    public abstract class FileViewer {
        public static FileViewer Instance => DependencyService.Get<FileViewer>();

        public abstract bool ViewFile(string filePath);
    }
}
