/*
 * Shows one radiator model. The constructor shows the basics from the list, then LoadModel fetches
 * the full model under the loading overlay and stores it in the model field, which every action
 * handler reads. The favourite button adds or removes the model in
 * Settings.FavoriteRadiatorModels, taking the whole list, changing it and writing it back. The AR
 * button checks App.ArSupported, lets the user pick a size and hands that size's id to the IArApp
 * dependency, offering a download dialog when the app is not installed. Both back paths cancel the
 * shared token, so a late response leaves the page alone.
 */
using System;
using System.Threading;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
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
    /// One model: its image, name and subtitle, a favourite toggle, its specifications, its
    /// dealer locator and a view in the AR app.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModelPage : CustomContentPage
    {
        /// <summary>
        /// The button text for a model in the favourites, and below it the text for one not in
        /// them; UpdateFavoriteButton picks between the two.
        /// </summary>
        const string FavoriteText = "\u2665";
        const string NoFavoriteText = "\u2661";

        /// <summary>
        /// Cancelled by either back path and never reset; the model loads only once, from the
        /// constructor.
        /// </summary>
        readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        readonly RadiatorModelBasics modelBasics;
        readonly LoadingView loadingView;

        /// <summary>
        /// Null until the model has loaded; the actions show only once it has.
        /// </summary>
        RadiatorModel model;

        /// <summary>
        /// The parameter hides the model field, so the field stays null here until LoadModel sets
        /// it.
        /// </summary>
        public ModelPage(RadiatorModelBasics model)
        {
            InitializeComponent();

            modelBasics = model;

            // The list's name and image show at once; the loaded model replaces them.
            NameLabel.Text = model.Name;
            ModelCachedImage.Source = model.ImageUrl;

            loadingView = new LoadingView
            {
                Title = model.Name,
                IconSource = Images.IconCollections,
                LoadingDuration = CollectionsPage.LoadingDuration,
                LoadingTimeout = CollectionsPage.LoadingTimeout,
            };

            SetViewPositions();
            // Not awaited: the constructor returns at the first await inside, and the rest runs
            // when the response arrives.
            LoadModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(ModelPage));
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

        async void LoadModel()
        {
            OverlayContent = loadingView;
            loadingView.StartLoading();

            CancellationToken cancellationToken = cancellationTokenSource.Token;
            var response = await App.Current.ApiService.GetRadiatorModel(modelBasics.Id, cancellationToken);

            RadiatorModel loadedModel = null;
            // The response is tested as a bool before parsing; a failed one leaves loadedModel
            // null, which ends in the message below.
            if (response)
            {
                loadedModel = response.ParseContent();
            }

            // Checked before model is assigned, so after the user has gone back the field stays
            // null and the page is not touched.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            model = loadedModel;
            if (model != null)
            {
                NameLabel.Text = model.Name;
                SubTitleLabel.Text = model.SubTitle;
                SubTitleLabel.IsVisible = !string.IsNullOrWhiteSpace(model.SubTitle);
                ModelCachedImage.Source = model.ImageUrl;
                // A model without a dealer locator link offers none.
                DealerLocatorCard.IsVisible = !string.IsNullOrWhiteSpace(model.DealerLocatorUrl);
                // The text depends on the loaded model, so it is set only once model is known.
                UpdateFavoriteButton();

                Analytics.Instance.LogRadiatorModelView(model);
            }

            // Shown only when model is set; the handlers below use model without checking it for
            // null.
            ActionsLayout.IsVisible = model != null;
            MessageLabel.IsVisible = model == null;

            await loadingView.FinishLoading();
            OverlayContent = null;
        }

        void UpdateFavoriteButton()
        {
            // Contains uses the list's equality, the same one Remove relies on in
            // Favorite_Clicked.
            FavoriteButton.Text = Settings.FavoriteRadiatorModels.Contains(model) ? FavoriteText : NoFavoriteText;
        }

        void Favorite_Clicked(object sender, EventArgs args)
        {
            var favoriteModels = Settings.FavoriteRadiatorModels;

            // Models are equal by Id, so the stored entry is found whatever its name or image.
            if (favoriteModels.Remove(model))
            {
                Analytics.Instance.LogRadiatorModelFavoriteRemoved(model);
            }
            else
            {
                // Only the basics are stored: the collections page shows them as tiles.
                favoriteModels.Add(new RadiatorModelBasics(model.Id, model.Name, model.ImageUrl));
                Analytics.Instance.LogRadiatorModelFavoriteAdded(model);
            }

            // Assigned back so that the setter stores the changed list; the collections page reads
            // it again in its OnAppearing.
            Settings.FavoriteRadiatorModels = favoriteModels;
            // Refreshes the heart right away, as the list has just changed.
            UpdateFavoriteButton();
        }

        async void ShowSpecs_Clicked(object sender, EventArgs args)
        {
            // The specs page gets the loaded model, whose Dimensions it lists.
            await Navigation.PushAsync(new ModelSpecsPage(model));
        }

        void DealerLocator_Clicked(object sender, EventArgs args)
        {
            // The card shows only for a non-blank link, so the URL here is not blank; the browser
            // call is not awaited.
            Browser.OpenAsync(new Uri(model.DealerLocatorUrl), BrowserLaunchMode.SystemPreferred);
        }

        async void ViewInAr_Clicked(object sender, EventArgs args)
        {
            // Without AR support, the user gets an alert and no size picker.
            if (!App.ArSupported)
            {
                await DisplayAlert(AppResources.CollectionModelViewInAr, AppResources.CollectionModelArUnavailable, AppResources.Ok);
                return;
            }

            // One row for each size of the loaded model.
            var dialog = new PickerDialog
            {
                Title = AppResources.CollectionModelPickArDimensionTitle,
                Message = AppResources.CollectionModelPickArDimensionDesc,
                ItemsSource = model.Dimensions,
                ItemTemplate = new DataTemplate(() =>
                {
                    RadiatorArDimensionItemView item = new RadiatorArDimensionItemView();

                    // Rows of sizes without an AR model are disabled, so only those with one get
                    // here.
                    item.Clicked += async (s, e) =>
                    {
                        // The handler is shared by every templated row, so the tapped size is read
                        // from the sender.
                        RadiatorModelDimension dimension = (s as RadiatorArDimensionItemView)?.Dimension;
                        if (dimension == null)
                            return;

                        // The picker is closed and awaited before the AR app or the download
                        // dialog opens.
                        await this.Navigation.PopPopupAsync();

                        OpenArApp(dimension);
                    };

                    return new ViewCell
                    {
                        View = item
                    };
                }),
                RowHeight = RadiatorArDimensionItemView.RowHeight
            };

            await this.Navigation.PushPopupAsync(dialog);
        }

        async void OpenArApp(RadiatorModelDimension dimension)
        {
            IArApp arApp = DependencyService.Get<IArApp>();
            // Read once, so the logged value and the branch below always agree.
            bool isInstalled = arApp.IsInstalled;

            // Logged before either branch, so an opening is recorded whether the app is installed
            // or not.
            Analytics.Instance.LogOpenArApp(dimension.Id, isInstalled);

            if (isInstalled)
            {
                // Opens the installed app on the chosen size; the download dialog is skipped.
                arApp.Open(dimension.Id);
                return;
            }

            var dialog = new ConfirmDialog
            {
                Title = AppResources.DownloadArAppDialogTitle,
                Message = AppResources.DownloadArAppDialogDesc,
                ConfirmText = AppResources.DownloadArAppDialogDownload,
                DismissText = AppResources.Back,
            };

            // While the AR app is not installed, Open goes to its store entry; the link keeps the
            // size, so that the app shows it once installed.
            dialog.Confirmed += (s, e) => arApp.Open(dimension.Id);

            // The popup shows on top of the page; only its confirm button calls Open.
            await this.Navigation.PushPopupAsync(dialog);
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
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
            // The image is 0.64 of the screen width high: a 400-wide screen gives 256.
            ModelCachedImage.HeightRequest = App.DeviceDimensions.ScreenWidth * 0.64;
            // Only Android gets a spacer for the navigation bar; on other platforms it has height
            // 0.
            NavigationBarBoxView.HeightRequest = Device.RuntimePlatform == Device.Android ? App.DeviceDimensions.NavigationBarHeight : 0;
        }
    }
}
