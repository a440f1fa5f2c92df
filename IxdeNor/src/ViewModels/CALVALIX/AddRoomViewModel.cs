/*
 * Backs a form for adding a new room or editing an existing one. It builds the entry, picker and
 * window cells, tracks picker choices, validates the input into a RoomData, sends it to the API
 * service and mirrors the result in the rooms JSON kept in Settings. The constructor that is
 * called fixes the mode: the one taking a RoomData edits that room and offers delete, and the
 * parameterless one starts from an empty RoomData. SetupCellViewModels runs once from either
 * constructor and, in edit mode, also records the starting values that FieldsHaveChanged compares
 * against when the user goes back. Saving runs ValidateFields, which copies each checked value
 * into roomData and records which field failed and why in shared fields; TappedSave then reads
 * these to mark a cell and choose the alert. A successful save or delete sends the rooms-changed
 * message and pops navigation to the root.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    /// <summary>
    /// View model for one room form. The mode is set by the constructor and read by many members
    /// through isEditMode.
    /// </summary>
    public class AddRoomViewModel : BaseViewModel
    {
        /// <summary>
        /// Key given to the " - " placeholder row that add mode puts first in each picker. Choosing
        /// row 0 in add mode leaves the selection at -1, so this key is never written into
        /// roomData.
        /// </summary>
        private static readonly int KeyNoChoice = -100;

        /// <summary>
        /// Why the last ValidateFields call failed. TappedSave uses it to choose the alert text and
        /// which cell to mark.
        /// </summary>
        private ValidationResult lastValidationResult;
        /// <summary>
        /// Failed field as TappedSave numbers them: 1 name, 2 type, 3 above, 4 below, 5 surface, 6
        /// height, 7 outside wall length. At -1, no switch case matches.
        /// </summary>
        private int numberOfIncorrectField = -1;
        private bool valuesHaveBeenChanged;


        /// <summary>
        /// Chosen position in the data service's list for each picker, not counting the placeholder
        /// row. A value of -1 means nothing is chosen and makes ValidateFields fail for that
        /// picker.
        /// </summary>
        private int selectedRoomType = -1;
        private int selectedAboveRoom = -1;
        private int selectedBelowRoom = -1;

        /// <summary>
        /// Key of the chosen entry. It is copied into roomData on a valid save and compared with
        /// the edit snapshot by FieldsHaveChanged; it stays -1 until a choice is made.
        /// </summary>
        private int selectedRoomTypeKey = -1;
        private int selectedAboveRoomKey = -1;
        private int selectedBelowRoomKey = -1;

        private System.Windows.Input.ICommand saveCommand;
        private System.Windows.Input.ICommand tappedBackCommand;
        private System.Windows.Input.ICommand tappedAddWindow;

        /// <summary>
        /// Cells shown in the form, in the display order SetupCellViewModels gives them.
        /// </summary>
        private List<BaseViewModel> cellViewModels;
        /// <summary>
        /// Picker rows. In add mode each list starts with the placeholder, so picker row i maps to
        /// data service entry i - 1.
        /// </summary>
        private List<KeyValueModel> aboveRoomOptions;
        private List<KeyValueModel> belowRoomOptions;
        private List<KeyValueModel> roomTypeOptions;
        /// <summary>
        /// One cell per window area, numbered from 1. TappedAddWindowButton appends to this list in
        /// place.
        /// </summary>
        private List<WindowsCellViewModel> windowViewModels;

        private NoArgumentsHandler noArgumentsHandler;
        private EntryCellViewModel nameRoomViewModel;
        private PickerCellViewModel typeRoomViewModel;
        private PickerCellViewModel aboveRoomViewModel;
        private PickerCellViewModel belowRoomViewModel;
        private EntryCellViewModel surfaceViewModel;
        private EntryCellViewModel heightViewModel;
        private EntryCellViewModel lengthOutsideWallViewModel;
        /// <summary>
        /// True when an existing room is edited. It decides the placeholder rows, the index offset
        /// in the picker handlers, PutRoom versus PostRoom, and how the back button behaves.
        /// </summary>
        public bool isEditMode;

        /// <summary>
        /// Room being edited, or a new empty one in add mode. ValidateFields writes the form values
        /// into it before it is sent.
        /// </summary>
        private RoomData roomData;

        private System.Windows.Input.ICommand tappedDelete;

        public delegate void AddWindowHandler();
        /// <summary>
        /// Raised after a window cell is appended, because the window list is a plain List that
        /// raises no change notification of its own.
        /// </summary>
        public event AddWindowHandler OnWindowAdded;

        private void AddRoomViewModel_OnButtonClicked(string a, string b)
        {
        }

        public delegate int ButtonClickHandler(String a, String b);

        public event ButtonClickHandler OnButtonClicked;

        public void NoArgumentsMethod()
        {
        }

        public delegate void NoArgumentsHandler();

        /// <summary>
        /// Edit mode: fills the form from room and creates the delete command. room must not be
        /// null, because SetupCellViewModels reads roomData.Surface, Height and LengthOutsideWall
        /// without a null check when editing.
        /// </summary>
        public AddRoomViewModel(RoomData room)
        {
            roomData = room;
            isEditMode = true;
            tappedDelete = new Command(OnDeleteTapped);


            saveCommand = new Command(TappedSave);
            tappedBackCommand = new Command(TappedBackButton);
            tappedAddWindow = new Command(TappedAddWindowButton);

            // Called last, after roomData and isEditMode are set, because both decide the option
            // lists, the starting indexes and the edit snapshot.
            SetupCellViewModels();
        }

        /// <summary>
        /// Add mode: starts from a new RoomData, so the cells show whatever values a fresh RoomData
        /// holds. No delete command is created.
        /// </summary>
        public AddRoomViewModel()
        {
            isEditMode = false;

            roomData = new RoomData();
            saveCommand = new Command(TappedSave);
            tappedBackCommand = new Command(TappedBackButton);
            tappedAddWindow = new Command(TappedAddWindowButton);
            SetupCellViewModels();
        }

        /// <summary>
        /// Null in add mode, because only the edit constructor creates it.
        /// </summary>
        public System.Windows.Input.ICommand TappedDelete
        {
            get
            {
                return tappedDelete;
            }
        }

        /// <summary>
        /// Snapshot of the room as it was opened in edit mode. SetupCellViewModels fills it and
        /// only FieldsHaveChanged reads it. A snapshot key stays 0 when the stored key matches no
        /// option.
        /// </summary>
        string editName;
        int editRoomTypeKey;
        int editAboveRoomKey;
        int editBelowRoomKey;
        float editSurface;
        float editHeight;
        float editLengthWall;
        List<float> editWindows;

        /// <summary>
        /// Builds every cell from roomData. For each picker it makes the placeholder row (add mode
        /// only), appends the data service's entries, and in edit mode finds the row whose key
        /// equals the stored key. That row sets the starting index, the selected index and key, and
        /// the snapshot key. If no row matches, the picker starts at row 0 but the selection stays
        /// -1, so a save fails until the user picks one.
        /// </summary>
        private void SetupCellViewModels()
        {
            var name = roomData?.Name;
            if (isEditMode)
            {
                editName = name;
            }

            nameRoomViewModel = new EntryCellViewModel(CALVALIXResources.Name, null, null, false, CALVALIXResources.CompleteNameRoom, name);
            nameRoomViewModel.HideLowerLineColor = true;

            var topChoiceAbove = new KeyValueModel();
            topChoiceAbove.Key = KeyNoChoice;
            topChoiceAbove.Value = " - ";

            // Edit mode has no placeholder row, so the picker row equals the data service index.
            aboveRoomOptions = isEditMode ? new List<KeyValueModel>() : new List<KeyValueModel>() { topChoiceAbove };
            aboveRoomOptions.AddRange(App.Current.CALVALIXDataService.GetAboveRooms());

            var topChoiceBelow = new KeyValueModel();
            topChoiceBelow.Key = KeyNoChoice;
            topChoiceBelow.Value = " - ";

            belowRoomOptions = isEditMode ? new List<KeyValueModel>() : new List<KeyValueModel>() { topChoiceBelow };
            belowRoomOptions.AddRange(App.Current.CALVALIXDataService.GetBelowRooms());

            var topChoiceType = new KeyValueModel();
            topChoiceType.Key = KeyNoChoice;
            topChoiceType.Value = " - ";

            roomTypeOptions = isEditMode ? new List<KeyValueModel>() : new List<KeyValueModel>() { topChoiceType };
            roomTypeOptions.AddRange(App.Current.CALVALIXDataService.GetRoomTypes());

            int indexNumber = 0;
            if (isEditMode && roomData != null)
            {
                for (int i = 0; i < aboveRoomOptions.Count; i++)
                {
                    var keyValueModel = aboveRoomOptions[i];
                    if (keyValueModel.Key == roomData.AboveRoom)
                    {
                        indexNumber = i;
                        selectedAboveRoom = i;
                        selectedAboveRoomKey = keyValueModel.Key;
                        editAboveRoomKey = selectedAboveRoomKey;
                        break;
                    }
                }
            }
            // Only the display strings go to the picker. AboveRoomChanged turns the chosen row
            // back into a key.
            aboveRoomViewModel = new PickerCellViewModel(CALVALIXResources.FloorUp, indexNumber, aboveRoomOptions.Select(obj => obj.Value).ToList(), AboveRoomChanged);
            aboveRoomViewModel.HideLowerLineColor = true;


            indexNumber = 0;
            if (isEditMode && roomData != null)
            {
                for (int i = 0; i < belowRoomOptions.Count; i++)
                {
                    var keyValueModel = belowRoomOptions[i];
                    if (keyValueModel.Key == roomData.BelowRoom)
                    {
                        indexNumber = i;
                        selectedBelowRoom = i;
                        selectedBelowRoomKey = keyValueModel.Key;
                        editBelowRoomKey = selectedBelowRoomKey;
                        break;
                    }
                }
            }
            belowRoomViewModel = new PickerCellViewModel(CALVALIXResources.FloorDown, indexNumber, belowRoomOptions.Select(obj => obj.Value).ToList(), BelowRoomChanged);
            belowRoomViewModel.HideLowerLineColor = true;


            indexNumber = 0;
            if (isEditMode && roomData != null)
            {
                for (int i = 0; i < roomTypeOptions.Count; i++)
                {
                    var keyValueModel = roomTypeOptions[i];
                    if (keyValueModel.Key == roomData.RoomType)
                    {
                        indexNumber = i;
                        selectedRoomType = i;
                        selectedRoomTypeKey = keyValueModel.Key;
                        editRoomTypeKey = selectedRoomTypeKey;
                        break;
                    }
                }
            }
            typeRoomViewModel = new PickerCellViewModel(CALVALIXResources.Type, indexNumber, roomTypeOptions.Select(obj => obj.Value).ToList(), TypeRoomChanged);
            typeRoomViewModel.HideLowerLineColor = true;


            var surfaceNumber = roomData?.Surface.ToString();
            if (isEditMode)
            {
                editSurface = roomData.Surface;
            }

            surfaceViewModel = new EntryCellViewModel(CALVALIXResources.Surface, null, null, true, CALVALIXResources.CompleteSurface, surfaceNumber);
            surfaceViewModel.HideLowerLineColor = true;

            var heightNumber = roomData?.Height.ToString();
            if (isEditMode)
            {
                editHeight = roomData.Height;
            }

            heightViewModel = new EntryCellViewModel(CALVALIXResources.Height, null, null, true, CALVALIXResources.CompleteHeight, heightNumber);
            heightViewModel.HideLowerLineColor = true;

            var lengthWall = roomData?.LengthOutsideWall.ToString();
            if (isEditMode)
            {
                editLengthWall = roomData.LengthOutsideWall;
            }

            lengthOutsideWallViewModel = new EntryCellViewModel(CALVALIXResources.LengthOutsideWall, null, null, true, CALVALIXResources.CompleteLengthOutsideWall, lengthWall);
            lengthOutsideWallViewModel.HideLowerLineColor = true;

            // Display order. ValidateFields checks in a different order: surface, height and
            // length come before the three pickers.
            cellViewModels = new List<BaseViewModel>() { nameRoomViewModel, typeRoomViewModel, aboveRoomViewModel,
                belowRoomViewModel, surfaceViewModel, heightViewModel, lengthOutsideWallViewModel };

            if (isEditMode && roomData != null)
            {
                var vms = new List<WindowsCellViewModel>();
                var windows = new List<float>()
                {
                    roomData.SurfaceWindows1, roomData.SurfaceWindows2, roomData.SurfaceWindows3,roomData.SurfaceWindows4, roomData.SurfaceWindows5,
                    roomData.SurfaceWindows6, roomData.SurfaceWindows7, roomData.SurfaceWindows8,roomData.SurfaceWindows9, roomData.SurfaceWindows10,
                };
                // The ten stored areas in the order the cells below show them: the first, then
                // those above 0, then the rest. FieldsHaveChanged compares window cell i against
                // entry i of this list.
                editWindows = windows.Take(1).Concat(windows.Skip(1).OrderBy(window => window > 0 ? 0 : 1)).ToList();

                // The first window always gets a cell, even when it is 0, so edit mode never shows
                // zero window cells; after that, only areas above 0 get one. Cells are numbered
                // consecutively: stored areas 1.5, 0, 2, 0, ... give cells "1" with 1.5 and "2"
                // with 2. A later save writes these two back into fields 1 and 2.
                int count = 0;
                int canSkip = 0;
                foreach (float window in windows)
                {
                    if (canSkip == 0)
                    {
                        canSkip = 1;
                        count++;
                        vms.Add(new WindowsCellViewModel(count.ToString(), CALVALIXResources.SquareMeters, window.ToString()));
                    }
                    else
                    {
                        if (window > 0)
                        {
                            count++;
                            vms.Add(new WindowsCellViewModel(count.ToString(), CALVALIXResources.SquareMeters, window.ToString()));
                        }
                    }
                }
                this.windowViewModels = vms;
            }
            else
            {
                // Add mode starts with one empty cell numbered 1. editWindows stays null here;
                // FieldsHaveChanged, which indexes it, is only reached in edit mode.
                windowViewModels = new List<WindowsCellViewModel>() { new WindowsCellViewModel("1", CALVALIXResources.SquareMeters) };
            }
        }

        /// <summary>
        /// Picker callback. In add mode row 0 is the placeholder and clears the selection, and row
        /// n maps to entry n - 1: picking row 3 gives selectedRoomType 2 and the key of the third
        /// room type. In edit mode the row is the entry index. The key is looked up in a fresh
        /// GetRoomTypes() list, which must keep the order of the list the picker was built from.
        /// </summary>
        public void TypeRoomChanged(int index)
        {
            if (index == 0 && !isEditMode)
            {
                // This is a dummy option, do nothing
                selectedRoomType = -1;
                return;
            }

            if (isEditMode)
            {
                selectedRoomType = index;
            }
            else
            {
                selectedRoomType = index - 1;
            }

            selectedRoomTypeKey = App.Current.CALVALIXDataService.GetRoomTypes()[selectedRoomType].Key;
        }

        /// <summary>
        /// Same row-to-key mapping as TypeRoomChanged, over GetAboveRooms().
        /// </summary>
        public void AboveRoomChanged(int index)
        {
            if (index == 0 && !isEditMode)
            {
                // This is a dummy option, do nothing
                selectedAboveRoom = -1;
                return;
            }

            if (isEditMode)
            {
                selectedAboveRoom = index;
            }
            else
            {
                selectedAboveRoom = index - 1;
            }

            selectedAboveRoomKey = App.Current.CALVALIXDataService.GetAboveRooms()[selectedAboveRoom].Key;
        }

        /// <summary>
        /// Same row-to-key mapping as TypeRoomChanged, over GetBelowRooms().
        /// </summary>
        public void BelowRoomChanged(int index)
        {
            if (index == 0 && !isEditMode)
            {
                // This is a dummy option, do nothing
                selectedBelowRoom = -1;
                return;
            }

            if (isEditMode)
            {
                selectedBelowRoom = index;
            }
            else
            {
                selectedBelowRoom = index - 1;
            }

            selectedBelowRoomKey = App.Current.CALVALIXDataService.GetBelowRooms()[selectedBelowRoom].Key;
        }

        public List<BaseViewModel> CellViewModels
        {
            get
            {
                return this.cellViewModels;
            }
        }

        public List<WindowsCellViewModel> WindowCellViewModels
        {
            get
            {
                return this.windowViewModels;
            }
        }

        public string TitleText
        {
            get
            {
                if (isEditMode)
                {
                    return CALVALIXResources.ChangeRoom;
                }

                return CALVALIXResources.AddRoom;
            }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return this.saveCommand;
            }
        }

        public System.Windows.Input.ICommand TappedBack
        {
            get
            {
                return tappedBackCommand;
            }
        }

        public System.Windows.Input.ICommand TappedAddWindow
        {
            get
            {
                return tappedAddWindow;
            }
        }

        public string SaveText
        {
            get
            {
                return CALVALIXResources.SaveRoom;
            }
        }

        /// <summary>
        /// Save flow: shows a loading indicator, runs ValidateFields (which writes the form into
        /// roomData), then sends roomData with PutRoom in edit mode or PostRoom in add mode. If
        /// validation fails, the indicator is hidden and the cell named by numberOfIncorrectField
        /// is marked according to lastValidationResult.
        /// </summary>
        public async void TappedSave(object o)
        {
            UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);

            if (ValidateFields())
            {
                // Save
                Tuple<bool, RoomData> saveResult;
                if (isEditMode)
                {
                    saveResult = await App.Current.CALVALIXApiService.PutRoom(roomData);
                }
                else
                {
                    saveResult = await App.Current.CALVALIXApiService.PostRoom(roomData);
                }

                UserDialogs.Instance.HideLoading();
                // Success needs both a true flag and a returned room. If either is missing, the
                // failure alert ends the flow, the cached list is left alone and the page stays
                // open.
                if (!saveResult.Item1 || saveResult.Item2 == null)
                {
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, cancel: CALVALIXResources.OK);
                    return;
                }
                // Reads the rooms JSON cached in Settings. A missing Rooms list is replaced with
                // an empty one so that Where and Add can run.
                var roomsData = App.Current.CALVALIXDataService.Deserialize<RoomsData>(Settings.GetJson(Constants.KeyRoomsDatas));
                if (roomsData.Rooms == null)
                {
                    roomsData.Rooms = new List<RoomData>();
                }

                if (isEditMode)
                {
                    // Matches on Id and replaces the cached entry with the room the server
                    // returned, not the local roomData. If no cached room has this Id, nothing is
                    // changed in edit mode.
                    var rooms = roomsData.Rooms.Where(x => x.Id == roomData.Id).ToList();
                    if (rooms.Count() > 0)
                    {
                        var item = rooms[0];
                        var index = roomsData.Rooms.IndexOf(item);

                        // Make sure to update the item
                        if (index != -1)
                        {
                            roomsData.Rooms[index] = saveResult.Item2;
                        }
                    }
                }
                else
                    roomsData.Rooms.Add(saveResult.Item2);

                // Writes the whole list back under the same key, then notifies listeners and
                // returns to the root page.
                Settings.SetJson(JsonConvert.SerializeObject(roomsData), Constants.KeyRoomsDatas);

                App.Current.CALVALIXSendRoomsChangedMessage();
                PopOffStack();
            }
            else
            {
                UserDialogs.Instance.HideLoading();

                // Every error mark is cleared first, so only the field from this attempt ends up
                // marked.
                nameRoomViewModel.HasErrorValue1 = false;
                typeRoomViewModel.HasError = false;
                aboveRoomViewModel.HasError = false;
                belowRoomViewModel.HasError = false;
                surfaceViewModel.HasErrorValue1 = false;
                heightViewModel.HasErrorValue1 = false;
                lengthOutsideWallViewModel.HasErrorValue1 = false;

                // NotCompleted covers an empty name, a missing picker choice, and a number check
                // whose result lies between -2 and 0.
                if (lastValidationResult == ValidationResult.NotCompleted)
                {
                    switch (numberOfIncorrectField)
                    {
                        case 1:
                            nameRoomViewModel.HasErrorValue1 = true;
                            break;
                        case 2:
                            typeRoomViewModel.HasError = true;
                            break;
                        case 3:
                            aboveRoomViewModel.HasError = true;
                            break;
                        case 4:
                            belowRoomViewModel.HasError = true;
                            break;
                        case 5:
                            surfaceViewModel.HasErrorValue1 = true;
                            break;
                        case 6:
                            heightViewModel.HasErrorValue1 = true;
                            break;
                        case 7:
                            lengthOutsideWallViewModel.HasErrorValue1 = true;
                            break;
                    }

                    lastValidationResult = ValidationResult.NotCompleted;
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.CantSaveNotCompletedTitle, CALVALIXResources.CantSaveNotCompletedDescription, cancel: CALVALIXResources.OK);
                }
                else if (lastValidationResult == ValidationResult.EnteredInvalidNumber)
                {
                    // Invalid numbers come from surface, height or length (fields 5 to 7) or from
                    // a window. A window sets numberOfIncorrectField to -1, so no case matches and
                    // only the alert shows.
                    switch (numberOfIncorrectField)
                    {
                        case 1:
                            nameRoomViewModel.HasErrorValue1 = true;
                            break;
                        case 2:
                            typeRoomViewModel.HasError = true;
                            break;
                        case 3:
                            aboveRoomViewModel.HasError = true;
                            break;
                        case 4:
                            belowRoomViewModel.HasError = true;
                            break;
                        case 5:
                            surfaceViewModel.HasErrorValue1 = true;
                            break;
                        case 6:
                            heightViewModel.HasErrorValue1 = true;
                            break;
                        case 7:
                            lengthOutsideWallViewModel.HasErrorValue1 = true;
                            break;
                    }

                    lastValidationResult = ValidationResult.NotCompleted;
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.CantSaveInvalidNumberTitle, CALVALIXResources.CantSaveInvalidNumberDescription, cancel: CALVALIXResources.OK);
                }
                else if (lastValidationResult == ValidationResult.SurfaceMaxValue)
                {
                    // Surface above the limit of 100 in ValidateFields; only that cell is marked.
                    surfaceViewModel.HasErrorValue1 = true;

                    lastValidationResult = ValidationResult.NotCompleted;
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.MaxSurfaceTitle, CALVALIXResources.MaxSurfaceDescription, cancel: CALVALIXResources.OK);
                }
                else if (lastValidationResult == ValidationResult.HeightMaxValue)
                {
                    // Height above the limit of 3 in ValidateFields.
                    heightViewModel.HasErrorValue1 = true;

                    lastValidationResult = ValidationResult.NotCompleted;
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.MaxHeightTitle, CALVALIXResources.MaxHeightDescription, cancel: CALVALIXResources.OK);
                }
                else if (lastValidationResult == ValidationResult.LengthOutSideWallMaxValue)
                {
                    // Outside wall length above the surface value, which is the limit
                    // ValidateFields uses.
                    lengthOutsideWallViewModel.HasErrorValue1 = true;
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.MaxLengthTitle, CALVALIXResources.MaxLengthDescription, cancel: CALVALIXResources.OK);
                }
            }

        }

        /// <summary>
        /// Back navigation. In edit mode an unchanged form pops at once. Otherwise, and always in
        /// add mode, a confirmation appears whose accept button is labelled Cancel and whose cancel
        /// button is labelled GoBack. DisplayAlert returns true for accept, so only choosing GoBack
        /// (false) pops.
        /// </summary>
        public async void TappedBackButton(object o)
        {
            if (isEditMode)
            {
                if (!FieldsHaveChanged())
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        await Task.Delay(300);
                    }
                    PopOffStack();

                    return;
                }

                if (!await App.Current.MainPage.DisplayAlert(CALVALIXResources.RoomChangedTitle, CALVALIXResources.RoomChangedDescription, accept: CALVALIXResources.Cancel, cancel: CALVALIXResources.GoBack))
                {
                    PopOffStack();
                }
            }
            else
            {
                if (!await App.Current.MainPage.DisplayAlert(CALVALIXResources.RoomNotAddedWarningTitle, CALVALIXResources.RoomNotAddedWarningMessage, accept: CALVALIXResources.Cancel, cancel: CALVALIXResources.GoBack))
                {
                    PopOffStack();
                }
            }
        }

        /// <summary>
        /// Appends a cell numbered one past the current count, so with three cells the new one is
        /// "4". This method does not check the count of ten at which the add-window colours change.
        /// </summary>
        public void TappedAddWindowButton(object o)
        {
            int count = WindowCellViewModels.Count + 1;
            WindowCellViewModels.Add(new WindowsCellViewModel(count.ToString(), CALVALIXResources.SquareMeters));

            // Only AddWindowTextColor is re-announced here. OnWindowAdded subscribers are called
            // after the new cell is already in the list.
            OnPropertyChanged("AddWindowTextColor");

            OnWindowAdded?.Invoke();
        }

        /// <summary>
        /// At ten or more window cells this returns the content background colour, otherwise the
        /// button colour. AddWindowTextColor switches at the same count, to white.
        /// </summary>
        public Color AddWindowColor
        {
            get
            {
                if (WindowCellViewModels.Count >= 10)
                {
                    return ContentBackgroundColor;
                }

                return ButtonColor;
            }
        }

        public string BackButton
        {
            get
            {
                return Images.LeftArrow;
            }
        }

        /// <summary>
        /// No delete icon in add mode, matching the null TappedDelete command there.
        /// </summary>
        public string DeleteButton
        {
            get
            {
                if (isEditMode)
                {
                    return Images.RubbishIcon;
                }

                return null;
            }
        }

        public string HeaderDescription
        {
            get
            {
                if (isEditMode)
                {
                    return CALVALIXResources.ChangeRoomDescription;
                }

                return CALVALIXResources.AddRoomDescription;
            }
        }

        public string WindowText
        {
            get
            {
                return CALVALIXResources.Windows;
            }
        }

        public Color AddWindowTextColor
        {
            get
            {
                if (WindowCellViewModels.Count < 10)
                {
                    return ButtonColor;
                }

                return Color.White;
            }
        }

        public string AddWindowText
        {
            get
            {
                return CALVALIXResources.AddWindows;
            }
        }

        public string AddWindow
        {
            get
            {
                return IxdeNor.Resources.CALVALIX.CALVALIXResources.AddWindows;
            }
        }

        /// <summary>
        /// Returns to the navigation root, not just the previous page. The returned task is not
        /// awaited, so the caller continues at once.
        /// </summary>
        private void PopOffStack()
        {
            App.Current.CALVALIXNavigation.PopToRootAsync();
        }

        /// <summary>
        /// Completes after a 1 ms delay and yields true.
        /// </summary>
        private async Task<bool> CanPop()
        {
            await Task.Delay(1);
            return true;
        }

        /// <summary>
        /// Compares the form with the edit snapshot and returns true at the first difference. Names
        /// are compared by string equality and picker keys by value. Numbers are parsed with
        /// EntryValueToFloat(…, 2) and may differ by up to 0.001. A null entry value counts as
        /// unchanged.
        /// </summary>
        private bool FieldsHaveChanged()
        {
            if (nameRoomViewModel.Value1 != null && !nameRoomViewModel.Value1.Equals(editName))
            {
                return true;
            }

            if (editRoomTypeKey != selectedRoomTypeKey)
            {
                return true;
            }

            if (editBelowRoomKey != selectedBelowRoomKey)
            {
                return true;
            }

            if (editAboveRoomKey != selectedAboveRoomKey)
            {
                return true;
            }

            if (surfaceViewModel.Value1 != null && Math.Abs(Constants.EntryValueToFloat(surfaceViewModel.Value1, 2) - editSurface) > 0.001f)
            {
                return true;
            }

            if (heightViewModel.Value1 != null && Math.Abs(Constants.EntryValueToFloat(heightViewModel.Value1, 2) - editHeight) > 0.001f)
            {
                return true;
            }

            if (lengthOutsideWallViewModel.Value1 != null && Math.Abs(Constants.EntryValueToFloat(lengthOutsideWallViewModel.Value1, 2) - editLengthWall) > 0.001f)
            {
                return true;
            }

            // Window cell i is compared with editWindows[i]. Stored areas 1.5, 0, 2, 0, ... give
            // editWindows 1.5, 2, 0, ..., which lines up with cells "1" (1.5) and "2" (2).
            if (WindowCellViewModels != null)
            {
                for (int i = 0; i < WindowCellViewModels.Count; i++)
                {
                    var windowCell = WindowCellViewModels[i];
                    if (windowCell.Value1 != null && Math.Abs(Constants.EntryValueToFloat(windowCell.Value1, 2) - editWindows[i]) > 0.001f)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks in this order: name, surface, surface limit, height, height limit, outside wall
        /// length, its limit, room type, above room, below room, windows. The first failure sets
        /// numberOfIncorrectField and lastValidationResult and returns false. Each value that
        /// passes is written into roomData as the checks go, so after a failure roomData already
        /// holds the earlier fields. saveWhenOk only gates the name assignment.
        /// </summary>
        private bool ValidateFields(bool saveWhenOk = true)
        {
            lastValidationResult = ValidationResult.NotCompleted;

            if (String.IsNullOrEmpty(nameRoomViewModel.Value1))
            {
                numberOfIncorrectField = 1;
                return false;
            }
            else if (saveWhenOk)
            {
                roomData.Name = nameRoomViewModel.Value1;
            }

            // A negative parse result fails the field. A result of -2 or lower counts as an
            // invalid number; one between -2 and 0, such as -1, counts as not filled in.
            if (Constants.EntryValueToFloat(surfaceViewModel.Value1, 2) < 0)
            {
                if (Constants.EntryValueToFloat(surfaceViewModel.Value1, 2) <= -2)
                {
                    lastValidationResult = ValidationResult.EnteredInvalidNumber;
                }
                else
                {
                    lastValidationResult = ValidationResult.NotCompleted;

                }
                numberOfIncorrectField = 5;
                return false;
            }
            else
            {
                roomData.Surface = Constants.EntryValueToFloat(surfaceViewModel.Value1, 2);
            }

            // Checked on the stored value: a surface of 120 gives SurfaceMaxValue, while 100
            // passes because the test is strictly greater.
            float maxSurface = 100;
            if (roomData.Surface > maxSurface)
            {
                numberOfIncorrectField = 5;
                lastValidationResult = ValidationResult.SurfaceMaxValue;
                return false;
            }

            if (Constants.EntryValueToFloat(heightViewModel.Value1, 2) < 0)
            {
                if (Constants.EntryValueToFloat(heightViewModel.Value1, 2) <= -2)
                {
                    lastValidationResult = ValidationResult.EnteredInvalidNumber;
                }
                else
                {
                    lastValidationResult = ValidationResult.NotCompleted;
                }
                numberOfIncorrectField = 6;
                return false;
            }
            else
            {
                roomData.Height = Constants.EntryValueToFloat(heightViewModel.Value1, 2);
            }

            // Height limit: 3.2 fails with HeightMaxValue, while 3 passes.
            float maxHeight = 3;
            if (roomData.Height > maxHeight)
            {
                numberOfIncorrectField = 6;
                lastValidationResult = ValidationResult.HeightMaxValue;
                return false;
            }

            if (Constants.EntryValueToFloat(lengthOutsideWallViewModel.Value1, 2) < 0)
            {
                if (Constants.EntryValueToFloat(lengthOutsideWallViewModel.Value1, 2) <= -2)
                {
                    lastValidationResult = ValidationResult.EnteredInvalidNumber;
                }
                else
                {
                    lastValidationResult = ValidationResult.NotCompleted;
                }
                numberOfIncorrectField = 7;
                return false;
            }
            else
            {
                roomData.LengthOutsideWall = Constants.EntryValueToFloat(lengthOutsideWallViewModel.Value1, 2);
            }

            // The length limit is the surface just stored. With surface 12, a length of 15 fails
            // and a length of 12 passes.
            float maxLengthOutside = roomData.Surface;
            if (roomData.LengthOutsideWall > maxLengthOutside)
            {
                lastValidationResult = ValidationResult.LengthOutSideWallMaxValue;

                numberOfIncorrectField = 7;
                return false;
            }

            // Picker checks come after the numbers, so a missing type is reported only once every
            // number passes.
            if (selectedRoomType == -1)
            {
                numberOfIncorrectField = 2;
                return false;
            }
            else
            {
                roomData.RoomType = selectedRoomTypeKey;
            }

            if (selectedAboveRoom == -1)
            {
                numberOfIncorrectField = 3;
                return false;
            }
            else
            {
                roomData.AboveRoom = selectedAboveRoomKey;
            }

            if (selectedBelowRoom == -1)
            {
                numberOfIncorrectField = 4;
                return false;
            }
            else
            {
                roomData.BelowRoom = selectedBelowRoomKey;
            }

            // All ten window fields are zeroed first, so fields without a cell end at 0; with two
            // cells, fields 3 to 10 are 0.
            roomData.SurfaceWindows1 = 0;
            roomData.SurfaceWindows2 = 0;
            roomData.SurfaceWindows3 = 0;
            roomData.SurfaceWindows4 = 0;
            roomData.SurfaceWindows5 = 0;
            roomData.SurfaceWindows6 = 0;
            roomData.SurfaceWindows7 = 0;
            roomData.SurfaceWindows8 = 0;
            roomData.SurfaceWindows9 = 0;
            roomData.SurfaceWindows10 = 0;

            for (int i = 0; i < WindowCellViewModels.Count; i++)
            {
                var windowCellModel = WindowCellViewModels[i];

                // An empty cell counts as 0 and is accepted.
                float value = 0;
                if (!String.IsNullOrEmpty(windowCellModel.Value1))
                {
                    value = Constants.EntryValueToFloat(windowCellModel.Value1, 2);
                }

                // Only a parse result of -2 or lower fails a window.
                if (value <= -2)
                {
                    // No field above is marked: the one from an earlier attempt is cleared.
                    numberOfIncorrectField = -1;
                    lastValidationResult = ValidationResult.EnteredInvalidNumber;
                    return false;
                }

                // Cell index i goes to field i + 1. The switch has cases for indexes 0 to 9 only.
                switch (i)
                {
                    case 0:
                        roomData.SurfaceWindows1 = value;

                        break;
                    case 1:
                        roomData.SurfaceWindows2 = value;

                        break;
                    case 2:
                        roomData.SurfaceWindows3 = value;

                        break;
                    case 3:
                        roomData.SurfaceWindows4 = value;

                        break;
                    case 4:
                        roomData.SurfaceWindows5 = value;

                        break;
                    case 5:
                        roomData.SurfaceWindows6 = value;

                        break;
                    case 6:
                        roomData.SurfaceWindows7 = value;

                        break;
                    case 7:
                        roomData.SurfaceWindows8 = value;

                        break;
                    case 8:
                        roomData.SurfaceWindows9 = value;

                        break;
                    case 9:
                        roomData.SurfaceWindows10 = value;

                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Handler for TappedDelete. It passes the current room's Id.
        /// </summary>
        private void OnDeleteTapped()
        {
            OnDeleteRoom(this.roomData.Id);
        }

        /// <summary>
        /// Asks for confirmation, with Delete as the accept button, and calls DestroyRoom. On
        /// success it removes the room from the cached rooms JSON, stores the JSON back, raises
        /// ShowSwipeToDelete, sends the rooms-changed message and pops to the root with animation.
        /// A failed call shows the connection alert and leaves the cache and the page as they are.
        /// </summary>
        public async void OnDeleteRoom(int roomId)
        {
            if (await App.Current.MainPage.DisplayAlert(CALVALIXResources.DeleteRoomTitle, CALVALIXResources.DeleteRoomDescription, accept: CALVALIXResources.Delete, cancel: CALVALIXResources.Cancel))
            {
                UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);

                var success = await App.Current.CALVALIXApiService.DestroyRoom(roomId);

                UserDialogs.Instance.HideLoading();

                if (success)
                {
                    var roomsData = JsonConvert.DeserializeObject<RoomsData>(Settings.GetJson(Helpers.CALVALIX.Constants.KeyRoomsDatas));

                    RoomData roomToRemove = null;

                    if (roomsData != null && roomsData.Rooms != null)
                    {
                        // The loop keeps the last room whose Id matches, and only that one is
                        // removed.
                        for (int i = 0; i < roomsData.Rooms.Count; i++)
                        {
                            var room = roomsData.Rooms[i];
                            if (room.Id == roomId)
                            {
                                roomToRemove = room;
                            }
                        }

                        if (roomToRemove != null)
                        {
                            roomsData.Rooms.Remove(roomToRemove);
                        }
                    }

                    // Written back even when no room matched.
                    Settings.SetJson(JsonConvert.SerializeObject(roomsData), Helpers.CALVALIX.Constants.KeyRoomsDatas);

                    OnPropertyChanged("ShowSwipeToDelete");

                    App.Current.CALVALIXSendRoomsChangedMessage();
                    App.Current.CALVALIXNavigation.PopToRootAsync(true);
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, cancel: CALVALIXResources.Cancel);
                }
            }
        }
    }
}
