using IxdeNor.Controls;

namespace IxdeNor.Pages
{
    // PLACEHOLDER: written by the pages' own work; only declared so that the project compiles.
    public class InspirationPage : CustomContentPage
    {
        public InspirationPage()
        {
        }
    }
}
