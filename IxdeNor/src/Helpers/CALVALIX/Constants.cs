using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace IxdeNor.Helpers.CALVALIX {
    /// <summary>
    /// Addresses, request paths, settings keys and fonts of the configurator, and the parsing of
    /// the numbers typed into its entry fields.
    /// </summary>
    public static partial class Constants {
        /// <summary>
        /// Base address of the configurator API. The setting CALVALIX_API_URL replaces it (for
        /// example to point the app at a local server). It always ends in "/", because the paths
        /// below are relative to it. The setting is read on each use, so an app created after it
        /// changes (a test's own server) uses the new address.
        /// </summary>
        public static string ApiUrl => WithTrailingSlash(Environment.GetEnvironmentVariable("CALVALIX_API_URL") ?? "https://calvalix.zenmerex.com/api/");

        /// <summary>
        /// Base address of the dealer client, on the same server as ApiUrl.
        /// </summary>
        public static string GetDealers => ApiUrl + "dealers/";

        /// <summary>
        /// The app's service account, sent with every login.
        /// </summary>
        public static readonly string ApiUser = "app@calvalix.zenmerex.com";
        public static readonly string ApiPassword = "calvalix-mobile-app";

        // Paths relative to ApiUrl. {0} is the configuration id, {1} and {2} the ids named beside
        // each path. RoomPutPath and RoomDeleteDestroyPath end in "/" because the room id is
        // appended to them.
        public static readonly string LoginPostPath = "login";
        public static readonly string MetaGetPath = "meta";
        public static readonly string CreateConfigurationsPath = "configurations";
        public static readonly string GetConfigurationsPath = "configurations";
        public static readonly string GetConfigurationWithCode = "configurations/by-code";
        public static readonly string PostConfigurationDuplicate = "configurations/duplicate";
        public static readonly string LocationPostPath = "configurations/{0}/location";
        public static readonly string BuildingPostPath = "configurations/{0}/building";
        public static readonly string Share = "configurations/{0}/share";
        public static readonly string GetCollectionsPath = "configurations/{0}/collections";
        // {1}: collection id.
        public static readonly string GetProductFamiliesPath = "configurations/{0}/collections/{1}/product-families";
        // {1}: product family id.
        public static readonly string GetColorsAndConnections = "configurations/{0}/product-families/{1}/options";
        // {1}: product family id, {2}: room id.
        public static readonly string GetArticles = "configurations/{0}/product-families/{1}/rooms/{2}/articles";
        public static readonly string RoomsGetPath = "configurations/{0}/rooms";
        public static readonly string RoomPostPath = "configurations/{0}/rooms";
        public static readonly string RoomPutPath = "configurations/{0}/rooms/";
        public static readonly string RoomDeleteDestroyPath = "configurations/{0}/rooms/";
        // {1}: room id.
        public static readonly string AddCollectionsToRoom = "configurations/{0}/rooms/{1}/collections";
        public static readonly string AddRadiatorToRoom = "configurations/{0}/rooms/{1}/radiators";
        // {1}: room id, {2}: radiator id.
        public static readonly string ChangeRadiator = "configurations/{0}/rooms/{1}/radiators/{2}";
        public static readonly string DeleteRadiator = "configurations/{0}/rooms/{1}/radiators/{2}";

        // Font names, the same as the ProximaNovaCondensed entries of App.xaml.
        public static readonly string BoldFontAndroid = "proxima-nova-condensed-bold.ttf#Proxima Nova Condensed";
        public static readonly string BoldFontiOS = "ProximaNovaCond-Bold";
        public static readonly string RegularFontAndroid = "proxima-nova-condensed.otf#Proxima Nova Condensed";
        public static readonly string RegularFontiOS = "ProximaNovaCond-Regular";

        // Keys of the stored values; Settings adds its own prefix to each.
        public static readonly string Key_Token = "token";
        public static readonly string Key_ConfigurationId = "configuration_id";
        public static readonly string Key_ConfigurationCode = "configuration_code";
        public static readonly string Key_ConfigurationName = "configuration_name";
        public static readonly string Key_ConfigurationLanguage = "configuration_language";
        public static readonly string Key_MetaOptions = "meta_options";
        public static readonly string Key_BuildingData = "building_data";
        public static readonly string KeyRoomsDatas = "rooms_data";
        public static readonly string Key_CollectionsData = "collections_data";
        public static readonly string Key_SelectedCountry = "selected_country";
        public static readonly string Key_SelectedRegion = "selected_region";
        public static readonly string Key_ShareName = "share_name";
        public static readonly string Key_ShareEmail = "share_email";

        /// <summary>
        /// Reads a number typed into an entry, kept as typed (a lambda of 0.035 stays 0.035, whatever
        /// decimals the caller names). Both "," and "." are
        /// taken as the decimal sign, so "1,5" and "1.5" both give 1.5. An empty field gives -1;
        /// text that is not a number, or a negative number, gives -2. Callers therefore read any
        /// value below 0 as unusable and -2 or lower as "not a number".
        /// </summary>
        public static float EntryValueToFloat(string value, int decimals) {
            if (string.IsNullOrWhiteSpace(value)) return -1;

            double number;
            if (!double.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                || double.IsNaN(number) || double.IsInfinity(number) || number < 0) {
                return -2;
            }

            return (float)number;
        }

        /// <summary>
        /// A plain shape check: one "@", no spaces, and a dot in the domain part.
        /// </summary>
        public static bool IsValidEmail(string email) {
            if (string.IsNullOrEmpty(email)) return false;

            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }

        static string WithTrailingSlash(string url) {
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
