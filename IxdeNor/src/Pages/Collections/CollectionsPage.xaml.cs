using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxdeNor.Controls;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using IxdeNor.Models;
using IxdeNor.Pages.Dialogs;
using IxdeNor.Resources;
using IxdeNor.Views;

namespace IxdeNor.Pages.Collections
{
    /// <summary>
    /// The radiator collections as tiles, filtered by one category or none, with the favourite
    /// models below them.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectionsPage : CustomContentPage
    {
        /// <summary>
        /// The bar creeps towards the end over the request's own timeout (ApiService waits 10 s).
        /// </summary>
        internal const uint LoadingDuration = 800;
        internal const uint LoadingTimeout = 10000;

        readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        readonly LoadingView loadingView;

        /// <summary>
        /// "All radiators" and then the categories; null until the categories have loaded, and
        /// the filter button shows only once they have. The Current one is applied.
        /// </summary>
        List<RadiatorCollectionFilter> filters;

        public CollectionsPage()
        {
            InitializeComponent();

            loadingView = new LoadingView
            {
                Title = AppResources.AppCollectionsTitle,
                IconSource = Images.IconCollections,
                LoadingDuration = LoadingDuration,
                LoadingTimeout = LoadingTimeout,
            };

            SetViewPositions();
            LoadCollections();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(CollectionsPage));
            SetViewPositions();

            // A model page may have added or removed a favourite since the page was last shown.
            UpdateFavorites();
        }

        protected override bool OnBackButtonPressed()
        {
            // Leaving the page drops a request still running.
            cancellationTokenSource.Cancel();
            return base.OnBackButtonPressed();
        }

        // ----------------------------------------
        // INTERNALS
        // ----------------------------------------

        /// <summary>
        /// A tile of a collection or model: the image with the name below it, two to a row.
        /// </summary>
        internal static RadiatorItemView CreateItemView(string title, string imageUrl, Action clicked)
        {
            // As on the home page: the width left after the 12-unit padding on each side, halved
            // and capped at 175; the name's row takes 40 below the square image.
            double width = Math.Min((App.DeviceDimensions.ScreenWidth - 24) / 2, 175);

            var itemView = new RadiatorItemView
            {
                Title = title,
                Source = imageUrl,
                WidthRequest = width,
                HeightRequest = width + 40,
                Padding = 8,
            };
            itemView.Clicked += (sender, e) => clicked();

            return itemView;
        }

        async void LoadCollections()
        {
            OverlayContent = loadingView;
            loadingView.StartLoading();

            CancellationToken cancellationToken = cancellationTokenSource.Token;

            // The categories are asked for once, alongside the first list.
            Task<ApiResponse<List<RadiatorCollectionCategory>>> categoriesRequest = null;
            if (filters == null)
            {
                categoriesRequest = App.Current.ApiService.GetRadiatorCollectionCategories(cancellationToken);
            }

            // "All radiators" is no category, so it asks for every collection.
            RadiatorCollectionCategory category = filters?.FirstOrDefault(f => f.Current) as RadiatorCollectionCategory;
            var response = await App.Current.ApiService.GetRadiatorCollections(category, cancellationToken);

            List<RadiatorCollectionBasics> collections = null;
            if (response)
            {
                collections = response.ParseContent();
            }

            if (categoriesRequest != null)
            {
                var categoriesResponse = await categoriesRequest;
                List<RadiatorCollectionCategory> categories = null;
                if (categoriesResponse)
                {
                    categories = categoriesResponse.ParseContent();
                }

                if (categories != null)
                {
                    filters = new List<RadiatorCollectionFilter>
                    {
                        new RadiatorCollectionFilter(null, AppResources.CollectionsFilterDialogAllRadiators, true)
                    };
                    filters.AddRange(categories);
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            CollectionsFlexLayout.Children.Clear();
            foreach (var collection in collections ?? new List<RadiatorCollectionBasics>())
            {
                CollectionsFlexLayout.Children.Add(CreateItemView(collection.Name, collection.ImageUrl, () => Collection_Clicked(collection)));
            }

            MessageLabel.Text = collections == null ? AppResources.CollectionsLoadingError : AppResources.CollectionsEmptyResult;
            MessageLabel.IsVisible = collections == null || collections.Count == 0;
            FilterButton.IsVisible = filters != null;

            await loadingView.FinishLoading();
            OverlayContent = null;
        }

        void UpdateFavorites()
        {
            List<RadiatorModelBasics> favoriteModels = Settings.FavoriteRadiatorModels;

            FavoritesFlexLayout.Children.Clear();
            foreach (var model in favoriteModels)
            {
                FavoritesFlexLayout.Children.Add(CreateItemView(model.Name, model.ImageUrl, () => Model_Clicked(model)));
            }

            FavoritesLayout.IsVisible = favoriteModels.Count > 0;
        }

        async void Collection_Clicked(RadiatorCollectionBasics collection)
        {
            Analytics.Instance.LogRadiatorCollectionSelected(collection);
            await Navigation.PushAsync(new CollectionPage(collection));
        }

        async void Model_Clicked(RadiatorModelBasics model)
        {
            Analytics.Instance.LogRadiatorModelSelected(model);
            await Navigation.PushAsync(new ModelPage(model));
        }

        async void Filter_Clicked(object sender, EventArgs args)
        {
            var dialog = new PickerDialog
            {
                Title = AppResources.CollectionsFilterDialogTitle,
                Message = AppResources.CollectionsFilterDialogDesc,
                ItemsSource = filters,
                ItemTemplate = new DataTemplate(() =>
                {
                    RadiatorCollectionFilterItemView item = new RadiatorCollectionFilterItemView();

                    item.Clicked += (s, e) =>
                    {
                        // The handler is shared by every templated row, so the tapped row is read
                        // from the sender.
                        RadiatorCollectionFilter selectedFilter = (s as RadiatorCollectionFilterItemView)?.Filter;
                        if (selectedFilter == null)
                            return;

                        // Only the chosen filter is Current, so the next dialog marks it.
                        foreach (var filter in filters)
                        {
                            filter.Current = filter.Equals(selectedFilter);
                        }

                        // Pop Dialog
                        this.Navigation.PopPopupAsync();

                        LoadCollections();
                    };

                    return new ViewCell
                    {
                        View = item
                    };
                }),
                RowHeight = RadiatorCollectionFilterItemView.RowHeight
            };

            await this.Navigation.PushPopupAsync(dialog);
        }

        async void BackButton_Clicked(object sender, EventArgs args)
        {
            cancellationTokenSource.Cancel();
            await Navigation.PopAsync();
        }

        void SetViewPositions()
        {
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
            // Only Android reserves bottom space, so the last tiles are not hidden behind the
            // navigation bar.
            NavigationBarBoxView.HeightRequest = Device.RuntimePlatform == Device.Android ? App.DeviceDimensions.NavigationBarHeight : 0;
        }
    }
}
