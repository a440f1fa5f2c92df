/*
 * Shows the connection diagrams and manuals stored for one model, reading only the database; the
 * list itself comes from FindManualsPage. LoadManuals lays the diagrams out in a two-column grid
 * and adds one row view per manual. Tapping a manual checks DownloadedAt against UpdatedAt and,
 * when needed, downloads the PDF through the shared HttpClient into the manuals folder. It then
 * records the time in the database and hands the file to FileViewer. Only the latest download's
 * token is kept, and leaving the page cancels it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeNor.Controls;
using IxdeNor.Database;
using IxdeNor.Database.Models;
using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using IxdeNor.Resources;
using IxdeNor.Views;

namespace IxdeNor.Pages.Manuals
{
    /// <summary>
    /// The connection diagrams and manuals stored for one model. A manual is downloaded into the
    /// manuals folder the first time it is opened and again after it changed on the website, then
    /// handed to the phone's viewer.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadiatorManualsPage : CustomContentPage
    {
        /// <summary>
        /// One static client serves every download from every instance of the page.
        /// </summary>
        static readonly HttpClient httpClient = new HttpClient();

        readonly RadiatorModel model;
        /// <summary>
        /// Replaced on each download, so OnDisappearing cancels only the most recent one.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;

        public RadiatorManualsPage(RadiatorModel model)
        {
            InitializeComponent();

            this.model = model;
            // The model must be non-null; its Name and Id are read here and in LoadManuals.
            TitleLabel.Text = model.Name;

            SetViewPositions();

            LoadManuals();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.Instance.SetScreenName(nameof(RadiatorManualsPage));
            SetViewPositions();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving the page stops a download still running.
            cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// The manuals stored for the model (through RadiatorModelManual), by name.
        /// </summary>
        public static async Task<List<RadiatorManual>> GetManuals(ManualsDatabase database, string modelId)
        {
            // Two queries: the join rows give the manual Ids, then the manuals with those Ids are
            // read; a model with no join rows yields an empty list.
            var manualIds = (await database.Table<RadiatorModelManual>()
                .Where(j => j.RadiatorModelId == modelId)
                .ToListAsync())
                .Select(j => j.RadiatorManualId)
                .ToList();

            return await database.Table<RadiatorManual>()
                .Where(m => manualIds.Contains(m.Id))
                .OrderBy(m => m.Name)
                .ToListAsync();
        }

        async void LoadManuals()
        {
            var database = await ManualsDatabase.GetInstance();
            var modelId = model.Id;
            var diagrams = await database.Table<RadiatorConnectionDiagram>()
                .Where(d => d.RadiatorModelId == modelId)
                .ToListAsync();
            var manuals = await GetManuals(database, modelId);

            // Two square diagrams a row.
            var diagramSize = (App.DeviceDimensions.ScreenWidth - 50) / 2;
            // With ScreenWidth 400 each cell is 175: i=0 adds row 0 and takes column 0, i=1 takes
            // row 0 column 1, and i=2 adds row 1 and takes column 0, leaving three diagrams on two
            // rows.
            for (var i = 0; i < diagrams.Count; i++)
            {
                if (i % 2 == 0)
                    ConnectionDiagramsGrid.RowDefinitions.Add(new RowDefinition { Height = diagramSize });

                var diagramView = new RadiatorConnectionDiagramItemView
                {
                    Source = diagrams[i].ImageUrl
                };
                Grid.SetRow(diagramView, i / 2);
                Grid.SetColumn(diagramView, i % 2);
                ConnectionDiagramsGrid.Children.Add(diagramView);
            }

            foreach (var manual in manuals)
            {
                var manualView = new RadiatorManualItemView
                {
                    BindingContext = manual
                };
                // One shared handler; it finds which manual was tapped through the sender.
                manualView.Clicked += Manual_Clicked;
                ManualsListStackLayout.Children.Add(manualView);
            }

            ConnectionDiagramsStackLayout.IsVisible = diagrams.Count > 0;
            ManualsStackLayout.IsVisible = manuals.Count > 0;
            // The no-results text shows only when the model has neither diagrams nor manuals.
            NoResultsLabel.IsVisible = diagrams.Count == 0 && manuals.Count == 0;
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void Manual_Clicked(object sender, EventArgs e)
        {
            var manualView = sender as RadiatorManualItemView;
            var manual = manualView?.Manual;
            if (manual == null)
                return;

            // Named by Id, so a fresh download of a changed manual overwrites the older file at
            // the same path.
            var path = Path.Combine(FileSystem.Instance.ManualFilesFolder, manual.Id + ".pdf");

            // Never downloaded, or changed on the website since the download: downloaded first.
            if (manual.DownloadedAt == null || manual.DownloadedAt < manual.UpdatedAt)
            {
                OverlayContent = new LoadingView
                {
                    Title = manual.Name,
                    IconSource = Images.IconDownload,
                    ShowProgress = false
                };
                // A new source for each download, so a token cancelled by an earlier visit to the
                // page is not reused.
                cancellationTokenSource = new CancellationTokenSource();

                var downloaded = await DownloadFile(manual.Url, path, cancellationTokenSource.Token);

                OverlayContent = null;
                if (!downloaded)
                {
                    // A download stopped by leaving the page is not reported.
                    if (!cancellationTokenSource.IsCancellationRequested)
                        await DisplayAlert(AppResources.FindManualErrorTitle, AppResources.FindManualErrorDesc, AppResources.Ok);
                    // DownloadedAt stays as it was, so the next tap tries the download again.
                    return;
                }

                // Unix seconds, compared with UpdatedAt as plain numbers above, so both must use
                // that unit.
                manual.DownloadedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // Saved so the next visit, and StoreManuals' carry-over by Id, see the manual as
                // downloaded.
                await (await ManualsDatabase.GetInstance()).UpdateAsync(manual);

                // Bound again, the row shows the manual as downloaded.
                manualView.BindingContext = null;
                manualView.BindingContext = manual;
            }

            // Reached either after a successful download or when the stored file is still current.
            FileViewer.Instance.ViewFile(path);
        }

        /// <summary>
        /// Writes the file at the address to the path (over an older one); false when it could
        /// not be had.
        /// </summary>
        static async Task<bool> DownloadFile(string url, string path, CancellationToken cancellationToken)
        {
            try
            {
                // ResponseHeadersRead returns once the headers arrive, so the body streams into
                // the file instead of being buffered in memory first.
                using (var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    // A failing status writes nothing and leaves any older file untouched.
                    if (!response.IsSuccessStatusCode)
                        return false;

                    // Creates the manuals folder when it is missing and does nothing when it
                    // exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (var content = await response.Content.ReadAsStreamAsync())
                    using (var file = File.Create(path))
                    {
                        // Cancelling stops the copy midway; the partly written file stays on disk,
                        // but DownloadedAt is not updated, so it is downloaded again next time.
                        await content.CopyToAsync(file, 81920, cancellationToken);
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                // Any failure, including cancellation, is only logged, and the method returns
                // false.
                Console.WriteLine("Failed to download manual: {0}", exception);
            }

            return false;
        }

        void SetViewPositions()
        {
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
            NavigationBarBoxView.HeightRequest = App.DeviceDimensions.NavigationBarHeight;
        }
    }
}
