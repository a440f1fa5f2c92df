/*
 * Builds a room summary row. On its first non-null binding to a RoomSummaryViewModel, it fills
 * RadiatorLayout with one cell per radiator, using the accessories cell when a radiator has
 * accessories. Each radiator view model gets DidSelectRadiator as its callback, which opens an
 * options page on the CALVALIX navigation stack.
 */
using System;

using Xamarin.Forms;

using IxdeNor.Helpers;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Pages.CALVALIX;
using IxdeNor.Services.CALVALIX;
using IxdeNor.ViewModels;
using IxdeNor.ViewModels.CALVALIX;
using IxdeNor.Views;

namespace IxdeNor.Views.CALVALIX
{
	///	ViewCell replacement
	public partial class RoomSummaryCell : StackLayout
	{
		/// <summary>
		/// MinValue means no tap has been accepted yet, so the first tap always passes the 300 ms
		/// check.
		/// </summary>
		DateTime lastPressedSelectRadiator = DateTime.MinValue;

		/// <summary>
		/// Set once the cells are built, so later binding context changes leave the radiator layout
		/// untouched.
		/// </summary>
		bool didSetup = false;
		
		public RoomSummaryCell()
		{
			InitializeComponent ();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// do this only once... ignore further binding changes
			if (BindingContext != null && !didSetup)
			{
				RoomSummaryViewModel vm = (RoomSummaryViewModel)BindingContext;

				didSetup = true;

				// Rooms radiator setup
				RadiatorLayout.Children.Clear();
				if (vm.radiators != null)
				{
					foreach (Radiator radiator in vm.radiators)
					{
						RadiatorViewModel radiatorVM = new RadiatorViewModel(vm.roomId, radiator, DidSelectRadiator);

						if (radiator.Accessories != null && radiator.Accessories.Count > 0)
						{
							RadiatorWithAccessoriesCell accessoryCell = new RadiatorWithAccessoriesCell();
							accessoryCell.BindingContext = radiatorVM;
							RadiatorLayout.Children.Add(accessoryCell);
						}
						else
						{
							RadiatorCell cell = new RadiatorCell();
							cell.BindingContext = radiatorVM;
							RadiatorLayout.Children.Add(cell);
						}
					}
				}
			}
		}

		public void DidSelectRadiator(int roomId, Radiator radiator)
		{
			if (radiator == null)
				return;

			if (this.BindingContext == null)
				return;

			RoomSummaryViewModel roomSummVM = (RoomSummaryViewModel)this.BindingContext;

			// Debounce: a tap 200 ms after the last accepted one is dropped, while one at 350 ms
			// opens the page.
			if (lastPressedSelectRadiator == DateTime.MinValue || (DateTime.Now - lastPressedSelectRadiator).TotalMilliseconds >= 300)
			{
				lastPressedSelectRadiator = DateTime.Now;

				OptionsViewModel optionsVM = new OptionsViewModel(roomSummVM.roomId, radiator.ProductFamilyId, radiator, true);
				OptionsPage optionsPage = new OptionsPage();
				// Wires the view model's OnUpdateOptions event to the page's UpdateOptions
				// handler.
				optionsVM.OnUpdateOptions += optionsPage.UpdateOptions;
				optionsPage.BindingContext = optionsVM;

				App.Current.CALVALIXNavigation.PushAsync(optionsPage);
			}
		}
	}
}
