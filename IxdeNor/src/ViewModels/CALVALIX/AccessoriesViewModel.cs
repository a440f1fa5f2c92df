/*
 * View model for a page listing one product's accessories, built from a list and a product name
 * passed to the constructor. Its getters expose that list, a cell template, the product name,
 * localized titles and a back-arrow image for binding. The back command pops the CALVALIX
 * navigation stack.
 */
using System.Collections.Generic;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using IxdeNor.Views.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class AccessoriesViewModel : BaseViewModel
    {
        ICommand tappedBack;
        /// <summary>
        /// The constructor replaces this empty list with the caller's list, so ListItemSource
        /// returns that same reference, including null if null was passed.
        /// </summary>
        List<Accessory> accessories = new List<Accessory>();
        string productName = "";

        public AccessoriesViewModel(List<Accessory> _accessories,string _productName)
        {
            accessories = _accessories;
            productName = _productName;

            // Built once here, so every read of TappedBack returns the same command instance.
            tappedBack = new Command(TappedBackButton);
        }

        public List<Accessory> ListItemSource
        {
            get
            {
                return accessories;
            }
        }

        public DataTemplate ListItemTemplate
        {
            get
            {
                // Each read creates a new template, and each list cell is built as an
                // AccessoryCell.
                return new DataTemplate(typeof(AccessoryCell));
            }
        }

        public string TitleText
        {
            get { return CALVALIXResources.Accessories; }
        }

        public string ProductName
        {
            get { return productName; }
        }

        public string HeightTitle
        {
            get { return CALVALIXResources.DimensionsHeight; }
        }

        public string WidthTitle
        {
            get { return CALVALIXResources.DimensionsWidth; }
        }

        public string BackButton
        {
            get { return Images.LeftArrow; }
        }

        public ICommand TappedBack
        {
            get
            {
                return tappedBack;
            }
        }

        void TappedBackButton()
        {
            SaveAndPop();
        }

        public void SaveAndPop()
        {
            // PopAsync is not awaited, so this returns before the pop finishes.
            App.Current.CALVALIXNavigation.PopAsync();
        }
    }
}
