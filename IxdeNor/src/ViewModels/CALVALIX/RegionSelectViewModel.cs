/*
 * Backs a searchable list of region names in which tapping a name selects it and returns to the
 * root screen. Every change to the search text rebuilds the cell models. Both the search text and
 * each name are normalized by RemovePunctuations. Names that start with the text come first, names
 * that only contain it follow, and OnReset then tells the view to rebind. Each cell carries its
 * name's index in the full list, which SelectedRegion uses to report that name through the handler
 * given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
	public class RegionSelectViewModel : BaseViewModel
	{
		public RegionSelectViewModel(List<string> _regionList, int _selectedIndex, RegionSelectHandler _onRegionSelected)
		{
			regionNames = _regionList;
			if (_selectedIndex >= 0 && _regionList != null && _regionList.Count > _selectedIndex)
			{
				selectedRegion = _regionList[_selectedIndex];
			}
			// _regionList must not be null because it is enumerated here. fullRegionList is a
			// separate list holding the same names, so later changes to the passed list do not
			// change the name reported on selection.
			foreach (string item in _regionList)
			{
				fullRegionList.Add(item);
			}
			selectedIndex = _selectedIndex;
			onRegionSelected = _onRegionSelected;
			tappedBack = new Command(TappedBackPressed);
			SetupRegionSelectViewModels(_regionList, null);
		}

		public void SetList()
		{
			SetupRegionSelectViewModels(regionNames, null);
		}

		private void SetupRegionSelectViewModels(List<string> regions, string filterString = null)
		{
			// The search text is normalized once here, while each region name is normalized inside
			// the loop.
			if (filterString != null)
			{
				filterString = RemovePunctuations(filterString);
			}
			List<CheckboxViewCellViewModel> cells = new List<CheckboxViewCellViewModel>();
			List<CheckboxViewCellViewModel> containsMatches = new List<CheckboxViewCellViewModel>();
			if (regions != null)
			{
				for (int i = 0; i < regions.Count; i++)
				{
					string regionString = regions[i];
					if (!string.IsNullOrEmpty(filterString))
					{
						// For example the text "Saint-É" becomes "sainte". It matches "Sainte
						// Anne" at position 0, so that cell goes first. "Port-Sainte" becomes
						// "portsainte" and matches at position 4, so it goes after.
						int matchIndex = RemovePunctuations(regionString).IndexOf(filterString);
						if (matchIndex > -1)
						{
							// Cells keep their index in the full cells, not their position in the
							// filtered cells, so selection keeps working after filtering.
							bool isSelected = selectedIndex != -1 && i == selectedIndex;
							CheckboxViewCellViewModel cell = new CheckboxViewCellViewModel(regionString, i, isSelected, SelectedRegion);
							if (matchIndex == 0)
							{
								cells.Add(cell);
							}
							else
							{
								containsMatches.Add(cell);
							}
						}
					}
					else
					{
						bool isSelected = selectedIndex != -1 && i == selectedIndex;
						CheckboxViewCellViewModel cell = new CheckboxViewCellViewModel(regionString, i, isSelected, SelectedRegion);
						cells.Add(cell);
					}
				}
				// The whole cells is replaced and OnReset is called so the view rebinds; a null
				// region cells changes nothing.
				cells.AddRange(containsMatches);
				regionViewModels = cells;
				Action onReset = OnReset;
				if (onReset == null)
				{
					return;
				}
				onReset();
			}
		}

		private string RemovePunctuations(string filterString)
		{
			// Lowercases, replaces the listed accented letters with plain ones, and removes
			// spaces, slashes, hyphens, apostrophes and commas. Null or empty input gives an empty
			// string.
			if (string.IsNullOrEmpty(filterString))
			{
				return "";
			}
			filterString = filterString.ToLower();
			filterString = filterString.Replace("ä", "a");
			filterString = filterString.Replace("ü", "u");
			filterString = filterString.Replace("ï", "i");
			filterString = filterString.Replace("ë", "e");
			filterString = filterString.Replace("ö", "o");
			filterString = filterString.Replace("á", "a");
			filterString = filterString.Replace("ú", "u");
			filterString = filterString.Replace("í", "i");
			filterString = filterString.Replace("ó", "o");
			filterString = filterString.Replace("é", "e");
			filterString = filterString.Replace("à", "a");
			filterString = filterString.Replace("è", "e");
			filterString = filterString.Replace("ì", "i");
			filterString = filterString.Replace("ù", "u");
			filterString = filterString.Replace("ò", "o");
			filterString = filterString.Replace("â", "a");
			filterString = filterString.Replace("ê", "e");
			filterString = filterString.Replace("î", "i");
			filterString = filterString.Replace("ô", "o");
			filterString = filterString.Replace("û", "u");
			filterString = filterString.Replace("ś", "s");
			filterString = filterString.Replace("ć", "c");
			filterString = filterString.Replace("ń", "n");
			filterString = filterString.Replace("ź", "z");
			filterString = filterString.Replace("ż", "z");
			filterString = filterString.Replace("ą", "a");
			filterString = filterString.Replace("ę", "e");
			filterString = filterString.Replace("ł", "l");
			filterString = filterString.Replace(" ", "");
			filterString = filterString.Replace("/", "");
			filterString = filterString.Replace("-", "");
			filterString = filterString.Replace("'", "");
			filterString = filterString.Replace(",", "");
			return filterString;
		}

		public ICommand TappedBack
		{
			get
			{
				return tappedBack;
			}
		}

		private async void TappedBackPressed()
		{
			if (Device.RuntimePlatform == Device.Android)
			{
				await Task.Delay(300);
			}
			// Back goes straight to the root screen, not one page back.
			App.Current.CALVALIXNavigation.PopToRootAsync(true);
		}

		public string SearchPlaceholderText
		{
			get
			{
				return CALVALIXResources.Search;
			}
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
				return CALVALIXResources.ClosestCityPlaceholder;
			}
		}

		public List<CheckboxViewCellViewModel> Items
		{
			get
			{
				return regionViewModels;
			}
		}

		private async void SelectedRegion(int index)
		{
			// The index is checked against the full list because cells keep full-list indexes even
			// when filtered.
			if (index >= 0 && index < fullRegionList.Count)
			{
				selectedIndex = index;
				// Rebuilding with the current search text moves the check mark to the new cell
				// before the handler runs and the screen is popped.
				SetupRegionSelectViewModels(regionNames, GetFilterString());
				if (index >= 0 && index < regionNames.Count)
				{
					selectedRegion = regionNames[index];
				}
				RegionSelectHandler regionSelectHandler = onRegionSelected;
				if (regionSelectHandler != null)
				{
					regionSelectHandler(fullRegionList[index]);
				}
				if (Device.RuntimePlatform == Device.Android)
				{
					await Task.Delay(200);
				}
				App.Current.CALVALIXNavigation.PopToRootAsync(true);
			}
		}

		private string GetFilterString()
		{
			return entryText;
		}

		public string EntryText
		{
			get
			{
				return entryText;
			}
			set
			{
				// Each change of text re-filters the whole list. An empty or null text shows every
				// region in its original order.
				entryText = value;
				SetupRegionSelectViewModels(regionNames, entryText);
			}
		}

		public Action OnReset;

		private Command tappedBack;

		private string selectedRegion;

		private List<CheckboxViewCellViewModel> regionViewModels = new List<CheckboxViewCellViewModel>();

		private int selectedIndex = -1;

		private List<string> regionNames = new List<string>();

		private List<string> fullRegionList = new List<string>();

		private string entryText;

		private event RegionSelectHandler onRegionSelected;

		public delegate void RegionSelectHandler(string regionName);
	}
}
