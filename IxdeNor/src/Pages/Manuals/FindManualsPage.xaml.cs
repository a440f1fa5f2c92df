/*
 * Loads the radiator manuals list and lets the user pick a collection, then a model, before
 * opening RadiatorManualsPage for that model. The constructor starts LoadManuals, which covers the
 * page with a loading overlay, asks the API for the list and, when the answer parses, replaces the
 * stored tables in one transaction through StoreManuals. It then reads the collections back from
 * the database. The collection picker stores its choice in `collection` and clears `model`. The
 * model picker queries the models of that collection, so a collection must be picked first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeNor.Controls;
using IxdeNor.Database;
using IxdeNor.Database.Models;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using IxdeNor.Pages.Dialogs;
using IxdeNor.Resources;
using IxdeNor.Views;

namespace IxdeNor.Pages.Manuals
{
    /// <summary>
    /// Finds the manuals of a radiator: the website's manuals list is stored in ManualsDatabase,
    /// and the list stored last stands in when the website cannot be reached. The collection and
    /// then the model are picked from the stored list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindManualsPage : CustomContentPage
    {
        /// <summary>
        /// Set in LoadManuals before its first await, so OnDisappearing can cancel the request even
        /// while the database is still opening.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Null until LoadManuals finishes, then sorted by Name; the collection picker uses this
        /// same list as its source.
        /// </summary>
        List<RadiatorCollection> collections;
        /// <summary>
        /// Null until a collection is picked; Model_Clicked reads its Id.
        /// </summary>
        RadiatorCollection collection;
        /// <summary>
        /// Changed only through SetModel, which also keeps the labels and the view-manuals card in
        /// step with it.
        /// </summary>
        RadiatorModel model;

        public FindManualsPage()
        {
            InitializeComponent();

            SetViewPositions();

            // LoadManuals is async void, so the constructor returns before the list is loaded; the
            // overlay covers the page until then.
            LoadManuals();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(FindManualsPage));
            SetViewPositions();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving the page stops a request still running; the list is loaded only once.
            cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Replaces the stored list with the website's: collections, their models, the models'
        /// manuals (joined through RadiatorModelManual, since models share manuals) and connection
        /// diagrams. A manual keeps the DownloadedAt stored for its Id, so its file still counts
        /// as downloaded, or as outdated once UpdatedAt has moved on.
        /// </summary>
        public static Task StoreManuals(ManualsDatabase database, IxdeNor.Models.Manuals manuals)
        {
            // Everything runs in one transaction, so an exception midway leaves the previously
            // stored list in place rather than half-emptied tables.
            return database.RunInTransactionAsync(connection =>
            {
                // Read before the tables are emptied; only manuals that have a DownloadedAt enter
                // the map, keyed by Id.
                var downloadedAt = connection.Table<RadiatorManual>()
                    .Where(m => m.DownloadedAt != null)
                    .ToDictionary(m => m.Id, m => m.DownloadedAt);

                // All five tables are emptied, so collections, models, manuals and diagrams the
                // website no longer lists disappear from storage.
                connection.DeleteAll<RadiatorModelManual>();
                connection.DeleteAll<RadiatorConnectionDiagram>();
                connection.DeleteAll<RadiatorManual>();
                connection.DeleteAll<RadiatorModel>();
                connection.DeleteAll<RadiatorCollection>();

                foreach (var collection in manuals.RadiatorCollections)
                {
                    // InsertOrReplace lets a manual shared by two models arrive twice: with manual
                    // M in models A and B, the second pass replaces M's row and adds the pair (B,
                    // M) next to (A, M).
                    connection.InsertOrReplace(collection);
                    foreach (var model in collection.Models ?? Enumerable.Empty<RadiatorModel>())
                    {
                        // The collection link comes from the nesting in the answer; Model_Clicked
                        // later finds models by this column.
                        model.RadiatorCollectionId = collection.Id;
                        connection.InsertOrReplace(model);

                        foreach (var manual in model.Manuals ?? Enumerable.Empty<RadiatorManual>())
                        {
                            // A manual stored with DownloadedAt 1000 gets 1000 again under the
                            // same Id; a manual new on the website gets null and counts as not
                            // downloaded.
                            manual.DownloadedAt = downloadedAt.TryGetValue(manual.Id, out var at) ? at : null;
                            connection.InsertOrReplace(manual);
                            connection.Insert(new RadiatorModelManual { RadiatorModelId = model.Id, RadiatorManualId = manual.Id });
                        }

                        foreach (var diagram in model.ConnectionDiagrams ?? Enumerable.Empty<RadiatorConnectionDiagram>())
                        {
                            // Diagrams are linked to their model the same way, for
                            // RadiatorManualsPage to query by model Id.
                            diagram.RadiatorModelId = model.Id;
                            connection.InsertOrReplace(diagram);
                        }
                    }
                }
            });
        }

        async void LoadManuals()
        {
            OverlayContent = new LoadingView
            {
                Title = AppResources.AppManualsTitle,
                IconSource = Images.IconManuals,
                ShowProgress = false
            };
            cancellationTokenSource = new CancellationTokenSource();

            var database = await ManualsDatabase.GetInstance();
            // The response converts to bool; when it is false, nothing is stored and the code
            // falls through to read what storage already holds.
            var response = await App.Current.ApiService.GetManuals(cancellationTokenSource.Token);
            if (response)
            {
                var manuals = response.ParseContent();
                // An answer that cannot be read leaves the stored list as it is.
                if (manuals?.RadiatorCollections != null)
                {
                    await StoreManuals(database, manuals);
                }
            }

            // Offline, or after a failed answer, the list stored last stands in.
            collections = await database.Table<RadiatorCollection>().OrderBy(c => c.Name).ToListAsync();

            // The pickers show once there is a list to pick from.
            PickersStackLayout.IsVisible = collections.Count > 0;
            // The error shows when neither the website nor storage gave a collection, for example
            // on a first start without a connection.
            ErrorStackLayout.IsVisible = collections.Count == 0;
            OverlayContent = null;
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void Collection_Clicked(object sender, EventArgs e)
        {
            // Compared by reference, which matches because `collection` is always an item taken
            // from this same list.
            collections.ForEach(c => c.Current = c == collection);

            var dialog = new PickerDialog
            {
                Title = AppResources.FindManualSelectRadiatorCollection,
                Message = AppResources.FindManualSelectRadiatorCollectionPickerDesc,
                ItemsSource = collections,
                ItemTemplate = new DataTemplate(() =>
                {
                    // The template builds one view per row, and each view gets its own Clicked
                    // handler that writes to this page's fields.
                    var item = new ManualRadiatorCollectionItemView();

                    item.Clicked += (s, args) =>
                    {
                        var selectedCollection = (s as ManualRadiatorCollectionItemView)?.Collection;
                        if (selectedCollection == null)
                            return;

                        // Another collection clears the model picked in the one before.
                        if (selectedCollection != collection)
                        {
                            collection = selectedCollection;
                            CollectionLabel.Text = collection.Name;
                            SetModel(null);
                            ModelCard.IsEnabled = true;
                            SelectModelLabel.TextColor = Colors.BlackText;
                        }

                        // Not awaited; the popup closes after the selection has already been
                        // applied.
                        Navigation.PopPopupAsync();
                    };

                    return new ViewCell
                    {
                        View = item
                    };
                }),
                RowHeight = ManualRadiatorCollectionItemView.RowHeight
            };

            await Navigation.PushPopupAsync(dialog);
        }

        async void Model_Clicked(object sender, EventArgs e)
        {
            var database = await ManualsDatabase.GetInstance();
            // Needs a picked collection, since `collection` is null until the collection picker
            // sets it.
            var collectionId = collection.Id;
            var models = await database.Table<RadiatorModel>()
                .Where(m => m.RadiatorCollectionId == collectionId)
                .OrderBy(m => m.Name)
                .ToListAsync();
            // Marked by Id, not by reference, because the query returns new objects on every open.
            models.ForEach(m => m.Current = m.Id == model?.Id);

            var dialog = new PickerDialog
            {
                Title = AppResources.FindManualSelectRadiatorModel,
                Message = AppResources.FindManualSelectRadiatorModelPickerDesc,
                ItemsSource = models,
                ItemTemplate = new DataTemplate(() =>
                {
                    var item = new ManualRadiatorModelItemView();

                    item.Clicked += (s, args) =>
                    {
                        var selectedModel = (s as ManualRadiatorModelItemView)?.Model;
                        if (selectedModel == null)
                            return;

                        // Picking the same model again only sets it again.
                        SetModel(selectedModel);

                        Navigation.PopPopupAsync();
                    };

                    return new ViewCell
                    {
                        View = item
                    };
                }),
                RowHeight = ManualRadiatorModelItemView.RowHeight
            };

            await Navigation.PushPopupAsync(dialog);
        }

        async void ViewManuals_Clicked(object sender, EventArgs e)
        {
            // SetModel enables this card only while a model is set, and the manuals page reads
            // model.Name and model.Id.
            await Navigation.PushAsync(new RadiatorManualsPage(model));
        }

        /// <summary>
        /// The manuals can be viewed once a model is picked.
        /// </summary>
        void SetModel(RadiatorModel model)
        {
            this.model = model;
            // SetModel(null), used after a collection change, empties the label and disables the
            // card.
            ModelLabel.Text = model?.Name;
            ViewManualsCard.IsEnabled = model != null;
        }

        void SetViewPositions()
        {
            // Spacer heights come from the device's status and navigation bars, applied on
            // creation and again on every appearance.
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
            NavigationBarBoxView.HeightRequest = App.DeviceDimensions.NavigationBarHeight;
        }
    }
}
