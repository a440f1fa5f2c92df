/*
 * Shows one radiator collection. The constructor fills the header with the basics passed from the
 * list, sizes the rows and starts LoadCollection, which covers the page with the loading view
 * while the full collection is fetched. When it arrives, the header is refreshed and each model
 * becomes a tile that pushes ModelPage; when it fails, only the message shows. One cancellation
 * token source is shared by the load and both back paths, so once the user leaves, a late response
 * no longer changes the page.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxdeNor.Controls;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using IxdeNor.Models;
using IxdeNor.Views;

namespace IxdeNor.Pages.Collections
{
    /// <summary>
    /// One collection: its image, name and subtitle, and the tiles of its models.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectionPage : CustomContentPage
    {
        /// <summary>
        /// Cancelled by either back path and never reset; LoadCollection runs only from the
        /// constructor, so this one source covers the page's only request.
        /// </summary>
        readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        readonly RadiatorCollectionBasics collectionBasics;
        readonly LoadingView loadingView;

        public CollectionPage(RadiatorCollectionBasics collection)
        {
            InitializeComponent();

            collectionBasics = collection;

            // The list's name and image show at once; the loaded collection replaces them.
            NameLabel.Text = collection.Name;
            HeaderCachedImage.Source = collection.ImageUrl;

            // Uses the collections page's duration and timeout, so the bar runs over the same span
            // as on that page.
            loadingView = new LoadingView
            {
                Title = collection.Name,
                IconSource = Images.IconCollections,
                LoadingDuration = CollectionsPage.LoadingDuration,
                LoadingTimeout = CollectionsPage.LoadingTimeout,
            };

            SetViewPositions();
            // Not awaited: the constructor returns at the first await inside, and the rest runs
            // when the response arrives.
            LoadCollection();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(CollectionPage));
            // Called again on each appearing as well as in the constructor, so the sizes are read
            // from App.DeviceDimensions every time the page shows.
            SetViewPositions();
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

        async void LoadCollection()
        {
            OverlayContent = loadingView;
            loadingView.StartLoading();

            CancellationToken cancellationToken = cancellationTokenSource.Token;
            var response = await App.Current.ApiService.GetRadiatorCollection(collectionBasics.Id, cancellationToken);

            RadiatorCollection collection = null;
            // The response is tested as a bool before parsing; a failed one leaves collection
            // null, which ends in the message below.
            if (response)
            {
                collection = response.ParseContent();
            }

            // Checked after the await: if the user went back meanwhile, nothing on the page is
            // touched, not even the overlay.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (collection != null)
            {
                NameLabel.Text = collection.Name;
                SubTitleLabel.Text = collection.SubTitle;
                SubTitleLabel.IsVisible = !string.IsNullOrWhiteSpace(collection.SubTitle);
                HeaderCachedImage.Source = collection.ImageUrl;
                // The back link lies on the image: white on a dark one.
                BackLabel.TextColor = collection.DarkImage ? Colors.WhiteText : Colors.AccentLight;

                ModelsFlexLayout.Children.Clear();
                // A null model list gives no tiles instead of an exception.
                foreach (var model in collection.Models ?? new List<RadiatorModelBasics>())
                {
                    // The lambda captures the foreach variable, which C# makes fresh for each
                    // pass, so each tile opens its own model.
                    ModelsFlexLayout.Children.Add(CollectionsPage.CreateItemView(model.Name, model.ImageUrl, () => Model_Clicked(model)));
                }

                Analytics.Instance.LogRadiatorCollectionView(collection);
            }

            // Exactly one of the two shows: the prompt to pick a model when the collection loaded,
            // the message when it did not.
            SelectModelLabel.IsVisible = collection != null;
            MessageLabel.IsVisible = collection == null;

            // The overlay is removed only once FinishLoading has completed.
            await loadingView.FinishLoading();
            OverlayContent = null;
        }

        async void Model_Clicked(RadiatorModelBasics model)
        {
            Analytics.Instance.LogRadiatorModelSelected(model);
            await Navigation.PushAsync(new ModelPage(model));
        }

        async void BackButton_Clicked(object sender, EventArgs args)
        {
            // Cancelled before popping, as on the hardware back button, so the pending load
            // returns without touching the page.
            cancellationTokenSource.Cancel();
            await Navigation.PopAsync();
        }

        void SetViewPositions()
        {
            // For example, a 400-wide screen with a 24-high status bar gives 24 here and 400 ×
            // 0.64 − 24 = 232 for the image row, 256 in all.
            StatusBarRowDefinition.Height = App.DeviceDimensions.StatusBarHeight;
            // The image spans the status bar's row and this one, so together they keep it at 0.64
            // of the screen width.
            HeaderImageRowDefinition.Height = App.DeviceDimensions.ScreenWidth * 0.64 - App.DeviceDimensions.StatusBarHeight;
            // Only Android gets a spacer for the navigation bar; on other platforms it has height
            // 0.
            NavigationBarBoxView.HeightRequest = Device.RuntimePlatform == Device.Android ? App.DeviceDimensions.NavigationBarHeight : 0;
        }
    }
}
