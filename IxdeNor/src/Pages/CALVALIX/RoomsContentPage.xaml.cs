/*
 * Builds a vertical list of room summary cells from the RoomsViewModel bound to this layout,
 * preferring rooms saved as JSON in settings over the view model's own RoomsData. The constructor
 * hooks UpdateRooms to the app-wide CALVALIXOnRoomsChanged event and unhooks the previous instance
 * through a static field, so only the newest panel reacts. Each rebuild clears the cells, resolves
 * each room's type key to a display name, creates one RoomSummaryViewModel and cell per room, then
 * writes the rooms and the new summary list back to the view model before refreshing its delete
 * mode. DeleteModeChanged pushes delete mode to every cell's view model and then to the page's.
 */
using System.Collections.Generic;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.ViewModels.CALVALIX;
using IxdeNor.Views.CALVALIX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Pages.CALVALIX
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomsContentPage : StackLayout
    {
        /// <summary>
        /// Starts true so that the first non-null binding context triggers exactly one rebuild, and
        /// is cleared right after.
        /// </summary>
        private bool firstTime = true;

        /// <summary>
        /// The panel of the tabs built last, the only one shown; the one before it stops listening.
        /// </summary>
        private static RoomsContentPage listeningPage;

        public RoomsContentPage()
        {
            InitializeComponent();

            // Any change raised through CALVALIXOnRoomsChanged rebuilds every cell from scratch, so
            // UpdateRooms must stay repeatable without leaving duplicates.
            if (listeningPage != null)
            {
                App.Current.CALVALIXOnRoomsChanged -= listeningPage.UpdateRooms;
            }
            listeningPage = this;
            App.Current.CALVALIXOnRoomsChanged += UpdateRooms;

            // If no binding context is set yet, this call does nothing, and the first real rebuild
            // comes from OnBindingContextChanged.
            UpdateRooms();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The rebuild runs only on the first non-null binding context; later context swaps
            // rely on CALVALIXOnRoomsChanged instead.
            if (BindingContext != null && firstTime)
            {
                UpdateRooms();
                firstTime = false;
            }
        }

        public void UpdateRooms()
        {
            if (BindingContext != null)
            {
                // A binding context of any other type makes this cast throw an
                // InvalidCastException.
                RoomsViewModel roomsViewModel = (RoomsViewModel)BindingContext;

                // Clearing first lets repeated calls replace the cells rather than stack them.
                RemoveRoomSummaryCells();

                RoomsData rooms = roomsViewModel.RoomsData;

                if (rooms == null)
                {
                    // An empty RoomsData keeps the value written back below non-null, unless the
                    // stored JSON replaces it.
                    rooms = new RoomsData();
                }

                List<KeyValueModel> roomTypes = App.Current.CALVALIXDataService.GetRoomTypes();


                // Whenever the stored JSON is non-empty, it overrides whatever the view model
                // held.
                string roomsString = Settings.GetJson(Constants.KeyRoomsDatas);
                List<RoomSummaryViewModel> localRoomSummaryViewModels = new List<RoomSummaryViewModel>();

                if (!string.IsNullOrEmpty(roomsString))
                {
                    // Otherwise an empty room list may appear when we go from results page to this page.
                    rooms = App.Current.CALVALIXDataService.Deserialize<RoomsData>(roomsString, null);
                }

                if (rooms != null && rooms.Rooms != null && rooms.Rooms.Count > 0)
                {
                    foreach (RoomData r in rooms.Rooms)
                    {
                        // A room whose type key matches no entry keeps an empty name. The loop
                        // does not break, so with duplicate keys the last match wins; for entries
                        // 1:"A" and 1:"B" the name is "B".
                        string roomTypeName = "";
                        if (roomTypes != null)
                        {
                            for (int i = 0; i < roomTypes.Count; i++)
                            {
                                KeyValueModel model = roomTypes[i];
                                if (model.Key == r.RoomType)
                                {
                                    roomTypeName = model.Value;
                                }
                            }
                        }

                        // The view model's delete, select and open-collection handlers are passed
                        // in, so actions on a cell are routed back to RoomsViewModel.
                        RoomSummaryViewModel roomSummaryViewModel = new RoomSummaryViewModel(r.Id, r.Name, roomTypeName, IxdeNor.Resources.CALVALIX.CALVALIXResources.HeatEmittance, (int)r.HeatDemand, roomsViewModel.OnDeleteRoom, roomsViewModel.OnSelectRoom, roomsViewModel.OnOpenCollections, r.Radiators);
                        RoomSummaryCell roomSummaryCell = new RoomSummaryCell();
                        roomSummaryCell.BindingContext = roomSummaryViewModel;
                        CellsLayout.Children.Add(roomSummaryCell);
                        localRoomSummaryViewModels.Add(roomSummaryViewModel);
                    }
                }

                // The view model ends up with exactly the rooms shown, including any loaded from
                // settings.
                roomsViewModel.RoomsData = rooms;
                // Replaced wholesale by this pass's list, which is empty when there are no rooms.
                roomsViewModel.roomSummaryViewModels = localRoomSummaryViewModels;

                // Enable editing mode for those cells that need it
                roomsViewModel.UpdateDeleteMode();
            }
        }

        /// <summary>
        /// Removes every child of CellsLayout, not only room cells.
        /// </summary>
        public void RemoveRoomSummaryCells()
        {
            if (CellsLayout != null & CellsLayout.Children != null)
            {
                CellsLayout.Children.Clear();
            }
        }

        private void DeleteModeChanged()
        {
            // A child that is not a RoomSummaryCell throws on the cast; the empty catch skips it
            // and moves on to the next child.
            if (CellsLayout != null && CellsLayout.Children != null && CellsLayout.Children.Count > 0)
            {
                foreach (View child in CellsLayout.Children)
                {
                    try
                    {
                        RoomSummaryCell cell = (RoomSummaryCell)child;
                        if (cell != null && cell.BindingContext != null)
                        {
                            RoomSummaryViewModel viewModel = (RoomSummaryViewModel)cell.BindingContext;
                            if (viewModel != null)
                            {
                                viewModel.UpdateDeleteMode();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // The page's own view model is updated only after all the cells.
            if (BindingContext != null)
            {
                ((RoomsViewModel)BindingContext).UpdateDeleteMode();
            }
        }

        private void OnOpenCollection(int roomId)
        {
        }
    }
}
