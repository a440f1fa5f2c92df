/*
 * Checks whether an app is installed and opens it.
 */
namespace IxdeNor.Dependencies
{
    public interface ICalvalixApp
    {
        bool IsInstalled { get; }
        void Open();
    }
}
