/*
 * Code-behind for a compiled XAML stack layout whose data context is passed in by whoever creates
 * it.
 */
using IxdeNor.Models;
using IxdeNor.Services;
using IxdeNor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WindowsCell : StackLayout {
        public WindowsCell(object _bindingContext) {
            // Assigned before InitializeComponent, so the children built from the XAML inherit
            // this context when they are added.
            this.BindingContext = _bindingContext;
            InitializeComponent();
        }
    }
}
