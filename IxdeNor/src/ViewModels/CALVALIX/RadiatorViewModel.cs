/*
 * Binds one radiator row for a room. The row shows the description on the left and the power on
 * the right, and has a tap command that reports the room id and radiator to the handler. The
 * accessories command is created only when the radiator has at least one accessory, so
 * TappedAccessories is null otherwise. Showing accessories pushes an accessories page bound to the
 * radiator's accessory list and description.
 */
using System;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Pages.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
	public class RadiatorViewModel : BaseViewModel
	{
		public event SelectedRadiatorHandler OnRadiatorSelected;

		public RadiatorViewModel(int _roomId, Radiator _radiator, SelectedRadiatorHandler _onRadiatorSelected = null)
		{
			roomId = _roomId;
			radiator = _radiator;
			// With a null radiator both texts stay empty, and tapping still reports the room id
			// with a null radiator.
			if (radiator != null)
			{
				textLeft = _radiator.Description;
				textRight = _radiator.Power.ToString();
			}
			OnRadiatorSelected = _onRadiatorSelected;
			tappedCommand = new Command(TappedButton);
			if (_radiator != null && _radiator.Accessories != null && _radiator.Accessories.Count > 0)
			{
				tappedShowAccessories = new Command(ShowAccessories);
			}
		}

		public string TextLeft
		{
			get
			{
				return textLeft;
			}
		}

		public string TextRight
		{
			get
			{
				return textRight;
			}
		}

		public Color TextRightColor
		{
			get
			{
				return Colors.ButtonColor;
			}
		}

		public string RightArrow
		{
			get
			{
				return Images.RightArrow;
			}
		}

		public ICommand TappedCommand
		{
			get
			{
				return tappedCommand;
			}
		}

		public ICommand TappedAccessories
		{
			get
			{
				return tappedShowAccessories;
			}
		}

		private void TappedButton()
		{
			SelectedRadiatorHandler onRadiatorSelected = OnRadiatorSelected;
			if (onRadiatorSelected == null)
			{
				return;
			}
			onRadiatorSelected(roomId, radiator);
		}

		private void ShowAccessories()
		{
			if (radiator == null)
			{
				return;
			}
			// Taps within 700 ms of the last accepted one are ignored, so a quick double tap
			// pushes a single page. The first tap compares against the default DateTime, far in
			// the past, so it always passes.
			if ((DateTime.Now - lastTimePressedShowAccessories).TotalMilliseconds > 700.0)
			{
				lastTimePressedShowAccessories = DateTime.Now;
				AccessoriesPage page = new AccessoriesPage();
				AccessoriesViewModel accessoriesViewModel = new AccessoriesViewModel(radiator.Accessories, radiator.Description);
				page.BindingContext = accessoriesViewModel;
				App.Current.CALVALIXNavigation.PushAsync(page, true);
			}
		}

		public string TextShowAccessories
		{
			get
			{
				return "  " + CALVALIXResources.ShowAccessories + "  ";
			}
		}

		private Radiator radiator;

		private string textLeft = "";

		private string textRight = "";

		private ICommand tappedCommand;

		private ICommand tappedShowAccessories;

		private int roomId;

		private DateTime lastTimePressedShowAccessories;

		public delegate void SelectedRadiatorHandler(int roomId, Radiator radiator);
	}
}
