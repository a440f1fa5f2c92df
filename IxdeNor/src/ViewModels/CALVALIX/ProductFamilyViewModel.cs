/*
 * Drives the product family selection screen for one collection. It loads families from the API
 * service, filtered by mounting position and radiator type, and opens the dimensions screen for a
 * chosen family. Both CheckboxViewModel filters feed CheckBoxSelectionDidChange, which maps the
 * chosen label to a one-letter filter code and reloads. The current codes are saved as the
 * previous ones before each change, so a failed reload can put the checkboxes back. If the very
 * first load fails, the screen is popped instead. Listeners learn of new results through
 * OnUpdateProductFamilies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Pages.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
	public class ProductFamilyViewModel : BaseViewModel
	{
		/// <summary>
		/// The previous filter codes are used only to restore the checkboxes after a failed fetch.
		/// </summary>
		private string previousFilterPositionString = "h";

		private string previousFilterRadiatorTypeString = "w";

		public ProductFamilyViewModel(RoomData _room, Models.CALVALIX.Collection _selectedCollection, string _heatRequirementText, string _filterPositionString, string _filterRadiatorTypeString)
		{
			room = _room;
			heatRequirementText = _heatRequirementText;
			filterPositionString = _filterPositionString;
			filterRadiatorTypeString = _filterRadiatorTypeString;
			previousFilterPositionString = _filterPositionString;
			previousFilterRadiatorTypeString = _filterRadiatorTypeString;
			Collection = _selectedCollection;
			collectionName = _selectedCollection.Name;
			tappedBack = new Command(OnTappedBack);
			int selectedPositionIndex = 0;
			int selectedRadiatorTypeIndex = 0;
			string selectedPositionText = "h";
			string selectedRadiatorTypeText = "w";
			// Any position code other than "h" is treated as vertical, and any radiator code other
			// than "w" or "e" as mixed. Each code therefore maps to checkbox index 0, 1 or 2.
			if (filterPositionString.Equals("h"))
			{
				selectedPositionIndex = 0;
				selectedPositionText = CALVALIXResources.Horizontal;
			}
			else
			{
				selectedPositionIndex = 1;
				selectedPositionText = CALVALIXResources.Vertical;
			}
			if (filterRadiatorTypeString.Equals("w"))
			{
				selectedRadiatorTypeIndex = 0;
				selectedRadiatorTypeText = CALVALIXResources.Water;
			}
			else if (filterRadiatorTypeString.Equals("e"))
			{
				selectedRadiatorTypeIndex = 1;
				selectedRadiatorTypeText = CALVALIXResources.Electricity;
			}
			else
			{
				selectedRadiatorTypeIndex = 2;
				selectedRadiatorTypeText = CALVALIXResources.Mixed;
			}
			// The options are keyed from 1, while the initially selected model carries the
			// zero-based index as its Key. CheckBoxSelectionDidChange matches on Value only, so
			// the keys do not affect filtering.
			filterPosition = new CheckboxViewModel(CALVALIXResources.Position, new List<KeyValueModel>
			{
				new KeyValueModel
				{
					Key = 1,
					Value = CALVALIXResources.Horizontal
				},
				new KeyValueModel
				{
					Key = 2,
					Value = CALVALIXResources.Vertical
				}
			}, null, selectedPositionIndex, new KeyValueModel
			{
				Key = selectedPositionIndex,
				Value = selectedPositionText
			}, CheckBoxSelectionDidChange);
			filterRadiatorType = new CheckboxViewModel(CALVALIXResources.RadiatorType, new List<KeyValueModel>
			{
				new KeyValueModel
				{
					Key = 1,
					Value = CALVALIXResources.Water
				},
				new KeyValueModel
				{
					Key = 2,
					Value = CALVALIXResources.Electricity
				},
				new KeyValueModel
				{
					Key = 3,
					Value = CALVALIXResources.Mixed
				}
			}, null, selectedRadiatorTypeIndex, new KeyValueModel
			{
				Key = selectedRadiatorTypeIndex,
				Value = selectedRadiatorTypeText
			}, CheckBoxSelectionDidChange);
			// FetchProductFamilies is async void, so the constructor returns before the first
			// results arrive.
			FetchProductFamilies();
		}

		private void CheckBoxSelectionDidChange(KeyValueModel keyValueModel)
		{
			if (keyValueModel != null)
			{
				// One handler serves both checkboxes and updates only the matching code, so both
				// codes are saved before either changes.
				previousFilterPositionString = filterPositionString;
				previousFilterRadiatorTypeString = filterRadiatorTypeString;
				// Matching is done on the localized label text. A label matching none of the five
				// leaves both codes unchanged but still triggers a reload.
				if (keyValueModel.Value.Equals(CALVALIXResources.Horizontal))
				{
					filterPositionString = "h";
				}
				else if (keyValueModel.Value.Equals(CALVALIXResources.Vertical))
				{
					filterPositionString = "v";
				}
				else if (keyValueModel.Value.Equals(CALVALIXResources.Water))
				{
					filterRadiatorTypeString = "w";
				}
				else if (keyValueModel.Value.Equals(CALVALIXResources.Electricity))
				{
					filterRadiatorTypeString = "e";
				}
				else if (keyValueModel.Value.Equals(CALVALIXResources.Mixed))
				{
					filterRadiatorTypeString = "m";
				}
				FetchProductFamilies();
			}
		}

		private async void FetchProductFamilies()
		{
			// The loading dialog covers the request and is hidden whether or not the request
			// succeeded.
			UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer, null);
			List<Models.CALVALIX.ProductFamily> productFamilies = await App.Current.CALVALIXApiService.GetProductFamilies(Collection.Id, filterPositionString, filterRadiatorTypeString);
			UserDialogs.Instance.HideLoading();
			// A null list is treated as a failed request.
			if (productFamilies == null)
			{
				await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.OK);
				// With no earlier results there is nothing to show, so the listener is detached
				// and the screen is popped.
				if (!haveResults)
				{
					OnUpdateProductFamilies = null;
					App.Current.CALVALIXNavigation.PopAsync(true);
					return;
				}
				// Otherwise the checkboxes return to the previous codes. For example, changing
				// from water to electricity and failing puts the radiator checkbox back at index
				// 0.
				if (previousFilterPositionString.Equals("h"))
				{
					filterPosition.SetSelectedIndex(0);
				}
				else
				{
					filterPosition.SetSelectedIndex(1);
				}
				if (previousFilterRadiatorTypeString.Equals("w"))
				{
					filterRadiatorType.SetSelectedIndex(0);
				}
				else if (previousFilterRadiatorTypeString.Equals("e"))
				{
					filterRadiatorType.SetSelectedIndex(1);
				}
				else
				{
					filterRadiatorType.SetSelectedIndex(2);
				}
			}
			// Execution reaches here only after this load or an earlier one has succeeded. On a
			// failed reload the previous list is kept, but listeners are still notified.
			haveResults = true;
			if (productFamilies != null)
			{
				AvailableProductFamilies = productFamilies;
			}
			Action onUpdateProductFamilies = OnUpdateProductFamilies;
			if (onUpdateProductFamilies == null)
			{
				return;
			}
			onUpdateProductFamilies();
		}

		public ICommand TappedBack
		{
			get
			{
				return tappedBack;
			}
		}

		private async void OnTappedBack()
		{
			await SaveAndPop(false);
		}

		public CheckboxViewModel FilterPosition
		{
			get
			{
				return filterPosition;
			}
		}

		public CheckboxViewModel FilterRadiatorType
		{
			get
			{
				return filterRadiatorType;
			}
		}

		public async Task<bool> SaveAndPop(bool backButtonPressed = false)
		{
			App.Current.CALVALIXNavigation.PopAsync(true);
			return true;
		}

		public string BackButton
		{
			get
			{
				return Images.LeftArrow;
			}
		}

		public string TitleText
		{
			get
			{
				return CALVALIXResources.SelectAProductFamily;
			}
		}

		public string HeaderDescription
		{
			get
			{
				return string.Format(CALVALIXResources.CollectionsDescription, collectionName);
			}
		}

		public string SaveText
		{
			get
			{
				return CALVALIXResources.AddCollections;
			}
		}

		private void SetRoomTypeName()
		{
		}

		/// <summary>
		/// Opens the dimensions screen for the chosen family, passing this screen's collection,
		/// heat requirement text and room. It always returns true.
		/// </summary>
		public bool DidSelectProductFamily(Models.CALVALIX.ProductFamily productFamily)
		{
			DimensionsViewModel dimensionsViewModel = new DimensionsViewModel(Collection, heatRequirementText, productFamily, room);
			DimensionsPage page = new DimensionsPage
			{
				BindingContext = dimensionsViewModel
			};
			App.Current.CALVALIXNavigation.PushAsync(page, true);
			return true;
		}

		public event Action OnUpdateProductFamilies;

		private ICommand tappedBack;

		private string collectionName;

		public List<Models.CALVALIX.ProductFamily> AvailableProductFamilies;

		public ProductFamilyResponse PFResponseData;

		public Models.CALVALIX.Collection Collection;

		private bool haveResults;

		public RoomData room;

		private string heatRequirementText;

		private CheckboxViewModel filterPosition;

		private CheckboxViewModel filterRadiatorType;

		private string filterPositionString = "h";

		private string filterRadiatorTypeString = "w";
	}
}
