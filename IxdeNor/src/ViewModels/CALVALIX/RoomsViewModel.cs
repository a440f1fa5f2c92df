/*
 * Backs the rooms tab. It loads the saved rooms from JSON in Settings, exposes labels and commands
 * for the page, and opens room, collections, share and dealer pages. At construction it registers
 * itself as TabManager.ThirdTab, and it answers every tab-change request with yes. Each per-room
 * action (OnSelectRoom, OnOpenCollections, OnDeleteRoom) reads the JSON again from Settings under
 * Constants.KeyRoomsDatas rather than using the RoomsData field, so it acts on the stored state.
 * Deleting calls the server first, and only then rewrites the stored JSON and sends the
 * rooms-changed message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Pages.CALVALIX;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class RoomsViewModel : BaseViewModel, ITabChange
    {
        /// <summary>
        /// Filled by LoadRooms and read by ShowSwipeToDelete; it stays null until a stored JSON
        /// string parses.
        /// </summary>
        public RoomsData RoomsData;
        /// <summary>
        /// HeatRequirementTextForRoom searches this list, matching entries on roomId, to find a
        /// room's header text.
        /// </summary>
        public List<RoomSummaryViewModel> roomSummaryViewModels = new List<RoomSummaryViewModel>();
        private ICommand tappedAddRoomButton;
        private ICommand tappedShareButton;
        private ICommand selectDealerCommand;

        public RoomsViewModel(){
            // Rooms are loaded before the instance registers with TabManager, so RoomsData is
            // already set when the tab manager gets it.
            LoadRooms();
            // Registers this instance as the third tab; constructing another RoomsViewModel
            // replaces the reference.
            TabManager.ThirdTab = this;
            tappedAddRoomButton = new Command(TappedAddRoom);
            tappedShareButton = new Command(TappedShare);
            selectDealerCommand = new Command(SelectDealer);
        }

        public ICommand TappedAddRoomButton
        {
            get
            {
                return tappedAddRoomButton;
            }
        }

        public ICommand TappedShareButton
        {
            get
            {
                return tappedShareButton;
            }
        }

        public ICommand SelectDealerCommand
        {
            get
            {
                return selectDealerCommand;
            }
        }

        public string HeaderTitle
        {
            get
            {
                // Only null falls back to the generic rooms title; a stored empty string is
                // returned as it is.
                string configurationName = Settings.GetString(Constants.Key_ConfigurationName);
                if (configurationName != null)
                {
                    return configurationName;
                }
                return Resources.CALVALIX.CALVALIXResources.Rooms;
            }
        }

        public string HeaderDescription
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.RoomsDescription;
            }
        }

        public string AddRoomText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.AddRoom;
            }
        }

        public string LocateDealerText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.LocateDealer;
            }
        }

        public string ShareText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.ShareConfigurations;
            }
        }

        public bool ShowSwipeToDelete
        {
            get
            {
                // True only when at least one room is loaded; a missing object, a missing list or
                // an empty list all give false.
                return RoomsData != null && RoomsData.Rooms != null && RoomsData.Rooms.Count > 0;
            }
        }

        public void TappedShare()
        {
            // Each tap builds a fresh ShareViewModel, so the name and email it prefills come from
            // Settings at that moment.
            ShareViewModel shareViewModel = new ShareViewModel();

            var sharePage = new SharePage();
            sharePage.BindingContext = shareViewModel;
            App.Current.CALVALIXNavigation.PushAsync(sharePage);
        }

        /// <summary>
        /// Never blocks leaving the tab: the one-millisecond delay only gives the method an await,
        /// and the result is always true.
        /// </summary>
        public async Task<bool> CanChangeToTab(int index)
        {
            await Task.Delay(1);
            return true;
        }

        private void TappedAddRoom(object o)
        {
            // The parameterless AddRoomViewModel is the new-room case; OnSelectRoom passes an
            // existing RoomData so that room is edited instead.
            var roomPage = new RoomPage(new AddRoomViewModel());
            App.Current.CALVALIXNavigation.PushAsync(roomPage);
        }

        private void TappedLocateDealer(object o)
        {
            var roomPage = new RoomPage(new AddRoomViewModel());
            App.Current.CALVALIXNavigation.PushAsync(roomPage);
        }

        /// <summary>
        /// Scans the list in order and returns the first match's SelectionText as a string, or null
        /// when SelectionText is null. It returns an empty string when no summary has the id.
        /// </summary>
        private string HeatRequirementTextForRoom(int roomId)
        {
            // Lets s see what the header title is for this one.
            for (int i = 0; i < roomSummaryViewModels.Count; i++)
            {
                RoomSummaryViewModel roomSummaryViewModel = roomSummaryViewModels[i];
                if (roomId == roomSummaryViewModel.roomId)
                {
                    return roomSummaryViewModel.SelectionText?.ToString();
                }
            }

            return "";
        }


        public async void OnOpenCollections(int roomId)
        {
           // Nothing happens when no JSON is stored under the key or when no room has this id.
           var roomsDataString = Settings.GetJson(Constants.KeyRoomsDatas);
           if (roomsDataString != null)
           {
              try
              {
                 var roomsData = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomsData>(roomsDataString);
                 if (roomsData != null && roomsData.Rooms != null && roomsData.Rooms.Count > 0)
                 {

                    foreach (RoomData roomData in roomsData.Rooms)
                    {
                       if (roomData.Id == roomId)
                       {
                          // Gives CollectionsViewModel a non-null list for rooms saved without
                          // collections. The change lives only in this deserialized copy and is
                          // not written back here.
                          if (roomData.Collections == null)
                          {
                             roomData.Collections = new List<Collection>();
                          }

                            UserDialogs.Instance.ShowLoading(IxdeNor.Resources.CALVALIX.CALVALIXResources.ConnectingToServer);

                            UserDialogs.Instance.HideLoading();

                            // The header text comes from the matching RoomSummaryViewModel, or is
                            // empty when none matches.
                            string heatRequirementHeaderTitle = HeatRequirementTextForRoom(roomId);

                          


                          var collectionsViewModel = new CollectionsViewModel(roomData, heatRequirementHeaderTitle, true);
                          CollectionsPage collectionsPage = new CollectionsPage();




                          collectionsPage.BindingContext= collectionsViewModel;

                          // Removing the handler before adding it keeps the page from being
                          // subscribed twice to the same view model's event.
                          collectionsViewModel.OnUpdateCollection -= collectionsPage.UpdateCollections;
                          collectionsViewModel.OnUpdateCollection += collectionsPage.UpdateCollections;

                          App.Current.CALVALIXNavigation.PushAsync(collectionsPage);
                          // Stops at the first room with a matching id, so if ids repeat, only the
                          // first of them opens.
                          return;
                       }
                    }
                 }
              }
              catch (Exception e)
              {
              }
           }
        }

        public string AddWindowText
        {
            get
            {
                return Resources.CALVALIX.CALVALIXResources.AddWindows;
            }
        }
        
        /// <summary>
        /// Asks bindings to re-read both swipe-to-delete properties; ReloadRooms calls it after
        /// reloading.
        /// </summary>
        public void UpdateDeleteMode()
        {
            OnPropertyChanged("SwipeToDelete");
            OnPropertyChanged("ShowSwipeToDelete");
        }

        public string AddIcon
        {
            get
            {
                return Images.AddIcon;
            }
        }

        public string ShareDealerButtonTitle
        {
            get
            {
                return IxdeNor.Resources.CALVALIX.CALVALIXResources.FindDealer;
            }
        }

        private void AddWindow()
        {
        }

        private void LoadRooms()
        {
            var roomsDataString = Settings.GetJson(Constants.KeyRoomsDatas);
            if (roomsDataString != null)
            {
                try
                {
                    // NullValueHandling.Ignore keeps properties at their constructed defaults when
                    // the JSON holds null for them.
                    var serializerSettings = new Newtonsoft.Json.JsonSerializerSettings
                    {
                        TraceWriter = null,
                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                    };

                    // If parsing throws, the exception is caught and RoomsData keeps its earlier
                    // value.
                    RoomsData = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomsData>(roomsDataString, serializerSettings);
                }
                catch (Exception e)
                {

                }
            }

            // Raised whether or not the load succeeded, so the delete hint is refreshed in every
            // case.
            OnPropertyChanged("ShowSwipeToDelete");
        }

        private void ReloadRooms(){
            LoadRooms();
            UpdateDeleteMode();
            OnPropertyChanged("ShowSwipeToDelete");
        }

        private void SelectDealer(){
            // Opens the dealer locator address in the system's preferred browser; the returned
            // task is not awaited.
            Browser.OpenAsync(new Uri(IxdeNor.Helpers.WebsiteUrls.GetDealerLocatorUrl()), BrowserLaunchMode.SystemPreferred);
        }

        public void OnSelectRoom(int roomId)
        {
            var roomsDataString = Settings.GetJson(Constants.KeyRoomsDatas);
            if (roomsDataString != null)
            {
                try
                {
                    var roomsData = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomsData>(roomsDataString);
                    if (roomsData != null && roomsData.Rooms != null && roomsData.Rooms.Count > 0)
                    {
                        foreach (RoomData roomData in roomsData.Rooms)
                        {
                            if (roomData.Id == roomId)
                            {
                                // Passes the stored RoomData so the room page opens this existing
                                // room rather than a blank one.
                                var roomPage = new RoomPage(new AddRoomViewModel(roomData));
                                App.Current.CALVALIXNavigation.PushAsync(roomPage);
                                return;
                            }
                        }
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        public async void OnDeleteRoom(int roomId)
        {
            // The accept button is Delete; only that choice goes on to the server call.
            bool confirmation = await App.Current.MainPage.DisplayAlert(Resources.CALVALIX.CALVALIXResources.DeleteRoomTitle, Resources.CALVALIX.CALVALIXResources.DeleteRoomDescription, Resources.CALVALIX.CALVALIXResources.Delete, Resources.CALVALIX.CALVALIXResources.Cancel);
            if (confirmation == true)
            {
                UserDialogs.Instance.ShowLoading(Resources.CALVALIX.CALVALIXResources.ConnectingToServer);
                // The server deletion runs first, and the local data changes only when it reports
                // success.
                var success = await App.Current.CALVALIXApiService.DestroyRoom(roomId);
                UserDialogs.Instance.HideLoading();

                if (success)
                {
                    var roomsData = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomsData>(Settings.GetJson(Constants.KeyRoomsDatas));
                    RoomData roomToDelete = null;

                    if(roomsData != null && roomsData.Rooms != null){
                        // The loop has no break, so if several rooms share the id, only the last
                        // of them is removed.
                        for (int i = 0; i < roomsData.Rooms.Count; i++)
                        {
                            RoomData roomData = roomsData.Rooms[i];
                            if(roomData.Id == roomId)
                            {
                                roomToDelete = roomData;
                            }
                        }
                    }

                    if(roomToDelete != null)
                    {
                        roomsData.Rooms.Remove(roomToDelete);
                    }
               
               
                    // The whole rooms object is serialized back under the same key, replacing the
                    // stored JSON.
                    Settings.SetJson(Newtonsoft.Json.JsonConvert.SerializeObject(roomsData), Constants.KeyRoomsDatas);
                    OnPropertyChanged("ShowSwipeToDelete");
                    // Tells the rest of the app that the room list changed.
                    App.Current.CALVALIXSendRoomsChangedMessage();
                }
                else
                {
                    // On failure the stored rooms stay as they were, and the user sees a
                    // connection error with only a Cancel button.
                    await App.Current.MainPage.DisplayAlert(Resources.CALVALIX.CALVALIXResources.ConnectingToServerFailedTitle, Resources.CALVALIX.CALVALIXResources.ConnectingToServerFailedMessage, null, Resources.CALVALIX.CALVALIXResources.Cancel);
                }
            }
        }
    }
}
