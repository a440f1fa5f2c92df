/*
 * Supplies an abstract base for view models: it raises property-change notifications for bindings,
 * decides which of three tabs is visible, and exposes fixed styling values. Tab visibility comes
 * from a force flag that overrides TabManager, and bindings learn of changes only when
 * UpdateIsVisible is called. The styling getters read shared Colors, Images, Constants and
 * App.DeviceDimensions values, and some of them also branch on Device.RuntimePlatform. Most
 * getters compute their value on every read and keep no state; the exceptions are the force flag
 * and the two line-hiding fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using IxdeNor.Helpers.CALVALIX;

namespace IxdeNor
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Public fields, not properties, so setting them raises no notification; a bound
        /// UpperLineColor or LowerLineColor keeps its old value until OnPropertyChanged is raised
        /// for it.
        /// </summary>
        public bool HideUpperLineColor = false;
        public bool HideLowerLineColor = false;
        private bool forceFirstTab = false;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when no argument is
        /// given. The handler is copied to a local before the null check, so a handler removed
        /// between the check and the call cannot cause a null reference.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The setter calls TabManager.ResetTabs() before it stores the flag, and raises no change
        /// event itself. Callers must call UpdateIsVisible afterwards for bound views to pick up
        /// the new tab state.
        /// </summary>
        public bool ForceFirstTab
        {
            get
            {
                return forceFirstTab;
            }
            set 
            { 
                TabManager.ResetTabs();
                forceFirstTab = value;
            }
        }

        /// <summary>
        /// When forced, this returns true and the other two tab getters return false, so only the
        /// first tab shows. Otherwise TabManager.ShowTab decides, with indices 0, 1 and 2 matching
        /// first, second and third.
        /// </summary>
        public bool ShowFirstTab
        {
            get
            {
                if (forceFirstTab)
                {
                    return true;
                }

                return TabManager.ShowTab(0);
            }
        }

        public bool ShowSecondTab
        {
            get
            {
                if (forceFirstTab)
                {
                    return false;
                }

                return TabManager.ShowTab(1);
            }
        }

        public bool ShowThirdTab
        {
            get
            {
                if (forceFirstTab)
                {
                    return false;
                }

                return TabManager.ShowTab(2);
            }
        }

        /// <summary>
        /// The names are passed as literal strings, not through CallerMemberName. Renaming a tab
        /// property without updating these strings leaves that binding silently stale.
        /// </summary>
        public void UpdateIsVisible()
        {
            OnPropertyChanged("ShowFirstTab");
            OnPropertyChanged("ShowSecondTab");
            OnPropertyChanged("ShowThirdTab");
        }

        #region Aesthetics
        public FontAttributes BoldAttributes
        {
            get
            {
                return FontAttributes.Bold;
            }
        }

        public FontAttributes RegularAttributes
        {
            get
            {
                return FontAttributes.None;
            }
        }

        public String ShadowImage
        {
            get
            {
                return Images.TabbarShadowImage;
            }
        }

        /// <summary>
        /// Only iOS gets 34; every other platform, Android included, falls through to 50.
        /// </summary>
        public int NavBarHeight
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return 34;
                }

                return 50;
            }
        }

        /// <summary>
        /// Thickness arguments are left, top, right, bottom. iOS gets a 4-unit bottom margin only;
        /// other platforms also get a 16-unit top margin.
        /// </summary>
        public Xamarin.Forms.Thickness NavBarButtonMargin
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return new Thickness(0, 0, 0, 4);
                }
                return new Thickness(0, 16, 0, 4);
            }
        }

        public Xamarin.Forms.Thickness NavBarLogoMargin
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return new Thickness(0, 0, 0, 0);
                }
                return new Thickness(0, 6, 0, 4);
            }
        }

        /// <summary>
        /// Screen width divided by 1.8, truncated by the int cast; for example, 375 gives 208.33,
        /// which becomes 208.
        /// </summary>
        public int ZenmerexLogoStartScreenWidth
        {
            get
            {
                return (int)((App.DeviceDimensions.ScreenWidth) / 1.8f);
            }
        }

        /// <summary>
        /// The breakpoint is strict: a width of 320 gives 14, and 321 or more gives 16.
        /// </summary>
        public int TabbarFontSize
        {
            get
            {
                if (App.DeviceDimensions.ScreenWidth < 321)
                {
                    return 14;
                }

                return 16;
            }
        }

		/// <summary>
		/// The test here is for Android, so every non-Android platform gets the iOS font. The
		/// NavBar getters instead test for iOS, so a third platform would get Android margins but
		/// iOS fonts.
		/// </summary>
		public String TabbarFontFamily
		{
			get
			{
				if (Device.RuntimePlatform == Device.Android)
				{
					return Constants.BoldFontAndroid;
				}
				else
				{
					return Constants.BoldFontiOS;
				}
			}
		}

		public Color TabbarTextColor
        {
            get
            {
                return Colors.TabbarTextColor;
            }
        }

        /// <summary>
        /// Virtual, like ContentErrorColor and ContentBackgroundColor, so a derived view model can
        /// replace these colors. The remaining color getters cannot be overridden.
        /// </summary>
        public virtual Color ContentTextColor
        {
            get
            {
                return Color.Black;
            }
        }

        public virtual Color ContentErrorColor
        {
            get
            {
                return Colors.ErrorColor;
            }
        }

        public Color GreyTextColor
        {
            get
            {
                return Colors.GreyTextColor;
            }
        }

        public Color ContentLightTextColor
        {
            get
            {
                return Colors.MediumLightTextColor;
            }
        }

        public Color LightBackgroundColor
        {
            get
            {
                return Colors.LightBackgroundColor;
            }
        }

        public Color LightLineColor
        {
            get
            {
                return Colors.LightLineColor;
            }
        }

        public virtual Color ContentBackgroundColor
        {
            get
            {
                return Colors.ContentBackgroundColor;
            }
        }

        public String PopupCloseIcon
        {
            get
            {
                return Images.CloseIcon;
            }
        }

        public Color LargeHeaderTextColor
        {
            get
            {
                return Colors.DarkTextColor;
            }
        }

        public int LargeHeaderFontSize
        {
            get
            {
                return 26;
            }
        }

        public int HeaderTitleFontSize
        {
            get
            {
                return 18;
            }
        }

        public int HeaderDescriptionFontSize
        {
            get
            {
                return 16;
            }
        }

        public int ContentDescriptionFontSize
        {
            get
            {
                return 12;
            }
        }

        /// <summary>
        /// Both this and ContentDescriptionFontSize return 12, so changing one does not change the
        /// other.
        /// </summary>
        public int ContentSmallDescriptionFontSize
        {
            get
            {
                return 12;
            }
        }

        public String ContentDescriptionFontFamily
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return Constants.RegularFontAndroid;
                }
                else
                {
                    return Constants.RegularFontiOS;
                }
            }
        }

        public int ContentValueFontSize
        {
            get
            {
                return 18;
            }
        }

        public String ContentValueFontFamily
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return Constants.RegularFontAndroid;
                }
                else
                {
                    return Constants.RegularFontiOS;
                }
            }
        }

        public String LargeHeaderFontFamily
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return Constants.BoldFontAndroid;
                }
                else
                {
                    return Constants.BoldFontiOS;
                }
            }
        }

        public String HeaderTitleFontFamily
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return Constants.BoldFontAndroid;
                }
                else
                {
                    return Constants.BoldFontiOS;
                }
            }
        }

        public String HeaderDescriptionFontFamily
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return Constants.RegularFontAndroid;
                }
                else
                {
                    return Constants.RegularFontiOS;
                }
            }
        }

        public int ButtonBorderRadius
        {
            get
            {
                return 4;
            }
        }

        public int ButtonFontSize
        {
            get
            {
                return 20;
            }
        }

        public int ButtonHeight
        {
            get
            {
                return 54;
            }
        }

        /// <summary>
        /// Returns the same shared color as LightBackgroundColor.
        /// </summary>
        public Color CodeEntryBackgroundColor
        {
            get
            {
                return Colors.LightBackgroundColor;
            }
        }

        public Color ButtonColor
        {
            get
            {
                return Colors.ButtonColor;
            }
        }

        public Color ButtonDisabledColor
        {
            get
            {
                return Colors.ButtonDisabledColor;
            }
        }

        public String ButtonFontFamily
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return Constants.BoldFontAndroid;
                }
                else
                {
                    return Constants.BoldFontiOS;
                }
            }
        }

        public Color PhoneNumberColor
        {
            get
            {
                return Colors.PhoneNumberColor;
            }
        }

        /// <summary>
        /// When HideUpperLineColor is set, the line is drawn in the background color. It reads
        /// Colors.ContentBackgroundColor directly rather than the virtual ContentBackgroundColor,
        /// so a subclass that overrides the background color does not change this value.
        /// </summary>
        public Color UpperLineColor
        {
            get
            {
                if (HideUpperLineColor)
                {
                    return Colors.ContentBackgroundColor;
                }

                return Colors.LightLineColor;
            }
        }

        /// <summary>
        /// Same rule as UpperLineColor, driven by HideLowerLineColor.
        /// </summary>
        public Color LowerLineColor
        {
            get
            {
                if (HideLowerLineColor)
                {
                    return Colors.ContentBackgroundColor;
                }

                return Colors.LightLineColor;
            }
        }
        #endregion
    }
}
