/*
 * Drives the dimensions screen for one product family in a room. It fetches the family's articles
 * for the room as soon as it is built, lists them for a DimensionsCell template, and opens the
 * options page for the article the user picks. ListItemSource wires each article's selection back
 * to DidSelectArticle, and a failed fetch shows an alert and leaves the screen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Pages.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class DimensionsViewModel : BaseViewModel
    {
        List<Article> articles = new List<Article>();
        ICommand tappedBack;

        Collection collection;
        ProductFamily productFamily;
        RoomData room;
        string heatRequirementText;

        public DimensionsViewModel(Collection _collection, string _heatRequirementText, ProductFamily _productFamily, RoomData _room)
        {
            collection = _collection;
            heatRequirementText = _heatRequirementText;
            productFamily = _productFamily;
            room = _room;
            tappedBack = new Command(TappedBackButton);

            // Fetching starts in the constructor and runs as async void, so the list arrives later
            // through the ListItemSource notification.
            FetchArticles();
        }

        public string BackButton
        { get { return Images.LeftArrow; } }

        public ICommand TappedBack
        { get { return tappedBack; } }

        private void TappedBackButton()
        {
            SaveAndPop();
        }

        public string HeatRequirementText
        { get { return heatRequirementText; } }

        public string TitleText
        { get { return CALVALIXResources.SelectDimensions; } }

        private async void FetchArticles()
        {
            UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);
            // Reads productFamily.Id and room.Id, so both must be set before construction reaches
            // this call.
            var result = await App.Current.CALVALIXApiService.GetArticles(productFamily.Id, room.Id);
            UserDialogs.Instance.HideLoading();
            if (result == null)
            {
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.OK);
                // On failure the user is alerted and this page is popped; the pop is not awaited.
                App.Current.CALVALIXNavigation.PopAsync();
            }
            else
            {
                articles = result;
                // Only a notification is raised here; the list itself is rebuilt by the
                // ListItemSource getter.
                OnPropertyChanged("ListItemSource");
            }
        }

        public List<Article> ListItemSource
        {
            get
            {
                // Each read builds a new list with an extra Article made with true placed first,
                // followed by the fetched articles, so 3 articles give 4 items. An empty or null
                // result is returned as it is, without that first item.
                if (articles != null && articles.Count > 0)
                {
                    List<Article> items = new List<Article>
                    {
                        new Article(true)
                    };
                    foreach (Article article in articles)
                    {
                        // The handler is set again on every read, so each returned article routes
                        // its selection to this view model.
                        article.SetArticleHandler(DidSelectArticle);
                    }
                    items.AddRange(articles);
                    return items;
                }
                else
                {
                    return articles;
                }
            }
        }

        void DidSelectArticle(Article article)
        {
            // Builds the options view model from this screen's collection, family, room and the
            // chosen article; the heat requirement text is not passed on.
            OptionsViewModel optionsViewModel = new OptionsViewModel(collection, productFamily, room, article, null, null);
            OptionsPage optionsPage = new OptionsPage();
            // Removing before adding keeps a single subscription of the page's update handler.
            optionsViewModel.OnUpdateOptions -= optionsPage.UpdateOptions;
            optionsViewModel.OnUpdateOptions += optionsPage.UpdateOptions;

            optionsPage.BindingContext = optionsViewModel;

            App.Current.CALVALIXNavigation.PushAsync(optionsPage);
        }

        public DataTemplate ListItemTemplate
        { get { return new DataTemplate(typeof(Views.CALVALIX.DimensionsCell)); } }

        public string HeightTitle
        { get { return CALVALIXResources.DimensionsHeight; } }

        public string WidthTitle
        { get { return CALVALIXResources.DimensionsWidth; } }

        public string PowerTitle
        { get { return CALVALIXResources.DimensionsPower; } }

        public string SaveText
        { get { return CALVALIXResources.AddCollections; } }

        /// <summary>
        /// Pops only this page, unlike the collections screen, which returns to the root.
        /// </summary>
        public void SaveAndPop()
        {
            App.Current.CALVALIXNavigation.PopAsync();
        }
    }
}
