/*
 * Tracks which of three tabs, numbered 0 to 2, is selected, and lets the current tab veto leaving
 * it. Each tab's ITabChange handler is registered in FirstTab, SecondTab or ThirdTab.
 * SetSelectedTab asks the handler of the tab being left; only on approval does it store the new
 * index, raise OnTabShouldChange and refresh the tab bar icons through the app's master view
 * model. The state is static and shared by the whole app.
 */
using System.Threading.Tasks;

namespace IxdeNor.Helpers.CALVALIX {
    public static class TabManager {
        public delegate void ChangeToTabHandler(int index);
        public static event ChangeToTabHandler OnTabShouldChange;

        public static ITabChange FirstTab = null;
        public static ITabChange SecondTab = null;
        public static ITabChange ThirdTab = null;

        /// <summary>
        /// Starts at tab 0 and returns there through ResetTabs, which skips the handlers and the
        /// event.
        /// </summary>
        static int selectedTab = 0;

        public static void Setup() {
        }

        public static void ResetTabs() {
            selectedTab = 0;
        }

        public static bool ShowTab(int index) {
            return index == selectedTab;
        }

        public static int SelectedTab {
            get {
                return selectedTab;
            }
        }

        public static async Task<bool> SetSelectedTab(int newTab, bool changeTab = true) {
            // Reselecting the current tab returns false, so false means either refused or nothing
            // to do.
            if (newTab == selectedTab) {
                return false;
            }

            if (selectedTab == 0) {
                // From tab 0, only targets 1 and 2 are considered. Any other index falls through
                // the later checks, which no longer match, and ends at false.
                if (newTab == 1 || newTab == 2) {
                    if (FirstTab != null) {
                        var canChangeTab = await FirstTab.CanChangeToTab(newTab);

                        if (canChangeTab) {
                            selectedTab = newTab;
                            //change own tab if possible
                            if (changeTab && OnTabShouldChange != null) {
                                OnTabShouldChange.Invoke(selectedTab);
                            }

                            App.Current.CALVALIXMasterViewModel.UpdateTabbarIcons();
                        }
                        return canChangeTab;
                    }
                    else {
                        return false;
                    }
                }
            }

            if (selectedTab == 1) {
                if (SecondTab != null) {
                    var canChangeTab = await SecondTab.CanChangeToTab(newTab);

                    if (canChangeTab) {
                        selectedTab = newTab;
                        //change own tab if possible
                        if (changeTab && OnTabShouldChange != null) {
                            OnTabShouldChange.Invoke(selectedTab);
                        }

                        App.Current.CALVALIXMasterViewModel.UpdateTabbarIcons();
                    }
                    return canChangeTab;
                }
            }

            if (selectedTab == 2) {
                if (ThirdTab != null) {
                    var canChangeTab = await ThirdTab.CanChangeToTab(newTab);

                    if (canChangeTab) {
                        selectedTab = newTab;
                        //change own tab if possible
                        if (changeTab && OnTabShouldChange != null) {
                            OnTabShouldChange.Invoke(selectedTab);
                        }

                        App.Current.CALVALIXMasterViewModel.UpdateTabbarIcons();
                    }
                    return canChangeTab;
                }
            }
            return false;
        }
    }
}
