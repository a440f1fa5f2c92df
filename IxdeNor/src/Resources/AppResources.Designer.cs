namespace IxdeNor.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IxdeNor.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string HomeHeaderTitle {
            get {
                return ResourceManager.GetString("HomeHeaderTitle", resourceCulture);
            }
        }
        
        public static string PageHomeTitle {
            get {
                return ResourceManager.GetString("PageHomeTitle", resourceCulture);
            }
        }
        
        public static string PageContactTitle {
            get {
                return ResourceManager.GetString("PageContactTitle", resourceCulture);
            }
        }
        
        public static string PageSettingsTitle {
            get {
                return ResourceManager.GetString("PageSettingsTitle", resourceCulture);
            }
        }
        
        public static string PageInfoTitle {
            get {
                return ResourceManager.GetString("PageInfoTitle", resourceCulture);
            }
        }
        
        public static string AppCollectionsTitle {
            get {
                return ResourceManager.GetString("AppCollectionsTitle", resourceCulture);
            }
        }
        
        public static string AppCollectionsTitleShort {
            get {
                return ResourceManager.GetString("AppCollectionsTitleShort", resourceCulture);
            }
        }
        
        public static string AppCollectionsSubTitle {
            get {
                return ResourceManager.GetString("AppCollectionsSubTitle", resourceCulture);
            }
        }
        
        public static string AppManualsTitle {
            get {
                return ResourceManager.GetString("AppManualsTitle", resourceCulture);
            }
        }
        
        public static string AppCalvalixTitle {
            get {
                return ResourceManager.GetString("AppCalvalixTitle", resourceCulture);
            }
        }
        
        public static string AppDealerLocatorTitle {
            get {
                return ResourceManager.GetString("AppDealerLocatorTitle", resourceCulture);
            }
        }
        
        public static string AppInspirationTitle {
            get {
                return ResourceManager.GetString("AppInspirationTitle", resourceCulture);
            }
        }
        
        public static string CollectionsLoadingError {
            get {
                return ResourceManager.GetString("CollectionsLoadingError", resourceCulture);
            }
        }
        
        public static string CollectionsFilterTitle {
            get {
                return ResourceManager.GetString("CollectionsFilterTitle", resourceCulture);
            }
        }
        
        public static string CollectionsFilterDialogTitle {
            get {
                return ResourceManager.GetString("CollectionsFilterDialogTitle", resourceCulture);
            }
        }
        
        public static string CollectionsFilterDialogDesc {
            get {
                return ResourceManager.GetString("CollectionsFilterDialogDesc", resourceCulture);
            }
        }
        
        public static string CollectionsFilterDialogAllRadiators {
            get {
                return ResourceManager.GetString("CollectionsFilterDialogAllRadiators", resourceCulture);
            }
        }
        
        public static string CollectionsEmptyResult {
            get {
                return ResourceManager.GetString("CollectionsEmptyResult", resourceCulture);
            }
        }
        
        public static string CollectionSelectModel {
            get {
                return ResourceManager.GetString("CollectionSelectModel", resourceCulture);
            }
        }
        
        public static string CollectionModelsLoadingError {
            get {
                return ResourceManager.GetString("CollectionModelsLoadingError", resourceCulture);
            }
        }
        
        public static string CollectionModelLoadingError {
            get {
                return ResourceManager.GetString("CollectionModelLoadingError", resourceCulture);
            }
        }
        
        public static string CollectionModelShowSpecs {
            get {
                return ResourceManager.GetString("CollectionModelShowSpecs", resourceCulture);
            }
        }
        
        public static string CollectionModelOpenDealerLocator {
            get {
                return ResourceManager.GetString("CollectionModelOpenDealerLocator", resourceCulture);
            }
        }
        
        public static string CollectionModelViewInAr {
            get {
                return ResourceManager.GetString("CollectionModelViewInAr", resourceCulture);
            }
        }
        
        public static string CollectionModelArUnavailable {
            get {
                return ResourceManager.GetString("CollectionModelArUnavailable", resourceCulture);
            }
        }
        
        public static string CollectionModelPickArDimensionTitle {
            get {
                return ResourceManager.GetString("CollectionModelPickArDimensionTitle", resourceCulture);
            }
        }
        
        public static string CollectionModelPickArDimensionDesc {
            get {
                return ResourceManager.GetString("CollectionModelPickArDimensionDesc", resourceCulture);
            }
        }
        
        public static string CollectionModelArDimension {
            get {
                return ResourceManager.GetString("CollectionModelArDimension", resourceCulture);
            }
        }
        
        public static string CollectionModelArDimensionWithDepth {
            get {
                return ResourceManager.GetString("CollectionModelArDimensionWithDepth", resourceCulture);
            }
        }
        
        public static string CollectionModelArDimensionUnavailable {
            get {
                return ResourceManager.GetString("CollectionModelArDimensionUnavailable", resourceCulture);
            }
        }
        
        public static string CollectionModelSpecsTitle {
            get {
                return ResourceManager.GetString("CollectionModelSpecsTitle", resourceCulture);
            }
        }
        
        public static string CollectionModelSpecsWidth {
            get {
                return ResourceManager.GetString("CollectionModelSpecsWidth", resourceCulture);
            }
        }
        
        public static string CollectionModelSpecsHeight {
            get {
                return ResourceManager.GetString("CollectionModelSpecsHeight", resourceCulture);
            }
        }
        
        public static string CollectionModelSpecsDepth {
            get {
                return ResourceManager.GetString("CollectionModelSpecsDepth", resourceCulture);
            }
        }
        
        public static string CollectionFavoriteModelsTitle {
            get {
                return ResourceManager.GetString("CollectionFavoriteModelsTitle", resourceCulture);
            }
        }
        
        public static string DownloadArAppDialogTitle {
            get {
                return ResourceManager.GetString("DownloadArAppDialogTitle", resourceCulture);
            }
        }
        
        public static string DownloadArAppDialogDesc {
            get {
                return ResourceManager.GetString("DownloadArAppDialogDesc", resourceCulture);
            }
        }
        
        public static string DownloadArAppDialogDownload {
            get {
                return ResourceManager.GetString("DownloadArAppDialogDownload", resourceCulture);
            }
        }
        
        public static string InfoTitle {
            get {
                return ResourceManager.GetString("InfoTitle", resourceCulture);
            }
        }
        
        public static string InfoDesc {
            get {
                return ResourceManager.GetString("InfoDesc", resourceCulture);
            }
        }
        
        public static string InfoGoToWebsite {
            get {
                return ResourceManager.GetString("InfoGoToWebsite", resourceCulture);
            }
        }
        
        public static string ContactTitle {
            get {
                return ResourceManager.GetString("ContactTitle", resourceCulture);
            }
        }
        
        public static string ContactLogo {
            get {
                return ResourceManager.GetString("ContactLogo", resourceCulture);
            }
        }
        
        public static string ContactAddress {
            get {
                return ResourceManager.GetString("ContactAddress", resourceCulture);
            }
        }
        
        public static string ContactWebsite {
            get {
                return ResourceManager.GetString("ContactWebsite", resourceCulture);
            }
        }
        
        public static string ContactWebsitePrefix {
            get {
                return ResourceManager.GetString("ContactWebsitePrefix", resourceCulture);
            }
        }
        
        public static string ContactEmail {
            get {
                return ResourceManager.GetString("ContactEmail", resourceCulture);
            }
        }
        
        public static string ContactEmailPrefix {
            get {
                return ResourceManager.GetString("ContactEmailPrefix", resourceCulture);
            }
        }
        
        public static string ContactPhone {
            get {
                return ResourceManager.GetString("ContactPhone", resourceCulture);
            }
        }
        
        public static string ContactPhonePrefix {
            get {
                return ResourceManager.GetString("ContactPhonePrefix", resourceCulture);
            }
        }
        
        public static string InspirationTitle {
            get {
                return ResourceManager.GetString("InspirationTitle", resourceCulture);
            }
        }
        
        public static string InspirationPdf {
            get {
                return ResourceManager.GetString("InspirationPdf", resourceCulture);
            }
        }
        
        public static string InspirationVideos {
            get {
                return ResourceManager.GetString("InspirationVideos", resourceCulture);
            }
        }
        
        public static string InspirationPhotos {
            get {
                return ResourceManager.GetString("InspirationPhotos", resourceCulture);
            }
        }
        
        public static string InspirationColors {
            get {
                return ResourceManager.GetString("InspirationColors", resourceCulture);
            }
        }
        
        public static string SettingsCountryTitle {
            get {
                return ResourceManager.GetString("SettingsCountryTitle", resourceCulture);
            }
        }
        
        public static string SettingsCountryPickerTitle {
            get {
                return ResourceManager.GetString("SettingsCountryPickerTitle", resourceCulture);
            }
        }
        
        public static string SettingsCountryPickerDesc {
            get {
                return ResourceManager.GetString("SettingsCountryPickerDesc", resourceCulture);
            }
        }
        
        public static string FindManualErrorTitle {
            get {
                return ResourceManager.GetString("FindManualErrorTitle", resourceCulture);
            }
        }
        
        public static string FindManualErrorDesc {
            get {
                return ResourceManager.GetString("FindManualErrorDesc", resourceCulture);
            }
        }
        
        public static string FindManualDesc {
            get {
                return ResourceManager.GetString("FindManualDesc", resourceCulture);
            }
        }
        
        public static string FindManualSelectRadiatorCollection {
            get {
                return ResourceManager.GetString("FindManualSelectRadiatorCollection", resourceCulture);
            }
        }
        
        public static string FindManualSelectRadiatorCollectionPickerDesc {
            get {
                return ResourceManager.GetString("FindManualSelectRadiatorCollectionPickerDesc", resourceCulture);
            }
        }
        
        public static string FindManualSelectRadiatorModel {
            get {
                return ResourceManager.GetString("FindManualSelectRadiatorModel", resourceCulture);
            }
        }
        
        public static string FindManualSelectRadiatorModelPickerDesc {
            get {
                return ResourceManager.GetString("FindManualSelectRadiatorModelPickerDesc", resourceCulture);
            }
        }
        
        public static string FindManualViewManuals {
            get {
                return ResourceManager.GetString("FindManualViewManuals", resourceCulture);
            }
        }
        
        public static string RadiatorManualsNoResults {
            get {
                return ResourceManager.GetString("RadiatorManualsNoResults", resourceCulture);
            }
        }
        
        public static string RadiatorManualsConnectionDiagrams {
            get {
                return ResourceManager.GetString("RadiatorManualsConnectionDiagrams", resourceCulture);
            }
        }
        
        public static string RadiatorManualsManuals {
            get {
                return ResourceManager.GetString("RadiatorManualsManuals", resourceCulture);
            }
        }
        
        public static string RadiatorManualDescription {
            get {
                return ResourceManager.GetString("RadiatorManualDescription", resourceCulture);
            }
        }
        
        public static string RadiatorManualDescriptionDownloaded {
            get {
                return ResourceManager.GetString("RadiatorManualDescriptionDownloaded", resourceCulture);
            }
        }
        
        public static string RadiatorManualDescriptionUpdateAvailable {
            get {
                return ResourceManager.GetString("RadiatorManualDescriptionUpdateAvailable", resourceCulture);
            }
        }
    }
}
