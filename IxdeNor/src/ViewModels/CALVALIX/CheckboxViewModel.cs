/*
 * Runs a group of checkbox rows as a single-choice list over Options, where CheckBoxCellViewModels
 * holds one row per option in the same order. A change reported by a row goes through
 * OnCheckboxChanged, which notifies the subscriber and then checks the row at the model's index
 * and unchecks the others through their silent setter. SetSelectedIndex does the same by index
 * without notifying anyone. The last option is special: when EditCells has items, choosing it
 * turns on ShowEntryLayout.
 */
using System;
using System.Collections.Generic;
using IxdeNor.Models.CALVALIX;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class CheckboxViewModel: BaseViewModel
    {
        public event CheckBoxSelectionChangedHandler OnCheckBoxSelectionChanged;
        public delegate void CheckBoxSelectionChangedHandler(KeyValueModel keyValueModel);

        public List<KeyValueModel> Options;
        public List<EntryCellViewModel> EditCells;
        public string TitleText;

        KeyValueModel selectedKeyValueModel;
        int indexToSetAfterBound = -1;
        bool optionWithEntriesHasBeenSelected = false;
        int selectedIndex = -1;
        public List<CheckboxCellViewModel> CheckBoxCellViewModels = new List<CheckboxCellViewModel>();

        public CheckboxViewModel(string _title, List<KeyValueModel> _options, List<EntryCellViewModel> _editCells = null, int _selectedIndex = -1, KeyValueModel _selectedKeyValueModel = null, CheckBoxSelectionChangedHandler _onCheckBoxChanged = null)
        {
            if (_onCheckBoxChanged != null)
            {
                OnCheckBoxSelectionChanged += _onCheckBoxChanged;
            }

            Options = _options;
            TitleText = _title;
            EditCells = _editCells;
            selectedIndex = _selectedIndex;
            selectedKeyValueModel = _selectedKeyValueModel;

            // At construction only an index is known, so selecting the last option (index 2 of 3)
            // marks the entry layout as chosen; ShowEntryLayout still also needs EditCells.
            if (_selectedIndex != -1 && _selectedIndex == _options.Count - 1)
            {
                optionWithEntriesHasBeenSelected = true;
            }
            else
            {
                optionWithEntriesHasBeenSelected = false;
            }
        }

        public string HeaderTitle
        {
            get { return TitleText; }
        }

        public bool ShowEntryLayout
        {
            get
            {
                // Without edit cells there is nothing to show, whichever option is selected.
                if (EditCells == null || EditCells.Count == 0)
                {
                    return false;
                }
                return optionWithEntriesHasBeenSelected;
            }
        }

        public void OnCheckboxChanged(KeyValueModel model, bool isOn)
        {
            // Stored even when isOn is false, so the model last touched is kept whether it was
            // checked or unchecked.
            selectedKeyValueModel = model;

            // Subscribers hear only of a row being checked; an uncheck is not passed on.
            if (isOn)
            {
                OnCheckBoxSelectionChanged?.Invoke(model);
            }

            // The row list starts empty; until rows are added, only the stored model changes here.
            if (CheckBoxCellViewModels != null && CheckBoxCellViewModels.Count > 0)
            {
                // Rows are matched to Options by position, and a model not found (-1) leaves every
                // row as it was. When this method is the rows' handler, a tap that unchecks the
                // current row sets it checked again below, so one option stays chosen.
                selectedIndex = Options.IndexOf(model);
                if (selectedIndex != -1)
                {
                    int index = 0;
                    foreach (CheckboxCellViewModel cell in CheckBoxCellViewModels)
                    {
                        if (index == selectedIndex)
                        {
                            cell.SetIsCheckedWithoutCallingOnCheckChanged(true);
                            // Compares with the row count rather than Options.Count; these agree
                            // while there is one row per option.
                            if (EditCells != null && EditCells.Count > 0 && selectedIndex == CheckBoxCellViewModels.Count - 1)
                            {
                                optionWithEntriesHasBeenSelected = true;
                            }
                            else
                            {
                                optionWithEntriesHasBeenSelected = false;
                            }
                        }
                        else
                        {
                            cell.SetIsCheckedWithoutCallingOnCheckChanged(false);
                        }
                        index++;
                    }
                }
            }
            // Raised on every call, even when no row changed, so the binding rereads
            // ShowEntryLayout.
            OnPropertyChanged("ShowEntryLayout");
        }

        public void SetSelectedIndex(int index)
        {
            // An out-of-range index, or one given before rows exist, is only stored for
            // GetSelectedViewModelIndex; no row or layout state changes then.
            if (CheckBoxCellViewModels != null && index >= 0 && index < CheckBoxCellViewModels.Count)
            {
                selectedIndex = index;
                int i = 0;
                foreach (CheckboxCellViewModel cell in CheckBoxCellViewModels)
                {
                    if (i == index)
                    {
                        // The silent setter means neither the row's callback nor
                        // OnCheckBoxSelectionChanged runs, so restoring a selection does not start
                        // the handler chain again.
                        cell.SetIsCheckedWithoutCallingOnCheckChanged(true);
                    }
                    else
                    {
                        cell.SetIsCheckedWithoutCallingOnCheckChanged(false);
                    }
                    i++;
                }
                // As in OnCheckboxChanged, only the last option shows the entry layout; any other
                // option hides it again.
                if (EditCells != null && EditCells.Count > 0 && index == CheckBoxCellViewModels.Count - 1)
                {
                    optionWithEntriesHasBeenSelected = true;
                }
                else
                {
                    optionWithEntriesHasBeenSelected = false;
                }
                OnPropertyChanged("ShowEntryLayout");
            }
            else
            {
                selectedIndex = index;
            }
        }

        public int GetSelectedViewModelIndex()
        {
            return selectedIndex;
        }
    }
}
