/*
 * Code-behind for a StackLayout built from compiled XAML that declares NextClicked, a handler with
 * the standard event signature, so markup can attach it by name.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationContentPage : StackLayout
    {
        public LocationContentPage()
        {
            InitializeComponent();
        }

        void NextClicked(object sender, EventArgs e)
        {

        }
    }
}
