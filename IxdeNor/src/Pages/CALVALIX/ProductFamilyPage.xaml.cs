/*
 * Fills the page with product family cells from its ProductFamilyViewModel binding context, two
 * per row, or shows a single no-results label when the list is null or empty. The whole layout is
 * rebuilt each time a non-null binding context is set. Each cell gets its own
 * ProductFamilyCellViewModel wrapping one family, a flag that is true for a row's first cell and
 * false for its second, and the page view model's DidSelectProductFamily. A status bar spacer is
 * sized at construction and again whenever the page appears.
 */
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Services;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.ViewModels.CALVALIX;
using IxdeNor.Views.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductFamilyPage : ContentPage
    {
        public ProductFamilyPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-reads App.DeviceDimensions.StatusBarHeight on every appearance, so a value that
            // changed after construction is applied.
            SetViewPositions();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // UpdateProductFamilies repeats this check, so it can also be called directly at any
            // time.
            if (BindingContext != null)
            {
                UpdateProductFamilies();
            }
        }

        public void UpdateProductFamilies()
        {
            if(BindingContext != null)
            {
                // A binding context of any other type throws InvalidCastException here.
                ProductFamilyViewModel viewModel = (ProductFamilyViewModel)BindingContext;
                // Clearing first keeps repeated rebuilds from appending a second copy of the
                // cells.
                CellsLayout.Children.Clear();

                if(viewModel.AvailableProductFamilies != null && viewModel.AvailableProductFamilies.Count > 0)
                {
                    bool isUnevenNumberOfCells = viewModel.AvailableProductFamilies.Count % 2 == 1;
                    // Integer division rounds down, so 5 / 2 gives 2; the uneven case adds the
                    // last row below.
                    int intRows = viewModel.AvailableProductFamilies.Count / 2;
                    
                    if(isUnevenNumberOfCells)
                    {
                        // With 5 families this gives 2 + 1 = 3 rows; with 4 it stays at 2.
                        intRows++;
                    }

                    for(int row = 0; row < intRows; row++)
                    {
                        // Only the final row of an odd count lands here; with 5 families row 2
                        // reads index 4, the last item. That cell is added straight to CellsLayout
                        // without a horizontal row.
                        if(isUnevenNumberOfCells && row == intRows - 1)
                        {
                            Models.CALVALIX.ProductFamily model1 = viewModel.AvailableProductFamilies[row * 2];

                            ProductFamilyCell cell1 = new ProductFamilyCell();
                            ProductFamilyCellViewModel cell1Viewmodel = new ProductFamilyCellViewModel(model1, true, viewModel.DidSelectProductFamily);
                            cell1.BindingContext = cell1Viewmodel;

                            CellsLayout.Children.Add(cell1);
                        }
                        else
                        {
                            Models.CALVALIX.ProductFamily model1 = viewModel.AvailableProductFamilies[row * 2];
                            // Index row * 2 + 1 stays in range because only full pairs reach this
                            // branch.
                            Models.CALVALIX.ProductFamily model2 = viewModel.AvailableProductFamilies[row * 2 + 1];

                            ProductFamilyCell cell1 = new ProductFamilyCell();
                            ProductFamilyCellViewModel cell1Viewmodel = new ProductFamilyCellViewModel(model1, true, viewModel.DidSelectProductFamily);
                            cell1.BindingContext = cell1Viewmodel;

                            ProductFamilyCell cell2 = new ProductFamilyCell();
                            ProductFamilyCellViewModel cell2Viewmodel = new ProductFamilyCellViewModel(model2, false, viewModel.DidSelectProductFamily);
                            cell2.BindingContext = cell2Viewmodel;

                            // FillAndExpand lets each row stretch across the width of CellsLayout.
                            StackLayout rowLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 0, Margin = 0, HorizontalOptions = LayoutOptions.FillAndExpand };

                            rowLayout.Children.Add(cell1);
                            rowLayout.Children.Add(cell2);

                            CellsLayout.Children.Add(rowLayout);
                        }
                    }
                }
                else
                {
                    // Picks the Android or iOS regular font from Constants based on the platform
                    // at runtime.
                    Label noResultsLabel = new Label { Margin = new Thickness(14, 8, 14, 8), FontFamily = (Device.RuntimePlatform == Device.Android) ? Constants.RegularFontAndroid : Constants.RegularFontiOS, FontSize = 16, TextColor = Color.Black, Text = IxdeNor.Resources.CALVALIX.CALVALIXResources.NoResultsText, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    CellsLayout.Children.Add(noResultsLabel);
                }
            }
        }

        void SetViewPositions()
        {
            // Sizes the spacer view to the device's status bar height.
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }
    }
}
