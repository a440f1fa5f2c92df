/*
 * Holds the main app's image file names as static read-only strings, so pages can refer to a
 * member instead of typing a file name; nothing here loads or checks an image.
 */
namespace IxdeNor.Helpers
{
    /// <summary>
    /// File names of the main app's bundled images; each must match a resource name in the
    /// platform projects, or the image does not load.
    /// </summary>
    public static class Images
    {
        /// <summary>
        /// The backgrounds are the only .jpg names here, while icons and logos are .png, and every
        /// string includes its extension.
        /// </summary>
        public static readonly string BackgroundCALVALIX = "background_calvalix.jpg";
        public static readonly string BackgroundContact = "background_contact.jpg";
        public static readonly string BackgroundHome = "background_home.jpg";
        public static readonly string BackgroundInfo = "background_info.jpg";

        /// <summary>
        /// IconArrowForwardRed is a file of its own, separate from IconArrowForward, so both
        /// resources must exist.
        /// </summary>
        public static readonly string IconArrowBack = "icon_arrow_back.png";
        public static readonly string IconArrowForward = "icon_arrow_forward.png";
        public static readonly string IconArrowForwardRed = "icon_arrow_forward_red.png";
        public static readonly string IconCollections = "icon_collections.png";
        public static readonly string IconContact = "icon_contact.png";
        public static readonly string IconDealerLocator = "icon_dealer_locator.png";
        public static readonly string IconDownload = "icon_download.png";
        public static readonly string IconHome = "icon_home.png";
        public static readonly string IconInfo = "icon_info.png";
        public static readonly string IconInspiration = "icon_inspiration.png";
        public static readonly string IconManuals = "icon_manuals.png";
        public static readonly string IconProductConfig = "icon_product_config.png";
        public static readonly string IconSettings = "icon_settings.png";

        /// <summary>
        /// ZenmerexLogoDark is a separate resource name, not derived from ZenmerexLogo, so both
        /// files have to be bundled.
        /// </summary>
        public static readonly string ZenmerexLogo = "zenmerex_logo.png";
        public static readonly string ZenmerexLogoDark = "zenmerex_logo_dark.png";
    }
}
