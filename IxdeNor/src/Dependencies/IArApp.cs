/*
 * Checks for an AR app, whether it is supported, and opens it, optionally with a path.
 */
using System.Threading.Tasks;

namespace IxdeNor.Dependencies
{
    public interface IArApp
    {
        bool IsInstalled { get; }
        Task<bool> IsSupported();
        void Open(string path = null);
    }
}
