/*
 * Declares the analytics operations that a platform implementation supplies through Xamarin.Forms
 * DependencyService: enabling collection, naming screens, setting user properties, and logging
 * module, radiator collection, radiator model, contact, external content and AR app events.
 * Callers reach the registered implementation through Instance.
 */
using Xamarin.Forms;
using IxdeNor.Models;

namespace IxdeNor.Dependencies {
    public abstract class Analytics {
        /// <summary>
        /// Resolved through DependencyService on every access, and yields null when no
        /// implementation is registered, so calls would then throw.
        /// </summary>
        public static Analytics Instance => DependencyService.Get<Analytics>();

        /// <summary>
        /// These are constants, not abstract members, so every implementation and caller shares the
        /// same event and parameter name strings.
        /// </summary>
        public const string AddToFavorites = "add_to_favorites";
        public const string RemoveFromFavorites = "remove_from_favorites";
        public const string Contact = "contact";
        public const string ContactType = "contact_type";
        public const string OpenExternalContent = "open_external_content";
        public const string ContentId = "content_id";
        public const string OpenArApp = "open_ar_app";
        public const string ArAppIsInstalled = "ar_app_is_installed";

        public abstract void SetAnalyticsEnabled(bool enabled);
        public abstract void SetScreenName(string screenName);
        public abstract void SetUserProperty(string name, string value);

        public abstract void LogModuleSelected(string moduleId, string moduleName);
        
        public abstract void LogRadiatorCollectionSelected(RadiatorCollectionBasics collection);
        public abstract void LogRadiatorCollectionView(RadiatorCollectionBasics collection);
        
        public abstract void LogRadiatorModelSelected(RadiatorModelBasics model);
        public abstract void LogRadiatorModelView(RadiatorModelBasics model);
        public abstract void LogRadiatorModelSpecsView(RadiatorModelBasics model);
        public abstract void LogRadiatorModelFavoriteAdded(RadiatorModelBasics model);
        public abstract void LogRadiatorModelFavoriteRemoved(RadiatorModelBasics model);

        public abstract void LogContact(string contactType);
        public abstract void LogExternalContentOpened(string contentType, string contentId);

        public abstract void LogOpenArApp(string arModelId, bool arAppIsInstalled);
    }
}
