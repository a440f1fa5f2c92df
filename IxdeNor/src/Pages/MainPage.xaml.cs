/*
 * Main tabbed page whose constructor only builds its XAML-declared content.
 */
using Xamarin.Forms;
using IxdeNor.Helpers;
using IxdeNor.Resources;
using IxdeNor.Controls;

namespace IxdeNor.Pages
{
    public partial class MainPage : CustomTabbedPage
    {
        public MainPage()
        {
            // Builds the page's tabs and controls from XAML before anything uses them.
            InitializeComponent();
        }
    }
}
