/*
 * Drives the collection selection screen for one room. It loads collections from the API filtered
 * by position and radiator type, exposes two single-choice filters, and pushes the product family
 * page when a collection is picked. Both filters share CheckBoxSelectionDidChange, which turns the
 * chosen option into a one-letter code and fetches again. If a fetch fails, the screen pops to
 * root when nothing was ever loaded; otherwise it sets the filter rows back to the codes used
 * before the change and keeps the old list. OnUpdateCollection tells the page to reread
 * AvailableCollections after each fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Acr.UserDialogs;
using IxdeNor.Pages.CALVALIX;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class CollectionsViewModel : BaseViewModel
    {
        public event Action OnUpdateCollection;

        public List<Collection> AvailableCollections;

        public RoomData room;
        string heatRequirementText;
        bool haveResults;
        /// <summary>
        /// Codes in use before the latest filter change, kept so a failed fetch can put the filter
        /// rows back.
        /// </summary>
        string previousFilterPositionString = "h";
        string previousFilterRadiatorTypeString = "w";
        /// <summary>
        /// Current codes sent to the API and passed on to the product family page; the defaults
        /// match index 0 of each filter.
        /// </summary>
        string filterPositionString = "h";
        string filterRadiatorTypeString = "w";
        string roomTypeName;

        CheckboxViewModel filterPosition;
        CheckboxViewModel filterRadiatorType;

        public CollectionsViewModel(RoomData _room, string _heatRequirementText, bool isCollections = true)
        {
            room = _room;
            heatRequirementText = _heatRequirementText;

            SetRoomTypeName();

            tappedBack = new Command(OnTappedBack);
            saveCommand = new Command(OnSavePressed);

            // Both filters start on their first option, which matches the h and w defaults, and
            // both share one handler.
            filterPosition = new CheckboxViewModel(CALVALIXResources.Position, new List<KeyValueModel>{new KeyValueModel(){Key = 1, Value = CALVALIXResources.Horizontal}, new KeyValueModel() { Key = 2, Value = CALVALIXResources.Vertical } }, null, 0, new KeyValueModel() { Key = 1, Value = CALVALIXResources.Horizontal }, CheckBoxSelectionDidChange);
            filterRadiatorType = new CheckboxViewModel(CALVALIXResources.RadiatorType, new List<KeyValueModel>{new KeyValueModel(){Key = 1, Value = CALVALIXResources.Water}, new KeyValueModel() { Key = 2, Value = CALVALIXResources.Electricity }, new KeyValueModel() { Key = 3, Value = CALVALIXResources.Mixed } }, null, 0, new KeyValueModel() { Key = 1, Value = CALVALIXResources.Water }, CheckBoxSelectionDidChange);
            // Starts the first fetch with the default codes; because it is async void, the
            // constructor returns before any result arrives.
            FetchCollections();
        }

        private void CheckBoxSelectionDidChange(KeyValueModel keyValueModel)
        {
            if (keyValueModel != null)
            {
                // Both previous codes are saved before either one changes, because a single
                // handler serves both filters and only one of them moves per call.
                previousFilterPositionString = filterPositionString;
                previousFilterRadiatorTypeString = filterRadiatorTypeString;
                // The option is identified by its localised Value, so the texts of the two filters
                // must differ. An unknown text leaves both codes unchanged but still triggers a
                // fetch.
                if (keyValueModel.Value.Equals(CALVALIXResources.Horizontal))
                {
                    filterPositionString = "h";
                }
                else if (keyValueModel.Value.Equals(CALVALIXResources.Vertical))
                {
                    filterPositionString = "v";
                }
                else if (keyValueModel.Value.Equals(CALVALIXResources.Water))
                {
                    filterRadiatorTypeString = "w";
                }
                else if (keyValueModel.Value.Equals(CALVALIXResources.Electricity))
                {
                    filterRadiatorTypeString = "e";
                }
                else if (keyValueModel.Value.Equals(CALVALIXResources.Mixed))
                {
                    filterRadiatorTypeString = "m";
                }

                // Sends both codes together, so choosing Vertical while Electricity is set fetches
                // with v and e.
                FetchCollections(filterPositionString, filterRadiatorTypeString);
            }
        }

        ICommand tappedBack;
        public ICommand TappedBack
        { get { return tappedBack; } }

        ICommand saveCommand;
        public ICommand SaveCommand
        { get { return saveCommand; } }

        /// <summary>
        /// Back and save both go through SaveAndPop and return to the navigation root.
        /// </summary>
        private async void OnTappedBack()
        {
            await SaveAndPop(false);
        }

        private async void OnSavePressed()
        {
            await SaveAndPop(false);
        }

        private async void FetchCollections(string position = "h", string radiatorType = "w")
        {
            // The loading overlay is hidden before the null check, so it is cleared on both
            // success and failure.
            UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);
            var result = await App.Current.CALVALIXApiService.GetFilteredCollections(position, radiatorType);
            UserDialogs.Instance.HideLoading();
            if (result == null)
            {
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.OK);

                // With nothing ever loaded there is no list to fall back on, so the page's update
                // handler is dropped and navigation returns to the root.
                if (!haveResults)
                {
                    OnUpdateCollection = null;
                    App.Current.CALVALIXNavigation.PopToRootAsync();
                    return;
                }
                else
                {
                    // SetSelectedIndex changes the rows without raising their callbacks, so
                    // restoring them does not start another fetch. Any position code other than h
                    // maps to the second row, and any radiator code other than w or e maps to the
                    // third.
                    if (previousFilterPositionString.Equals("h"))
                    {
                        filterPosition.SetSelectedIndex(0);
                    }
                    else
                    {
                        filterPosition.SetSelectedIndex(1);
                    }
                    if (previousFilterRadiatorTypeString.Equals("w"))
                    {
                        filterRadiatorType.SetSelectedIndex(0);
                    }
                    else if (previousFilterRadiatorTypeString.Equals("e"))
                    {
                        filterRadiatorType.SetSelectedIndex(1);
                    }
                    else
                    {
                        filterRadiatorType.SetSelectedIndex(2);
                    }
                }
            }
            // Also reached after a failed fetch when earlier results exist; AvailableCollections
            // then keeps the earlier list and the page is still told to refresh.
            haveResults = true;
            if (result != null)
            {
                AvailableCollections = result;
            }
            OnUpdateCollection?.Invoke();
        }

        public async Task<bool> SaveAndPop(bool backButtonPressed = false)
        {
            // Awaits a one-millisecond delay and then starts the pop without awaiting it; the
            // result is always true and backButtonPressed is not read.
            await Task.Delay(1);
            App.Current.CALVALIXNavigation.PopToRootAsync();
            return true;
        }

        public string BackButton
        { get { return Helpers.CALVALIX.Images.LeftArrow; } }

        public string TitleText
        { get { return CALVALIXResources.SelectACollection; } }

        public string HeaderDescription
        { get { return String.Format(CALVALIXResources.CollectionsDescription, roomTypeName); } }

        public string SaveText
        { get { return CALVALIXResources.AddCollections; } }

        public CheckboxViewModel FilterPosition
        { get { return filterPosition; } }

        public CheckboxViewModel FilterRadiatorType
        { get { return filterRadiatorType; } }

        /// <summary>
        /// Looks up the room's type by Key among the data service's room types and keeps the Value
        /// of the first match. A null room, no types or no match give an empty name, which
        /// HeaderDescription then formats in.
        /// </summary>
        private void SetRoomTypeName()
        {
            if (room == null)
            {
                roomTypeName = "";
                return;
            }
            List<KeyValueModel> roomTypes = App.Current.CALVALIXDataService.GetRoomTypes();
            if (roomTypes == null || roomTypes.Count == 0)
            {
                roomTypeName = "";
                return;
            }
            List<KeyValueModel> matchingRoomTypes = roomTypes.Where(x => x.Key == room.RoomType).ToList();
            if (matchingRoomTypes == null || matchingRoomTypes.Count() == 0)
            {
                roomTypeName = "";
                return;
            }
            roomTypeName = matchingRoomTypes[0].Value;
        }

        public bool DidSelectCollection(Collection collection)
        {
            // A room without a Collections list makes the selection fail, and nothing is pushed.
            if (room.Collections == null)
            {
                return false;
            }
            ProductFamilyPage productFamilyPage = new ProductFamilyPage();
            // The current filter codes are passed on together with the room, the chosen collection
            // and the heat requirement text.
            ProductFamilyViewModel productFamilyViewModel = new ProductFamilyViewModel(room, collection, heatRequirementText, filterPositionString, filterRadiatorTypeString);
            // Removing before adding keeps a single subscription of the page's update handler.
            productFamilyViewModel.OnUpdateProductFamilies -= productFamilyPage.UpdateProductFamilies;
            productFamilyViewModel.OnUpdateProductFamilies += productFamilyPage.UpdateProductFamilies;

            productFamilyPage.BindingContext = productFamilyViewModel;

            App.Current.CALVALIXNavigation.PushAsync(productFamilyPage);
            return true;
        }
    }
}
