/*
 * Hosts the three wizard steps (location, house and rooms) and the tab bar around them. It creates
 * one view model per step and subscribes ChangeTab to TabManager.OnTabShouldChange. Every tab
 * switch then refreshes the slider colours, each step's visibility and the Show*Tab flags. Tab
 * taps go to TabManager.SetSelectedTab, and the home tap is debounced. ResetAllViewModels returns
 * to the first tab and replaces the step view models, and RemoveReferences undoes the event
 * subscription. The check icons read stored settings on each get, so they change only when
 * UpdateTabbarIcons raises their bindings.
 */
using System;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Pages.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class MasterViewModel : BaseViewModel
    {
        LocationViewModel locationViewModel;
        HouseViewModel houseViewModel;
        RoomsViewModel roomsViewModel;

        ICommand tapCommand;
        ICommand tappedHomeCommand;
        ICommand tappedLocationCommand;

        DateTime lastTimeHomeTapped;

        public MasterViewModel()
        {
            // Creating a LocationViewModel also registers it as TabManager.FirstTab. So each new
            // one replaces the registered first tab.
            locationViewModel = new LocationViewModel();
            houseViewModel = new HouseViewModel();
            roomsViewModel = new RoomsViewModel();
            tapCommand = new Command(OnTapped);
            tappedHomeCommand = new Command(OnHomeTapped);
            tappedLocationCommand = new Command(OnLocationTapped);


            // The subscription keeps this view model reachable from TabManager until
            // RemoveReferences removes it.
            TabManager.OnTabShouldChange += ChangeTab;

        }

        /// <summary>
        /// Re-raises every tab-dependent binding. The values come from the base class Show*Tab
        /// flags, which the slider colours also read.
        /// </summary>
        public void ChangeTab(int index)
        {
            OnPropertyChanged("FirstSliderColor");
            OnPropertyChanged("SecondSliderColor");
            OnPropertyChanged("ThirdSliderColor");

            if (locationViewModel != null)
            {
                locationViewModel.UpdateIsVisible();
            }
            if (houseViewModel != null)
            {
                houseViewModel.UpdateIsVisible();
            }
            if (roomsViewModel != null)
            {
                roomsViewModel.UpdateIsVisible();
            }
            OnPropertyChanged("ShowFirstTab");
            OnPropertyChanged("ShowSecondTab");
            OnPropertyChanged("ShowThirdTab");

        }

        public ICommand TapCommand { get { return tapCommand; } }
        public ICommand TappedHomeCommand { get { return tappedHomeCommand; } }
        public ICommand TappedLocationCommand { get { return tappedLocationCommand; } }

        /// <summary>
        /// The command parameter is the tab name, "Tab0" to "Tab2". Any other string does nothing,
        /// and a non-string parameter fails the cast.
        /// </summary>
        async void OnTapped(object s)
        {
            var tabName = (string)s;
            if (tabName == "Tab0")
            {
                await TabManager.SetSelectedTab(0, true);
            }
            else if (tabName == "Tab1")
            {
                await TabManager.SetSelectedTab(1, true);
            }
            else if (tabName == "Tab2")
            {
                await TabManager.SetSelectedTab(2, true);
            }
        }

        //Home Command
        void OnHomeTapped(object s)
        {
            //present home page
            if (lastTimeHomeTapped == DateTime.MinValue || (DateTime.Now - lastTimeHomeTapped).TotalSeconds > 1.3)
            {
                lastTimeHomeTapped = DateTime.Now;

                App.Current.CALVALIXPresentStartPage();
            }
        }

        void OnLocationTapped(object s)
        {

        }

        public string LocationIcon { get { return Images.LocationIcon; } }
        public string HomeIcon { get { return Images.LeftArrow; } }

        /// <summary>
        /// The order matters. The tabs are reset and tab 0 is shown on the current step view
        /// models. Then new ones are created and the pages are reset. Last, Location, House and
        /// Rooms are raised so bindings move to the new objects.
        /// </summary>
        public void ResetAllViewModels()
        {
            TabManager.ResetTabs();
            ChangeTab(0);
            UpdateTabbarIcons();

            locationViewModel = new LocationViewModel();
            houseViewModel = new HouseViewModel();
            roomsViewModel = new RoomsViewModel();

            if (App.Current.CALVALIXMainTabbedPage != null)
            {
                App.Current.CALVALIXMainTabbedPage.ResetPages();
            }

            OnPropertyChanged("Location");
            OnPropertyChanged("House");
            OnPropertyChanged("Rooms");
        }

        public void UpdateTabbarIcons()
        {
            OnPropertyChanged("LocationCheckIcon");
            OnPropertyChanged("HouseCheckIcon");
            OnPropertyChanged("RoomsCheckIcon");
        }

        public string LocationCheckIcon
        {
            get
            {
                // A saved country key of 0 means no location has been stored, so no check icon is
                // shown.
                if (IxdeNor.Helpers.CALVALIX.Settings.GetInt(IxdeNor.Helpers.CALVALIX.Constants.Key_SelectedCountry) == 0)
                {
                    return null;
                }
                return Images.TabbarCompletedIcon;
            }
        }
        public string HouseCheckIcon
        {
            get
            {
                // The house step counts as done as soon as any building JSON is stored.
                if (string.IsNullOrEmpty(Settings.GetJson(Constants.Key_BuildingData)))
                {
                    return null;
                }
                return Images.TabbarCompletedIcon;
            }
        }
        public string RoomsCheckIcon
        {
            get
            {
                // The rooms step counts as done only when the stored JSON parses into RoomsData
                // with at least one room. Parse errors give no icon rather than an exception.
                if (string.IsNullOrEmpty(Settings.GetJson(Constants.KeyRoomsDatas)))
                {
                    return null;
                }

                var roomsDataJsonString = Settings.GetJson(Constants.KeyRoomsDatas);
                if (string.IsNullOrEmpty(roomsDataJsonString))
                {
                    return null;
                }
                else
                {
                    try
                    {
                        var roomsData = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.CALVALIX.RoomsData>(roomsDataJsonString);
                        if (roomsData != null && roomsData.Rooms != null && roomsData.Rooms.Count > 0)
                        {
                            return Images.TabbarCompletedIcon;
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
                return null;
            }
        }

        public LocationViewModel Location
        {
            get
            {
                return locationViewModel;
            }
        }

        public HouseViewModel House
        {
            get
            {
                return houseViewModel;
            }
        }

        public RoomsViewModel Rooms
        {
            get
            {
                return roomsViewModel;
            }
        }

        public void RemoveReferences()
        {
            TabManager.ResetTabs();
            TabManager.OnTabShouldChange -= ChangeTab;
        }

        public string FirstTabText
        {
            get
            {
                return CALVALIXResources.Location;
            }
        }

        public string SecondTabText
        {
            get
            {
                return CALVALIXResources.House;
            }
        }

        public string ThirdTabText
        {
            get
            {
                return CALVALIXResources.Rooms;
            }
        }

        public bool ShowFirstTab
        {
            get
            {
                return base.ShowFirstTab;
            }
        }

        public bool ShowSecondTab
        {
            get
            {
                return base.ShowSecondTab;
            }
        }

        public bool ShowThirdTab
        {
            get
            {
                return base.ShowThirdTab;
            }
        }

        /// <summary>
        /// Each slider shows the selected colour only while its tab's Show flag is set.
        /// </summary>
        public Color FirstSliderColor
        {
            get
            {
                if (!ShowFirstTab)
                {
                    return Colors.TabSliderNormalColor;
                }
                return Colors.TabSliderSelectedColor;
            }
        }

        public Color SecondSliderColor
        {
            get
            {
                if (!ShowSecondTab)
                {
                    return Colors.TabSliderNormalColor;
                }
                return Colors.TabSliderSelectedColor;

            }
        }

        public Color ThirdSliderColor
        {
            get
            {
                if (!ShowThirdTab)
                {
                    return Colors.TabSliderNormalColor;
                }
                return Colors.TabSliderSelectedColor;
            }
        }
    }
}
