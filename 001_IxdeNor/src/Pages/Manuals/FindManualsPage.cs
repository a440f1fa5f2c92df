using IxdeNor.Controls;

namespace IxdeNor.Pages.Manuals
{
    // PLACEHOLDER: written by the pages' own work; only declared so that the project compiles.
    public class FindManualsPage : CustomContentPage
    {
        public FindManualsPage()
        {
        }
    }
}
