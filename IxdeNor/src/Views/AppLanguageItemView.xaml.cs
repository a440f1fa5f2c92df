/*
 * Card view showing one app language, refilling its label and flag image whenever its binding
 * context changes.
 */
using System;
using Xamarin.Forms.Xaml;
using IxdeNor.Helpers;

namespace IxdeNor.Views
{
	public partial class AppLanguageItemView : Controls.Card
	{
		public const int RowHeight = 52;

		public AppLanguage Language => BindingContext as AppLanguage;


		public AppLanguageItemView()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			SetContent();
		}

		void SetContent()
		{
			// Language is null when the binding context is missing or is not an AppLanguage, so
			// the view keeps its previous content.
			if (Language == null)
				return;
			CountryLabel.Text = Language.NativeCountryName;
			// Builds a lowercase image name, e.g. country code "FR" gives "flag_fr".
			CountryImage.Source = $"flag_{Language.CountryCode.ToLower()}";
		}
	}
}
