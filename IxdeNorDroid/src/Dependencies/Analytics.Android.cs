/*
 * Sends analytics events and settings from shared code to Firebase Analytics. Each Log method
 * packs its values into a Bundle of string parameters under item, content or category keys, then
 * logs one named event. Selections use the select_content event, views use view_item, and
 * favorites, contact, external content and AR-app openings use event names and parameter keys
 * inherited from the base class.
 */
using Android.OS;
using Firebase.Analytics;
using IxdeNor.Models;

namespace IxdeNor.Droid.Dependencies
{
    public class Analytics : IxdeNor.Dependencies.Analytics
    {
        /// <summary>
        /// GetInstance is called on every access using the application context, so no instance is
        /// stored in this class.
        /// </summary>
        private FirebaseAnalytics FirebaseAnalytics => FirebaseAnalytics.GetInstance(global::Android.App.Application.Context.ApplicationContext);

        public override void SetAnalyticsEnabled(bool enabled)
        {
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(enabled);
        }

        public override void SetScreenName(string screenName)
        {
            var analyticsLog = new Bundle();
            // Screens are reported as a screen_view event with a screen_name parameter, not
            // through a dedicated screen API.
            analyticsLog.PutString("screen_name", screenName);
            FirebaseAnalytics.LogEvent("screen_view", analyticsLog);
        }

        public override void SetUserProperty(string name, string value)
        {
            // Passes the name and value straight through; any restriction on property names or
            // values is applied by Firebase.
            FirebaseAnalytics.SetUserProperty(name, value);
        }

        public override void LogModuleSelected(string moduleId, string moduleName)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", moduleId);
            analyticsLog.PutString("item_name", moduleName);
            analyticsLog.PutString("content_type", "module");
            // content_type tells the module, collection and model selections apart, since all
            // three share the select_content event.
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.SelectContent, analyticsLog);
        }

        public override void LogRadiatorCollectionSelected(RadiatorCollectionBasics collection)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", collection.Id);
            analyticsLog.PutString("item_name", collection.Name);
            analyticsLog.PutString("content_type", "radiator_collection");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.SelectContent, analyticsLog);
        }

        public override void LogRadiatorCollectionView(RadiatorCollectionBasics collection)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", collection.Id);
            analyticsLog.PutString("item_name", collection.Name);
            // item_category separates the collection, model and model-specs views, which all share
            // the view_item event.
            analyticsLog.PutString("item_category", "Radiator Collection");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.ViewItem, analyticsLog);
        }

        public override void LogRadiatorModelSelected(RadiatorModelBasics model)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", model.Id);
            analyticsLog.PutString("item_name", model.Name);
            analyticsLog.PutString("content_type", "radiator_model");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.SelectContent, analyticsLog);
        }

        public override void LogRadiatorModelView(RadiatorModelBasics model)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", model.Id);
            analyticsLog.PutString("item_name", model.Name);
            analyticsLog.PutString("item_category", "Radiator Model");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.ViewItem, analyticsLog);
        }

        public override void LogRadiatorModelSpecsView(RadiatorModelBasics model)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", model.Id);
            analyticsLog.PutString("item_name", model.Name);
            analyticsLog.PutString("item_category", "Radiator Model Specs");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.ViewItem, analyticsLog);
        }

        public override void LogRadiatorModelFavoriteAdded(RadiatorModelBasics model)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", model.Id);
            analyticsLog.PutString("item_name", model.Name);
            analyticsLog.PutString("item_category", "Radiator Model");
            // AddToFavorites is an inherited event name; the removal event below uses the same
            // parameters under a different name.
            FirebaseAnalytics.LogEvent(AddToFavorites, analyticsLog);
        }

        public override void LogRadiatorModelFavoriteRemoved(RadiatorModelBasics model)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", model.Id);
            analyticsLog.PutString("item_name", model.Name);
            analyticsLog.PutString("item_category", "Radiator Model");
            FirebaseAnalytics.LogEvent(RemoveFromFavorites, analyticsLog);
        }

        public override void LogContact(string contactType)
        {
            var analyticsLog = new Bundle();
            // ContactType is an inherited parameter key, and the caller's contact type becomes its
            // value.
            analyticsLog.PutString(ContactType, contactType);
            FirebaseAnalytics.LogEvent(Contact, analyticsLog);
        }

        public override void LogExternalContentOpened(string contentType, string contentId)
        {
            var analyticsLog = new Bundle();
            // The content id goes under the inherited ContentId key, while the content type uses
            // the standard content_type key.
            analyticsLog.PutString(ContentId, contentId);
            analyticsLog.PutString("content_type", contentType);
            FirebaseAnalytics.LogEvent(OpenExternalContent, analyticsLog);
        }

        public override void LogOpenArApp(string arModelId, bool arAppIsInstalled)
        {
            var analyticsLog = new Bundle();
            analyticsLog.PutString("item_id", arModelId);
            // The flag is logged as the string "yes" or "no", because every parameter in these
            // bundles is a string.
            analyticsLog.PutString(ArAppIsInstalled, arAppIsInstalled ? "yes" : "no");
            FirebaseAnalytics.LogEvent(OpenArApp, analyticsLog);
        }
    }
}
