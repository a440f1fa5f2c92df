/*
 * Builds a section's child views once from its CheckboxViewModel binding context. It adds one
 * CheckBoxCell per option, then one single or double entry cell per edit cell. Setup runs on the
 * first non-null binding context only, so later context changes leave the existing cells
 * unchanged. The cell view models created for the options are handed back to the section view
 * model.
 */
using System.Collections.Generic;
using IxdeNor.ViewModels.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckboxSection : StackLayout
    {
        public string TitleText
        {
            // Casts the binding context, so reading this throws when the context is null or not a
            // CheckboxViewModel.
            get { return ((CheckboxViewModel)BindingContext).TitleText; }
        }

        /// <summary>
        /// Stops a second set of cells from being added when the binding context changes again.
        /// </summary>
        private bool didSetupCells;

        public CheckboxSection()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!didSetupCells)
            {
                // A null context leaves the flag unset, so the first real context still triggers
                // setup.
                if (BindingContext != null)
                {
                    didSetupCells = true;

                    SetupCheckboxCells();
                }
            }
        }

        private void SetupCheckboxCells()
        {
            CheckboxViewModel viewModel = (CheckboxViewModel)BindingContext;
            List<CheckboxCellViewModel> viewmodels = new List<CheckboxCellViewModel>();

            if (viewModel.Options != null && viewModel.Options.Count > 0)
            {
                int index = 0;
                foreach (Models.CALVALIX.KeyValueModel model in viewModel.Options)
                {
                    CheckBoxCell cell = new CheckBoxCell();
                    // Only the option whose position equals the selected index starts selected.
                    // For example, index 2 marks only the third option.
                    bool selected = viewModel.GetSelectedViewModelIndex() == index;
                    // Each cell view model is given the section view model's OnCheckboxChanged
                    // callback.
                    CheckboxCellViewModel checkBoxCellViewModel = new CheckboxCellViewModel(model, selected, viewModel.OnCheckboxChanged);
                    cell.BindingContext = checkBoxCellViewModel;
                    CellsStackLayout.Children.Add(cell);

                    viewmodels.Add(checkBoxCellViewModel);

                    index++;
                }
            }

            // Assigned even when there are no options, so the view model gets an empty list rather
            // than null.
            viewModel.CheckBoxCellViewModels = viewmodels;

            if (viewModel.EditCells != null && viewModel.EditCells.Count > 0)
            {
                foreach (EntryCellViewModel entryCell in viewModel.EditCells)
                {
                    // Both cell types take the same entry cell view model as their binding
                    // context.
                    if (entryCell.IsSingleEntryCell)
                    {
                        SingleEntryCell cell = new SingleEntryCell();
                        cell.BindingContext = entryCell;

                        EntryStackLayout.Children.Add(cell);
                    }
                    else
                    {
                        DoubleEntryCell cell = new DoubleEntryCell();
                        cell.BindingContext = entryCell;

                        EntryStackLayout.Children.Add(cell);
                    }

                }
            }
        }
    }
}
