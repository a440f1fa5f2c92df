/*
 * Holds the state for one picker row: a title, a list of string choices and a selected index. It
 * exposes the chosen string and an error-dependent label color for binding. The full constructor
 * and UpdatePicker write the backing fields directly, so they do not invoke OnPickerValueChanged;
 * they only raise change notifications. Only the SelectedIndex setter invokes the handler, as when
 * the view changes the selection. ShowPickerCell is true only when the list has at least one
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
	public class PickerCellViewModel : BaseViewModel
	{
		public PickerCellViewModel()
		{
		}

		/// <summary>
		/// Fields are assigned instead of properties, so the handler is not called for the initial
		/// index. A null or empty list gives ShowPickerCell false.
		/// </summary>
		public PickerCellViewModel(string _title, int _selectedIndex, List<string> _valueList, PickerValueChangedHandler _onPickerValueChanged)
		{
			hasError = false;
			titleText = _title;
			if (_onPickerValueChanged != null)
			{
				OnPickerValueChanged = _onPickerValueChanged;
			}
			valueList = _valueList;
			selectedIndex = _selectedIndex;
			showPickerCell = (_valueList != null && _valueList.Count > 0);
			OnPropertyChanged("ValueList");
			OnPropertyChanged("SelectedIndex");
			OnPropertyChanged("ShowPicker");
			OnPropertyChanged("ValueText");
			OnPropertyChanged("ShowPickerCell");
		}

		/// <summary>
		/// A value of -1 keeps the current index and null keeps the current list, so this method
		/// can never set the index to -1. For example UpdatePicker(2) keeps the list and selects
		/// index 2 without calling OnPickerValueChanged.
		/// </summary>
		public void UpdatePicker(int _selectedIndex = -1, List<string> newValueList = null)
		{
			if (newValueList != null)
			{
				valueList = newValueList;
			}
			if (_selectedIndex != -1)
			{
				selectedIndex = _selectedIndex;
			}
			showPickerCell = (valueList != null && valueList.Count > 0);
			OnPropertyChanged("ValueList");
			OnPropertyChanged("SelectedIndex");
			OnPropertyChanged("ShowPicker");
			OnPropertyChanged("ValueText");
			OnPropertyChanged("ShowPickerCell");
		}

		public bool HasError
		{
			get
			{
				return hasError;
			}
			set
			{
				hasError = value;
				// LabelTextColor is derived from HasError, so it must be notified here for the
				// label color to refresh.
				OnPropertyChanged("LabelTextColor");
			}
		}

		public Color LabelTextColor
		{
			get
			{
				if (HasError)
				{
					return ContentErrorColor;
				}
				return ContentTextColor;
			}
		}

		public string TitleText
		{
			get
			{
				return titleText;
			}
			set
			{
				titleText = value;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				// Assigning the same index again does nothing, so the handler fires once per real
				// change, before ValueText is refreshed.
				if (selectedIndex != value)
				{
					selectedIndex = value;
					PickerValueChangedHandler pickerValueChangedHandler = OnPickerValueChanged;
					if (pickerValueChangedHandler != null)
					{
						pickerValueChangedHandler(selectedIndex);
					}
					OnPropertyChanged("ValueText");
				}
			}
		}

		public List<string> ValueList
		{
			get
			{
				return valueList;
			}
			set
			{
				valueList = value;
			}
		}

		public bool ShowPicker
		{
			get
			{
				return true;
			}
		}

		public bool ShowPickerCell
		{
			get
			{
				return showPickerCell;
			}
			set
			{
				showPickerCell = value;
			}
		}

		public string ValueText
		{
			get
			{
				// An index outside the list, such as -1 or 5 for a three-item list, or an empty or
				// null list, gives an empty string instead of throwing.
				if (valueList != null && valueList.Count > 0 && (selectedIndex >= 0 && selectedIndex < valueList.Count))
				{
					return valueList[selectedIndex];
				}
				return "";
			}
		}

		private string titleText;

		private bool hasError;

		private int selectedIndex;

		private List<string> valueList;

		private bool showPickerCell = true;

		public event PickerValueChangedHandler OnPickerValueChanged;

		public delegate void PickerValueChangedHandler(int selectedIndex);
	}
}
