/*
 * Hosts a Xamarin.Forms application whose constructor turns on analytics, starts an AR support
 * check, applies the stored language and builds the main navigation page. It also hosts a second
 * section, CALVALIX, which is pushed onto the main stack as its own NavigationPage. The CALVALIX
 * methods share CALVALIXNavigationPage, CALVALIXMasterViewModel, CALVALIXMainTabbedPage and
 * CALVALIXInitialStartPage. The start-page and tab methods either push a new section page or swap
 * the root of the existing one, and CALVALIXClose clears that state and pops the section. The two
 * restart methods rebuild the tabs and reset tab state while ForceFirstTab is held true.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

using IxdeNor.Dependencies;
using IxdeNor.Helpers;
using IxdeNor.Pages;
using IxdeNor.Resources;
using IxdeNor.Services;
using IxdeNor.Pages.Collections;
using CollectionsPage = IxdeNor.Pages.Collections.CollectionsPage;

using AppResources = IxdeNor.Resources.AppResources;
using CALVALIXResources = IxdeNor.Resources.CALVALIX.CALVALIXResources;
using TabManager = IxdeNor.Helpers.CALVALIX.TabManager;
using CALVALIXConstants = IxdeNor.Helpers.CALVALIX.Constants;
using CALVALIXSettings = IxdeNor.Helpers.CALVALIX.Settings;
using IxdeNor.Pages.CALVALIX;
using IxdeNor.ViewModels.CALVALIX;

namespace IxdeNor
{
    public partial class App : Application
    {
        public delegate void CALVALIXRoomsChangedHandler();
        /// <summary>
        /// Raised by CALVALIXSendRoomsChangedMessage after the tab bar icons are updated.
        /// </summary>
        public event CALVALIXRoomsChangedHandler CALVALIXOnRoomsChanged;

        public readonly IApiService ApiService = new ApiService();
        public readonly Services.CALVALIX.ApiService CALVALIXApiService = new Services.CALVALIX.ApiService(null);
        public readonly Services.CALVALIX.DataService CALVALIXDataService = new Services.CALVALIX.DataService();
        /// <summary>
        /// Set asynchronously by CheckArSupport, so it reads false until the platform check has
        /// finished.
        /// </summary>
        public static bool ArSupported;

        /// <summary>
        /// Casts Application.Current to App; a null current application yields null.
        /// </summary>
        public static new App Current => (App)Application.Current;

        public AppLanguage Language { get; private set; }

        public static IDeviceDimensions DeviceDimensions;

        public MasterTabbedPage CALVALIXMainTabbedPage;
        public Page CALVALIXInitialStartPage;
        public MasterViewModel CALVALIXMasterViewModel;
        /// <summary>
        /// Null means the section is not on the main stack; the start-page and tab methods use this
        /// to choose between pushing and swapping the root.
        /// </summary>
        NavigationPage CALVALIXNavigationPage;

        public App()
        {
            InitializeComponent();
            Analytics.Instance.SetAnalyticsEnabled(true);
            // Not awaited, so the constructor continues before ArSupported is known.
            CheckArSupport();
            // Passes false so MainPage is not built here; the next line builds it once, after the
            // culture is set.
            SetLanguage(Helpers.Settings.Language, false);
            MainPage = new NavigationPage(new MainPage());
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public void SetLanguage(AppLanguage language)
        {
            SetLanguage(language, true);
        }

        public async void HandleUrl(Uri url)
        {
            if (!url.Authority.Equals("app.example") || url.Segments.Length < 2)
            {
                return;
            }
            if (url.Segments[1] == "radiatorcollections")
            {
                await HandleRadiatorCollectionsUrl(url);
            }
        }

        async Task HandleRadiatorCollectionsUrl(Uri url)
        {
            // The last entry on the stack is the visible page.
            var topPage = MainPage.Navigation.NavigationStack[MainPage.Navigation.NavigationStack.Count - 1];
            if (topPage is CollectionsPage ||
                topPage is CollectionPage ||
                topPage is ModelPage ||
                topPage is ModelSpecsPage)
            {
                // Skips the push when the user is already in the collections flow, so the pages do
                // not stack twice.
                return;
            }

            await MainPage.Navigation.PushAsync(new CollectionsPage());
        }

        async void CheckArSupport()
        {
            ArSupported = await DependencyService.Get<IArApp>().IsSupported();
        }

        void SetLanguage(AppLanguage language, bool refresh)
        {
            // A null or unsupported language falls back to Localization.Instance.AppLanguage.
            if (language == null || !language.IsSupported)
            {
                language = Localization.Instance.AppLanguage;
            }

            Language = language;
            // Both resource classes get the same culture, so strings from either one resolve in
            // the chosen language.
            AppResources.Culture = language.CultureInfo;
            CALVALIXResources.Culture = language.CultureInfo;

            // Stored so the constructor applies it on the next launch.
            Helpers.Settings.Language = language;

            Analytics.Instance.SetUserProperty("app_language", language.ToString());

            if (refresh)
            {
                // Rebuilding MainPage recreates the pages with the new culture and drops the
                // current navigation stack.
                MainPage = new NavigationPage(new MainPage());
            }
        }


        
        public async void CALVALIXClose()
        {
            CALVALIXInitialStartPage = null;
            CALVALIXMasterViewModel = null;
            CALVALIXMainTabbedPage = null;
                        

            // Pops the top page of the main stack only if the section was pushed.
            if (CALVALIXNavigationPage != null)
                await MainPage.Navigation.PopAsync();
            CALVALIXNavigationPage = null;
        }

        public async Task CALVALIXStartTabs()
        {
            CALVALIXInitialStartPage = null;
            // Each call creates a new view model and tabbed page.
            CALVALIXMasterViewModel = new MasterViewModel();
            CALVALIXMainTabbedPage = new MasterTabbedPage(CALVALIXMasterViewModel);

            if (CALVALIXNavigationPage == null)
            {
                CALVALIXNavigationPage = new NavigationPage(CALVALIXMainTabbedPage);
                NavigationPage.SetHasNavigationBar(CALVALIXNavigationPage, false);

                await MainPage.Navigation.PushAsync(CALVALIXNavigationPage);
            }
            else
            {
                // Pushes the tabbed page onto the section stack through its root page, then
                // removes the old root, so the tabbed page takes over as root.
                await CALVALIXNavigation.NavigationStack[0].Navigation.PushAsync(CALVALIXMainTabbedPage);
                CALVALIXNavigation.RemovePage(CALVALIXNavigationPage.Navigation.NavigationStack[0]);
            }
        }

        public void CALVALIXSendRoomsChangedMessage()
        {
            // CALVALIXMasterViewModel must be set, so this is only valid while the tabs are shown.
            CALVALIXMasterViewModel.UpdateTabbarIcons();
            // The null-conditional call means having no subscribers is harmless.
            CALVALIXOnRoomsChanged?.Invoke();
        }

        public INavigation CALVALIXNavigation
        {
            get
            {
                // Throws if the section NavigationPage has not been created yet.
                return CALVALIXNavigationPage.Navigation;
            }
        }


        public async void CALVALIXPresentStartPage()
        {
            // The login state is read once, when the start page is created.
            CALVALIXInitialStartPage = new StartPage(CALVALIXApiService.IsLoggedIn());
            NavigationPage.SetHasNavigationBar(CALVALIXInitialStartPage, false);

            CALVALIXMasterViewModel = null;
            CALVALIXMainTabbedPage = null;

            if (CALVALIXNavigationPage == null)
            {
                CALVALIXNavigationPage = new NavigationPage(CALVALIXInitialStartPage);
                NavigationPage.SetHasNavigationBar(CALVALIXNavigationPage, false);

                await MainPage.Navigation.PushAsync(CALVALIXNavigationPage);
            }
            else
            {
                // Inserts the start page below the current root, then pops to root, which removes
                // every page above it.
                CALVALIXNavigation.InsertPageBefore(CALVALIXInitialStartPage, CALVALIXNavigation.NavigationStack[0]);
                await CALVALIXNavigation.NavigationStack[0].Navigation.PopToRootAsync(true);
            }
        }

        public async void CALVALIXRestartAppWithFetchedConfiguration(bool getDealersAndCollections = false)
        {
            try
            {
                // Any exception from popping the popup is swallowed so the restart continues.
                await PopupNavigation.Instance.PopAsync(false);
            }
            catch { }

            // Releases the old view model's references before CALVALIXStartTabs replaces it.
            CALVALIXMasterViewModel?.RemoveReferences();
            await CALVALIXStartTabs();

            // ForceFirstTab stays true while tabs are reset and icons and visibility are updated,
            // then it is set back to false.
            if (CALVALIXMasterViewModel != null)
                CALVALIXMasterViewModel.ForceFirstTab = true;

            TabManager.ResetTabs();
            CALVALIXMasterViewModel?.UpdateTabbarIcons();
            CALVALIXMasterViewModel?.UpdateIsVisible();
            TabManager.ResetTabs();

            if (CALVALIXMasterViewModel != null)
                CALVALIXMasterViewModel.ForceFirstTab = false;
        }
        public async void CALVALIXRestartAppWithNewConfiguration(string configName)
        {
            // A null or empty name becomes "defaultname".
            if(string.IsNullOrEmpty(configName))
                configName = "defaultname";

            UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);
            var success = await CALVALIXApiService.LoginAsyncIfNeeded(configName);
            UserDialogs.Instance.HideLoading();

            // A failed login shows an alert with only an OK button and returns without touching
            // settings or tabs.
            if (!success)
            {
                await MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.OK);
                return;
            }

            success = await CALVALIXApiService.CreateConfiguration(configName);
            // A failure here returns with no message and no state change.
            if(!success)
            {
                return;
            }

            await PopupNavigation.Instance.PopAsync(false);

            // Clears the stored country, region, building and rooms data, so the new configuration
            // starts without the previous selections.
            CALVALIXSettings.Remove(CALVALIXConstants.Key_SelectedCountry);
            CALVALIXSettings.Remove(CALVALIXConstants.Key_SelectedRegion);
            CALVALIXSettings.Remove(CALVALIXConstants.Key_BuildingData);
            CALVALIXSettings.Remove(CALVALIXConstants.KeyRoomsDatas);

            CALVALIXMasterViewModel?.RemoveReferences();
            // Unlike the fetched-configuration restart, this resets the tabs once more before
            // rebuilding them.
            TabManager.ResetTabs();
            await CALVALIXStartTabs();

            if (CALVALIXMasterViewModel != null)
                CALVALIXMasterViewModel.ForceFirstTab = true;

            TabManager.ResetTabs();
            CALVALIXMasterViewModel?.UpdateTabbarIcons();
            CALVALIXMasterViewModel?.UpdateIsVisible();
            TabManager.ResetTabs();

            if (CALVALIXMasterViewModel != null)
                CALVALIXMasterViewModel.ForceFirstTab = false;
        }
    }
}
