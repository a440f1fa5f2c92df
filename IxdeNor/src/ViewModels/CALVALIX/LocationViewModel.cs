/*
 * Runs the first wizard step, where the user picks a country and, for countries that have regions,
 * a region. The choice is posted to the server and saved in settings before the wizard moves on.
 * The constructor loads a tuple of countries and regions from the data service and builds a picker
 * cell for the country and a title/subtitle cell for the region. It then replays the saved
 * selection through CountryPickerChanged and RegionPickerChanged. Tapping the region cell pushes a
 * RegionSelectPage, whose view model calls RegionPickerChanged with the chosen name.
 * CanChangeToTab gates leaving the step, and every method shares the two selection indices.
 */
using System;
using System.Threading.Tasks;
using IxdeNor.Resources.CALVALIX;
using System.Windows.Input;
using Xamarin.Forms;
using IxdeNor.Helpers.CALVALIX;
using Region = IxdeNor.Models.CALVALIX.Region;
using IxdeNor.Pages.CALVALIX;
using System.Collections.Generic;
using System.Linq;
using IxdeNor.Models.CALVALIX;
using Acr.UserDialogs;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class LocationViewModel : BaseViewModel, ITabChange
    {

        /// <summary>
        /// The values are compared with indices into the country list, so they hold only while that
        /// list keeps this order. Only Belgium is checked, to switch the region cell's wording.
        /// </summary>
        enum Country
        {
            Other = 0,
            Netherlands = 1,
            Belgium = 2,
            France = 3,
            Germany = 4
        }

        /// <summary>
        /// Backing fields of SelectedCountryIndex and SelectedCityIndex. The selection logic below
        /// works on indexOfSelectedCountry and indexOfSelectedRegion instead.
        /// </summary>
        private int selectedCountryIndex = 1;
        private int selectedCityIndex = 1;

        enum PickerState
        {
            None,
            CountryPicker,
            CityPicker
        }
        /// <summary>
        /// Toggled by OnTappedCountry and OnTappedCity and read by ShowCountryPicker.
        /// </summary>
        PickerState pickerState;


        private ICommand clickedNextCommand;

        /// <summary>
        /// Item1 holds the country models, Item2 the names shown in the country picker and Item3
        /// the saved country index. Item5 and Item6 hold the region names and saved region index
        /// that the constructor restores. Item7 holds one region list per country, indexed like
        /// Item1.
        /// </summary>
        Tuple<List<Models.CALVALIX.Country>, List<string>, int, List<Region>, List<string>, int, List<List<Region>>> countriesAndRegions;
        int indexOfSelectedCountry;
        /// <summary>
        /// -1 means the country has regions but none is picked yet. 0 is also used when the country
        /// has no regions, which CanChangeToTab accepts as complete.
        /// </summary>
        int indexOfSelectedRegion;

        PickerCellViewModel countrySelectCell;
        TitleSubtitleViewModel citySelectCell;

        public LocationViewModel()
        {

            TabManager.FirstTab = this;
            clickedNextCommand = new Command(ClickedNext);

            countriesAndRegions = App.Current.CALVALIXDataService.GetCountriesAndRegions();

            indexOfSelectedCountry = countriesAndRegions.Item3;
            indexOfSelectedRegion = countriesAndRegions.Item6;

            countrySelectCell = new PickerCellViewModel(CALVALIXResources.Country, countriesAndRegions.Item3, countriesAndRegions.Item2, CountryPickerChanged);

            // A saved region index of -1 or 0 leaves the cell without a value text.
            var selectedRegionName = countriesAndRegions.Item6 == -1 || countriesAndRegions.Item6 == 0 ? null : countriesAndRegions.Item5[countriesAndRegions.Item6];
            string placeholderValue = GetSelectCityOrRegionName(indexOfSelectedCountry);
            string title = GetCityOrRegionName(indexOfSelectedCountry);
            // The last argument shows the cell only when there are region names to choose from.
            citySelectCell = new TitleSubtitleViewModel(title, placeholderValue, selectedRegionName, OnRegionTapped, countriesAndRegions.Item5 != null && countriesAndRegions.Item5.Count != 0);
            OnPropertyChanged("CountrySelectCell");
            OnPropertyChanged("CitySelectCell");

            // Runs the same path as a user pick, so the region cell's placeholder, title and
            // visibility match the saved country.
            CountryPickerChanged(indexOfSelectedCountry);
            // The country change clears the region, so a saved one is picked again.
            if (countriesAndRegions.Item6 >= 0 && countriesAndRegions.Item5.Count > 0)
                RegionPickerChanged(countriesAndRegions.Item5[countriesAndRegions.Item6]);

        }

        /// <summary>
        /// Example: index 2 (Belgium) gives the region placeholder, and any other index gives the
        /// city placeholder.
        /// </summary>
        string GetSelectCityOrRegionName(int indexOfCountry)
        {
            return indexOfCountry == (int)Country.Belgium ? CALVALIXResources.ClosestRegionPlaceholder : CALVALIXResources.ClosestCityPlaceholder;
        }
        /// <summary>
        /// Belgium's title is ClosestCity and every other country's title is City. So the title and
        /// placeholder wording differ only for Belgium.
        /// </summary>
        string GetCityOrRegionName(int indexOfCountry)
        {
            return indexOfCountry == (int)Country.Belgium ? CALVALIXResources.ClosestCity : CALVALIXResources.City;
        }

        /// <summary>
        /// Re-reads the saved selection, resets both indices to it and hands the country cell its
        /// new list and index.
        /// </summary>
        public void Reset()
        {
            countriesAndRegions = App.Current.CALVALIXDataService.GetCountriesAndRegions();

            indexOfSelectedCountry = countriesAndRegions.Item3;
            indexOfSelectedRegion = countriesAndRegions.Item6;

            countrySelectCell.UpdatePicker(countriesAndRegions.Item3, countriesAndRegions.Item2);
        }

        public ICommand ClickedNextCommand { get { return clickedNextCommand; } }

        async void ClickedNext(object o)
        {
            await TabManager.SetSelectedTab(1, true);
        }

        void CountryPickerChanged(int index)
        {
            // The picker hands -1 to the view model it leaves when the wizard is reset and its
            // list is swapped: no country is chosen then, and nothing changes.
            if (index < 0)
            {
                return;
            }
            // Each later step reads the region list of this country from Item7 at the same index.
            indexOfSelectedCountry = index;
            var regions = countriesAndRegions.Item7[index];
            // No regions gives an empty list and index 0, so nothing has to be picked. With
            // regions the index becomes -1, so CanChangeToTab blocks until a region is chosen.
            if (regions == null || regions.Count() == 0)
            {
                regions = new List<Region>();
                indexOfSelectedRegion = 0;
            }
            else
            {
                indexOfSelectedRegion = -1;
            }
            List<string> cityList = regions.Select(x => x.Value).ToList();

            // The value text is cleared so a region name from the previous country does not stay
            // visible under the new one.
            citySelectCell.ShowMe = regions.Count > 0;

            if (cityList != null && cityList.Count > 0)
            {

                citySelectCell.ShowMe = true;
                citySelectCell.ValueText = null;
            }
            else
            {
                indexOfSelectedRegion = 0;
                if (citySelectCell != null)
                {

                    citySelectCell.ShowMe = false;

                }
            }
            // Refreshes the wording with the new index, because switching to or from Belgium
            // changes it.
            CitySelectCell.SetValuePlaceHolderText(GetSelectCityOrRegionName(index));
            CitySelectCell.SetTitleText(GetCityOrRegionName(index));
            OnPropertyChanged("CountrySelectCell");
            OnPropertyChanged("CitySelectCell");
        }

        /// <summary>
        /// Called by the region page and by the constructor's replay. A null name leaves the
        /// selection as it is.
        /// </summary>
        void RegionPickerChanged(string regionName)
        {
            if (regionName == null)
                return;
            List<Region> regions = countriesAndRegions.Item7[indexOfSelectedCountry];
            if (regions == null)
            {
                regions = new List<Region>();
            }

            // The first region whose Value equals the name wins. With no match the index falls
            // back to 0. Example: a name at position 3 of the list gives index 3.
            int regionIndex = 0;
            for (int j = 0; j < regions.Count; j++)
            {
                if (regions[j].Value.Equals(regionName))
                {
                    regionIndex = j;
                    break;
                }
            }

            indexOfSelectedRegion = regionIndex;

            if (citySelectCell != null)
            {
                citySelectCell.ValueText = regionName;
            }
            OnPropertyChanged("CountrySelectCell");
            OnPropertyChanged("CitySelectCell");
        }

        /// <summary>
        /// The region page gets the current country's names, the current index (so it can mark the
        /// choice) and RegionPickerChanged as its callback.
        /// </summary>
        public void OnRegionTapped()
        {
            var regions = countriesAndRegions.Item7[indexOfSelectedCountry];
            if (regions == null)
            {
                regions = new List<Region>();
                // With no region list the page opens empty and the index goes back to -1.
                indexOfSelectedRegion = -1;
            }

            RegionSelectViewModel viewModel = new RegionSelectViewModel(regions.Select(x => x.Value).ToList(), indexOfSelectedRegion, RegionPickerChanged);
            RegionSelectPage page = new RegionSelectPage();
            page.BindingContext = viewModel;

            // Called after BindingContext is set, so the list is filled on the view model the page
            // is bound to.
            viewModel.SetList();

            App.Current.CALVALIXNavigation.PushAsync(page);
        }

        public PickerCellViewModel CountrySelectCell
        {
            get
            {
                return countrySelectCell;
            }
        }

        public TitleSubtitleViewModel CitySelectCell
        {
            get
            {
                return citySelectCell;
            }
        }

        public string HeaderTitle
        {
            get
            {
                return CALVALIXResources.Location;
            }
        }

        public string HeaderDescription
        {
            get
            {
                return CALVALIXResources.LocationDescription;
            }
        }

        public string CountryDescription
        {
            get
            {
                return CALVALIXResources.Country;
            }
        }

        public string CountryValue
        {
            get
            {
                return "België";
            }
        }

        public string ClosestCityDescription
        {
            get
            {
                return CALVALIXResources.ClosestCity;
            }
        }

        /// <summary>
        /// Toggles between no picker and the country picker, then raises both visibility bindings.
        /// </summary>
        void OnTappedCountry()
        {
            pickerState = pickerState != PickerState.None ? PickerState.None : PickerState.CountryPicker;
            OnPropertyChanged("ShowCountryPicker");
            OnPropertyChanged("ShowCityPicker");
        }

        void OnTappedCity()
        {
            pickerState = pickerState != PickerState.None ? PickerState.None : PickerState.CountryPicker;
            OnPropertyChanged("ShowCityPicker");
            OnPropertyChanged("ShowCountryPicker");
        }

        public string NextButtonText
        {
            get
            {
                return CALVALIXResources.Next;
            }
        }

        /// <summary>
        /// The setter stores a new value but raises no property change.
        /// </summary>
        public int SelectedCountryIndex
        {

            get
            {
                return selectedCountryIndex;
            }

            set
            {
                if (value != selectedCountryIndex)
                {
                    selectedCountryIndex = value;
                }
            }
        }

        public int SelectedCityIndex
        {

            get
            {
                return selectedCityIndex;
            }
        }

        public bool ShowCountryPicker
        {
            get
            {
                return pickerState == PickerState.CountryPicker;
            }
        }

        public bool ShowCityPicker
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The checks run in order. Moving to tab 2 first needs stored building data. Then a region
        /// must be picked when the country has regions. Only then is the location posted.
        /// </summary>
        public async Task<bool> CanChangeToTab(int index)
        {
            if (index == 2 && string.IsNullOrEmpty(Settings.GetJson(Constants.Key_BuildingData)))
            {
                return false;
            }

            var regions = countriesAndRegions.Item7[indexOfSelectedCountry];

            // Example: a country with four regions and index -1 shows the alert and stays on this
            // tab.
            if (regions != null && regions.Count > 0 && indexOfSelectedRegion == -1)
            {
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.NoRegionSelectedTitle, CALVALIXResources.NoRegionSelectedDescription, null, CALVALIXResources.OK);
                return false;
            }
            // The loading overlay stays up until the post returns, and it is hidden before any
            // failure alert.
            UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);

            // Reached with -1 only when the country has no regions. It is set to 0 so the index
            // below is valid.
            if (indexOfSelectedRegion == -1)
                indexOfSelectedRegion = 0;

            var country = countriesAndRegions.Item1[indexOfSelectedCountry];
            int countryKey = country.Key;
            int regionKey = 0;
            if (country.Regions != null && country.Regions.Count > 0)
            {
                // The index was computed against the Item7 list, but the key comes from the
                // country model's own Regions. The two lists must keep the same order.
                regionKey = country.Regions[indexOfSelectedRegion].Key;
            }

            bool didSaveLocation = await App.Current.CALVALIXApiService.PostLocation(countryKey, regionKey);
            UserDialogs.Instance.HideLoading();

            if (!didSaveLocation)
            {
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.OK);
                return false;
            }

            // The keys are saved only after the server accepted them. MasterViewModel reads the
            // saved country to decide the location check icon, where 0 means nothing is saved.
            Settings.Set(countryKey, Constants.Key_SelectedCountry);
            Settings.Set(regionKey, Constants.Key_SelectedRegion);

            return true;
        }

    }
}
