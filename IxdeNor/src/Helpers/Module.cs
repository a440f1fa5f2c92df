/*
 * Names the app's modules, from Collections to Manuals.
 */
namespace IxdeNor.Helpers
{
    public enum Module
    {
        Collections,
        ProductConfigurator,
        DealerLocator,
        Inspiration,
        Manuals,
    }
}
