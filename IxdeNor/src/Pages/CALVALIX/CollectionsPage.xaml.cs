/*
 * Builds a two-column list of collection cells from a CollectionsViewModel and rebuilds it
 * whenever a non-null binding context is set. Each collection is marked selected when the view
 * model's room already holds a collection with the same Id, and every cell gets the view model's
 * DidSelectCollection callback. A "no results" label replaces the list when there is no room or no
 * available collections. On Android the back button is handled by the page, which asks the view
 * model to save and then pops to the navigation root.
 */
using System;
using System.Linq;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using IxdeNor.ViewModels.CALVALIX;
using IxdeNor.Views.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
    public partial class CollectionsPage : ContentPage
    {
        public CollectionsPage()
        {
            // The navigation bar is hidden before InitializeComponent, and the status-bar spacer
            // is sized right after it.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            SetViewPositions();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetViewPositions();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Clearing the context to null leaves the last built cells in place.
            if (BindingContext != null)
            {
                UpdateCollections();
            }
        }

        public void UpdateCollections()
        {
            if (BindingContext != null)
            {
                // A binding context of any other type throws InvalidCastException here.
                var viewModel = (CollectionsViewModel)BindingContext;

                var layout = CellsLayout;
                // Clearing first means repeated calls replace the cells instead of appending to
                // them.
                layout.Children.Clear();

                if (viewModel.room != null && viewModel.AvailableCollections != null && viewModel.AvailableCollections.Count > 0)
                {
                    // Rows are count/2 rounded up; for 5 collections rows is 2+1=3, rows 0 and 1
                    // take indexes 0–1 and 2–3, and row 2 takes index 4 alone.
                    bool isOdd = viewModel.AvailableCollections.Count % 2 == 1;
                    int rows = viewModel.AvailableCollections.Count / 2;
                    if (isOdd)
                    {
                        rows = rows + 1;
                    }

                    for (int i = 0; i < rows; i++)
                    {
                        // Only the final row of an odd-length list takes this branch.
                        if (isOdd && i == rows - 1)
                        {
                            Collection firstCollection = viewModel.AvailableCollections[i * 2];

                            if (viewModel.room.Collections != null)
                            {
                                // Selected is written onto the shared Collection objects
                                // themselves; if room.Collections is null it keeps whatever value
                                // it already had.
                                firstCollection.Selected = viewModel.room.Collections.Where(x => x.Id == firstCollection.Id).ToList().Count() > 0;
                            }

                            CollectionCell cell = new CollectionCell();

                            CollectionCellViewModel cellViewModel = new CollectionCellViewModel(_collection: firstCollection, _isLeft: true, _onSelectedCollection: viewModel.DidSelectCollection);
                            cell.BindingContext = cellViewModel;

                            // The lone cell is added straight to the outer layout rather than
                            // wrapped in a horizontal row.
                            layout.Children.Add(cell);
                        }
                        else
                        {
                            Collection firstCollection = viewModel.AvailableCollections[i * 2];
                            Collection secondCollection = viewModel.AvailableCollections[i * 2 + 1];

                            if (viewModel.room.Collections != null)
                            {
                                firstCollection.Selected = viewModel.room.Collections.Where(x => x.Id == firstCollection.Id).ToList().Count() > 0;

                                secondCollection.Selected = viewModel.room.Collections.Where(x => x.Id == secondCollection.Id).ToList().Count() > 0;
                            }

                            CollectionCell cell1 = new CollectionCell();

                            CollectionCellViewModel cellViewModel1 = new CollectionCellViewModel(_collection: firstCollection, _isLeft: true, _onSelectedCollection: viewModel.DidSelectCollection);
                            cell1.BindingContext = cellViewModel1;

                            CollectionCell cell2 = new CollectionCell();

                            // The second cell is flagged with _isLeft false so the pair can be
                            // told apart as left and right.
                            CollectionCellViewModel cellViewModel2 = new CollectionCellViewModel(_collection: secondCollection, _isLeft: false, _onSelectedCollection: viewModel.DidSelectCollection);
                            cell2.BindingContext = cellViewModel2;

                            StackLayout rowLayout = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Padding = 0,
                                Margin = 0,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            };

                            rowLayout.Children.Add(cell1);
                            rowLayout.Children.Add(cell2);

                            layout.Children.Add(rowLayout);
                        }
                    }
                }
                else
                {
                    // Reached when the room is null or the available list is null or empty.
                    Label noResultsLabel = new Label
                    {
                        Margin = new Thickness(14, 8, 14, 8),
                        FontFamily = Device.RuntimePlatform == Device.Android ? Constants.RegularFontAndroid : Constants.RegularFontiOS,
                        FontSize = 16,
                        TextColor = Color.Black,
                        Text = CALVALIXResources.NoResultsText,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    };

                    layout.Children.Add(noResultsLabel);
                }
            }
        }

        /// <summary>
        /// When user presses the back button, only return if the screen was not intercepting the back button press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Returning true on Android tells Xamarin.Forms the press was handled, so navigation
            // happens only through ShouldGoBack; other platforms return false and keep the default
            // back behaviour.
            if (Device.RuntimePlatform == Device.Android)
            {
                ShouldGoBack();
            }
            else
            {
                return false;
            }

            return true;
        }

        async void ShouldGoBack()
        {
            if (BindingContext != null)
            {
                // SaveAndPop's result decides whether to leave; a false result keeps the user on
                // this page.
                bool shouldPop = await ((CollectionsViewModel)BindingContext).SaveAndPop(true);
                if (shouldPop)
                {
                    // This pops the whole main-page stack to its root, not just this page, and the
                    // task is not awaited.
                    App.Current.MainPage.Navigation.PopToRootAsync(true);
                }
            }
        }

        private void SetViewPositions()
        {
            // Called from both the constructor and OnAppearing so the spacer height is reapplied
            // each time the page shows.
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }
    }
}
