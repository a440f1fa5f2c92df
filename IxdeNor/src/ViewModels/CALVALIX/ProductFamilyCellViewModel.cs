/*
 * Binds one product family tile in a two-column grid: image, name, size, side margins and a tap
 * command. The tap command passes the family to the handler given at construction. Each tile is
 * square, its width being half of the screen width left after 42 units of margin, with 58 more
 * units of height for the area below the image. UpdateProductFamilySelection re-raises
 * notifications for the icon and color properties so the tile refreshes its look when called.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
	public class ProductFamilyCellViewModel : BaseViewModel
	{
		public ProductFamilyCellViewModel(Models.CALVALIX.ProductFamily _productFamily, bool _isLeft, ProductFamilySelectHandler _onSelectedProductFamily = null)
		{
			isLeft = _isLeft;
			OnSelectedProductFamily = _onSelectedProductFamily;
			ProductFamily = _productFamily;
			tappedCommand = new Command(OnTapped);
			// Raising the color and icon notifications once makes the first binding read the
			// current values.
			UpdateProductFamilySelection();
		}

		public void UpdateProductFamilySelection()
		{
			OnPropertyChanged("CheckboxIcon");
			OnPropertyChanged("ContentBackgroundColor");
			OnPropertyChanged("ContentTextColor");
			OnPropertyChanged("TitleTextColor");
		}

		public ICommand TappedCommand
		{
			get
			{
				return tappedCommand;
			}
		}

		private async void OnTapped()
		{
			// A tile without a family does nothing on tap, and the handler's bool result is not
			// used.
			if (ProductFamily != null)
			{
				ProductFamilySelectHandler productFamilySelectHandler = OnSelectedProductFamily;
				if (productFamilySelectHandler != null)
				{
					productFamilySelectHandler(ProductFamily);
				}
			}
		}

		public string ImageURL
		{
			get
			{
				if (ProductFamily == null)
				{
					return "";
				}
				return ProductFamily.ImagePath;
			}
		}

		public string TitleText
		{
			get
			{
				// Unlike ImageURL this reads Name without a null check, so ProductFamily must be
				// set before this is bound.
				return ProductFamily.Name;
			}
		}

		public string NoImageText
		{
			get
			{
				return CALVALIXResources.NoImageText;
			}
		}

		public override Color ContentBackgroundColor
		{
			get
			{
				return base.ContentBackgroundColor;
			}
		}

		public override Color ContentTextColor
		{
			get
			{
				return base.ContentTextColor;
			}
		}

		public float HeightCell
		{
			get
			{
				return HeightImage + 58f;
			}
		}

		public float HeightImage
		{
			get
			{
				return WidthCell;
			}
		}

		public float WidthCell
		{
			get
			{
				// For example a screen width of 375 gives (375 - 42) / 2 = 166.5 per tile. The 42
				// is the margins of both tiles in a row from MarginThickness: 14 + 7 + 7 + 14.
				return (float)(App.DeviceDimensions.ScreenWidth - 42.0) / 2f;
			}
		}

		public Thickness MarginThickness
		{
			get
			{
				// Left tiles get the 14 margin on the outer left edge and right tiles on the outer
				// right edge, so the two 7 margins add up to a 14 gap between tiles.
				if (isLeft)
				{
					return new Thickness(14.0, 5.0, 7.0, 5.0);
				}
				return new Thickness(7.0, 5.0, 14.0, 5.0);
			}
		}

		public Color TitleTextColor
		{
			get
			{
				return ContentTextColor;
			}
		}

		private bool isLeft;

		private ICommand tappedCommand;

		public Models.CALVALIX.ProductFamily ProductFamily;

		public event ProductFamilySelectHandler OnSelectedProductFamily;

		public delegate bool ProductFamilySelectHandler(Models.CALVALIX.ProductFamily productFamily);
	}
}
