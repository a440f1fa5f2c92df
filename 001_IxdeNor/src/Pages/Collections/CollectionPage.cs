using IxdeNor.Controls;

namespace IxdeNor.Pages.Collections
{
    // PLACEHOLDER: written by the pages' own work; only declared so that the project compiles.
    public class CollectionPage : CustomContentPage
    {
        public CollectionPage(IxdeNor.Models.RadiatorCollectionBasics collection)
        {
        }
    }
}
