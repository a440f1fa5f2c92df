/*
 * Builds a room-editing page whose rows come from an AddRoomViewModel passed to the constructor.
 * The context is set before InitializeComponent, so the change handler fires while the named
 * layouts are still null and does nothing. The explicit call afterwards creates one EntryCell or
 * PickerCell per cell view model and one WindowsCell per window view model. The page subscribes to
 * the view model's OnWindowAdded event, and AddedWindow then rebuilds the window rows. Android
 * back presses go to the view model, and the status bar spacer is resized on construction and on
 * each appearance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeNor.ViewModels.CALVALIX;
using IxdeNor.Views.CALVALIX;
using IxdeNor.Helpers.CALVALIX;
using EntryCell = IxdeNor.Views.CALVALIX.EntryCell;

namespace IxdeNor.Pages.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomPage : ContentPage
    {
        /// <summary>
        /// Makes sure cell views are created only once, although OnBindingContextChanged runs both
        /// when the context is assigned and on the explicit call in the constructor.
        /// </summary>
        private bool didSetupCells = false;

        public RoomPage(object bindingContext)
        {
            this.isCreating = true;
            this.BindingContext = bindingContext;
            this.isCreating = true;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Needed because the context was assigned before InitializeComponent, when CellsLayout
            // did not exist yet.
            OnBindingContextChanged();
            SetViewPositions();
        }

        /// <summary>
        /// Gates the view-model cast and the creation of rows in both OnBindingContextChanged and
        /// AddedWindow.
        /// </summary>
        private bool isCreating = true;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetViewPositions();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (this.BindingContext != null)
            {
                // didSetupCells is set only once CellsLayout exists, so an early call made before
                // the XAML loads leaves setup to a later call.
                if (didSetupCells == false && CellsLayout != null)
                {
                    didSetupCells = true;
                    if (this.isCreating)
                    {
                        // The cast throws if the context is anything other than an
                        // AddRoomViewModel.
                        AddRoomViewModel viewModel = (AddRoomViewModel)this.BindingContext;
                        // Removing the handler first keeps it from being attached twice to the
                        // same view model.
                        viewModel.OnWindowAdded -= AddedWindow;
                        viewModel.OnWindowAdded += AddedWindow;

                        if (viewModel.CellViewModels != null && viewModel.CellViewModels.Count > 0)
                        {
                            foreach (BaseViewModel cellViewModel in viewModel.CellViewModels)
                            {
                                // Any cell view model that is not an EntryCellViewModel is shown
                                // as a PickerCell.
                                if (cellViewModel is EntryCellViewModel)
                                {
                                    EntryCell entryCell = new EntryCell();
                                    entryCell.BindingContext = cellViewModel;
                                    this.CellsLayout.Children.Add(entryCell);
                                }
                                else
                                {
                                    PickerCell pickerCell = new PickerCell();
                                    pickerCell.BindingContext = cellViewModel;
                                    this.CellsLayout.Children.Add(pickerCell);
                                }
                            }
                        }

                        if (viewModel.WindowCellViewModels != null && viewModel.WindowCellViewModels.Count > 0)
                        {
                            foreach (WindowsCellViewModel windowsCellViewModel in viewModel.WindowCellViewModels)
                            {
                                WindowsCell windowsCell = new WindowsCell(windowsCellViewModel);
                                this.WindowCellsLayout.Children.Add(windowsCell);
                            }
                        }
                    }
                }
            }
        }

        private void AddedWindow()
        {
            if (this.BindingContext != null)
            {
                if (WindowCellsLayout != null)
                {
                    // Once ten window rows exist, further additions leave the layout unchanged.
                    // For example, with 10 rows shown, an eleventh window is not drawn.
                    if (WindowCellsLayout.Children != null && WindowCellsLayout.Children.Count >= 10)
                        return;

                    // Rows are cleared and rebuilt from the full list, so the layout follows
                    // WindowCellViewModels in its order.
                    WindowCellsLayout.Children.Clear();
                    if (this.isCreating)
                    {
                        AddRoomViewModel viewModel = (AddRoomViewModel)this.BindingContext;
                        if (viewModel.WindowCellViewModels != null && viewModel.WindowCellViewModels.Count > 0)
                        {
                            foreach (WindowsCellViewModel windowsCellViewModel in viewModel.WindowCellViewModels)
                            {
                                WindowsCell windowsCell = new WindowsCell(windowsCellViewModel);
                                this.WindowCellsLayout.Children.Add(windowsCell);
                            }
                        }
                    }
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // On Android, returning true consumes the hardware back press and leaves navigation to
            // the view model. Other platforms return false and keep the default behavior.
            if (Device.RuntimePlatform == Device.Android)
            {
                HandleBackButton();
            }
            else
            {
                return false;
            }
            return true;
        }

        private async void HandleBackButton()
        {
            if (this.BindingContext != null)
            {
                ((AddRoomViewModel)BindingContext).TappedBackButton("dummyObject");
            }
        }

        private void SetViewPositions()
        {
            // Sizes the top spacer to the device's status bar height, so page content starts below
            // the status bar.
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }
    }
}
