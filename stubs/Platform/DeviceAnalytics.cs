// Stand-in for the phone's analytics (on Android: Firebase Analytics) and its system language:
// the analytics events are reported as the Android app sends them (event name and parameters),
// the system language is the phone's option.
using System.Globalization;
using IxdeNor.Models;

namespace IxdeNor.Platform
{
    sealed class DeviceAnalytics : Dependencies.Analytics
    {
        readonly Phone phone;

        public DeviceAnalytics(Phone phone)
        {
            this.phone = phone;
        }

        /// <summary>
        /// Each event only becomes one reported text line, the name followed by the parameters;
        /// nothing is sent to Firebase.
        /// </summary>
        void Log(string name, params string[] parameters)
        {
            phone.Report($"analytics: {name} {string.Join(" ", parameters)}".TrimEnd());
        }

        /// <summary>
        /// Disabling only reports this line, and later events are still reported, whereas Firebase
        /// stops collecting events while collection is disabled.
        /// </summary>
        public override void SetAnalyticsEnabled(bool enabled) => Log("collection_enabled", $"enabled={enabled}");
        public override void SetScreenName(string screenName) => Log("screen_view", $"screen_name={screenName}");
        public override void SetUserProperty(string name, string value) => Log("user_property", $"{name}={value}");

        public override void LogModuleSelected(string moduleId, string moduleName) =>
            Log("select_content", $"item_id={moduleId}", $"item_name={moduleName}", "content_type=module");

        public override void LogRadiatorCollectionSelected(RadiatorCollectionBasics collection) =>
            Log("select_content", $"item_id={collection.Id}", $"item_name={collection.Name}", "content_type=radiator_collection");

        public override void LogRadiatorCollectionView(RadiatorCollectionBasics collection) =>
            Log("view_item", $"item_id={collection.Id}", $"item_name={collection.Name}", "item_category=Radiator Collection");

        public override void LogRadiatorModelSelected(RadiatorModelBasics model) =>
            Log("select_content", $"item_id={model.Id}", $"item_name={model.Name}", "content_type=radiator_model");

        public override void LogRadiatorModelView(RadiatorModelBasics model) =>
            Log("view_item", $"item_id={model.Id}", $"item_name={model.Name}", "item_category=Radiator Model");

        public override void LogRadiatorModelSpecsView(RadiatorModelBasics model) =>
            Log("view_item", $"item_id={model.Id}", $"item_name={model.Name}", "item_category=Radiator Model Specs");

        public override void LogRadiatorModelFavoriteAdded(RadiatorModelBasics model) =>
            Log(AddToFavorites, $"item_id={model.Id}", $"item_name={model.Name}", "item_category=Radiator Model");

        public override void LogRadiatorModelFavoriteRemoved(RadiatorModelBasics model) =>
            Log(RemoveFromFavorites, $"item_id={model.Id}", $"item_name={model.Name}", "item_category=Radiator Model");

        public override void LogContact(string contactType) => Log(Contact, $"{ContactType}={contactType}");

        public override void LogExternalContentOpened(string contentType, string contentId) =>
            Log(OpenExternalContent, $"{ContentId}={contentId}", $"content_type={contentType}");

        public override void LogOpenArApp(string arModelId, bool arAppIsInstalled) =>
            Log(OpenArApp, $"item_id={arModelId}", $"{ArAppIsInstalled}={(arAppIsInstalled ? "yes" : "no")}");
    }

    sealed class DeviceLocalization : Dependencies.Localization
    {
        readonly Phone phone;

        public DeviceLocalization(Phone phone)
        {
            this.phone = phone;
        }

        protected override CultureInfo SystemLanguage => new CultureInfo(phone.Options.SystemCulture);
    }
}
