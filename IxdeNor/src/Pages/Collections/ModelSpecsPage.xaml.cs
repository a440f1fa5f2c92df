/*
 * Lists the sizes of an already loaded model as rows of a grid, in millimetres: width, height and,
 * where a size has one, depth. The constructor fills the grid once through SetSpecs, which hides
 * the depth column when no size has a depth, then sizes the status and navigation bar spacers. The
 * specs view is logged to analytics each time the page appears, not only the first time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxdeNor.Controls;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using IxdeNor.Models;
using IxdeNor.Resources;

namespace IxdeNor.Pages.Collections
{
    /// <summary>
    /// The sizes of a model: width, height and, where known, depth.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModelSpecsPage : CustomContentPage
    {
        readonly RadiatorModel model;

        /// <summary>
        /// The model must not be null: its Name and Dimensions are read without a check.
        /// </summary>
        public ModelSpecsPage(RadiatorModel model)
        {
            InitializeComponent();

            this.model = model;
            NameLabel.Text = model.Name;

            SetSpecs();
            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(ModelSpecsPage));
            // Logged on every appearing, so coming back from another page counts as a new view.
            Analytics.Instance.LogRadiatorModelSpecsView(model);
            SetViewPositions();
        }

        // ----------------------------------------
        // INTERNALS
        // ----------------------------------------

        void SetSpecs()
        {
            // A model without sizes shows only the header row.
            var dimensions = model.Dimensions ?? new List<RadiatorModelDimension>();

            // The depth column shows only when some size has a depth; a size without one leaves
            // its cell empty.
            bool hasDepth = dimensions.Any(d => d.Depth.HasValue);
            DepthHeaderLabel.IsVisible = hasDepth;
            // A zero width collapses the column, and the dividers still span all three columns.
            DepthColumnDefinition.Width = hasDepth ? GridLength.Star : new GridLength(0);

            // Row 0 holds the headers, so sizes start at row 1 and each gets its own Auto-height
            // row.
            int row = 1;
            foreach (var dimension in dimensions)
            {
                SpecsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                SpecsGrid.Children.Add(CreateValueLabel(dimension.Width), 0, row);
                SpecsGrid.Children.Add(CreateValueLabel(dimension.Height), 1, row);
                if (dimension.Depth.HasValue)
                {
                    SpecsGrid.Children.Add(CreateValueLabel(dimension.Depth.Value), 2, row);
                }

                // A divider under each size.
                SpecsGrid.Children.Add(new BoxView
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.End,
                    BackgroundColor = Colors.BlackDivider,
                }, 0, 3, row, row + 1);

                row++;
            }
        }

        /// <summary>
        /// Formats a whole number of millimetres: 600 gives "600 mm".
        /// </summary>
        static Label CreateValueLabel(int millimetres)
        {
            return new Label
            {
                Text = string.Format("{0} mm", millimetres),
                Margin = new Thickness(0, 14),
                FontSize = 18,
                TextColor = Colors.BlackTextSecondary,
            };
        }

        async void BackButton_Clicked(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

        void SetViewPositions()
        {
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
            // Only Android gets a spacer for the navigation bar; on other platforms it has height
            // 0.
            NavigationBarBoxView.HeightRequest = Device.RuntimePlatform == Device.Android ? App.DeviceDimensions.NavigationBarHeight : 0;
        }
    }
}
