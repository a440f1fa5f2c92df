/*
 * Central list of CALVALIX image asset file names, so views refer to these fields instead of
 * repeating strings. Every name carries the calvalix_ prefix and a png or jpg extension.
 */
namespace IxdeNor.Helpers.CALVALIX {
    public static class Images {
        public static readonly string NavigationBarLogo = "calvalix_zenmerex_logo.png";

        public static readonly string StartPageBackgroundImage = "calvalix_startbackground.jpg";

        public static readonly string TabbarShadowImage = "calvalix_shadow.png";

        public static readonly string RightArrow = "calvalix_rightarrow.png";

        public static readonly string LeftArrow = "calvalix_icon_back.png";
        
        /// <summary>
        /// Field names do not always echo file names: CheckboxOn points at a radio-active icon and
        /// HomeIcon at a house icon. When renaming assets, search by field name.
        /// </summary>
        public static readonly string CheckboxOn = "calvalix_icon_radio_active.png";
        public static readonly string CheckboxOff = "calvalix_icon_check_empty.png";
        public static readonly string DeleteIcon = "calvalix_icon_delete.png";
        public static readonly string AddIcon = "calvalix_icon_add.png";
        public static readonly string HomeIcon = "calvalix_houseicon.png";
        public static readonly string TabbarCompletedIcon = "calvalix_icon_check.png";

        public static readonly string LocationIcon = "calvalix_icon_location.png";
        public static readonly string LocationActiveIcon = "calvalix_icon_location_active.png";

        public static readonly string RubbishIcon = "calvalix_rubbish.png";
        public static readonly string CloseIcon = "calvalix_icon_close.png";
    }
}
