/*
 * Backs the house step of a tabbed flow. The constructor builds five option pickers (insulation,
 * heating regime, window glazing, window frames and ventilation) from lists supplied by the data
 * service, and preselects whatever matches the building data saved in settings. When the user
 * moves to tab 2, CanChangeToTab checks that every picker has a choice and runs ValidateEntryCells
 * to copy choices and custom numbers into buildingData. It then posts that data and requests rooms
 * through the API service while a loading dialog shows, and saves buildingData back to settings
 * only after both calls succeed. Failures are recorded in lastValidationResult and
 * numberOfIncorrectField, which HandleValidationError turns into cell highlights and an alert.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using Xamarin.Forms;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Acr.UserDialogs;


namespace IxdeNor.ViewModels.CALVALIX
{
    /// <summary>
    /// Implements ITabChange through CanChangeToTab, which OnNextClicked also calls before it
    /// switches tabs, so the Next button and the tab machinery go through the same checks.
    /// </summary>
    public class HouseViewModel : BaseViewModel, ITabChange
    {
        //Indicates if some data has been changed and the data should be reasked to the server
        bool haveNotSavedChange = false;
        /// <summary>
        /// Starts at -1, which matches no case in HandleValidationError, so no cell is flagged
        /// until ValidateEntryCells sets a field code. The range checks leave it untouched, and
        /// HandleValidationError reads it only for the NotCompleted and EnteredInvalidNumber
        /// results.
        /// </summary>
        int numberOfIncorrectField = -1;
        /// <summary>
        /// Written by completedAllSections and ValidateEntryCells at each failure and read by
        /// HandleValidationError to choose the highlight and the alert. Nothing resets it on
        /// success, so it holds the most recent failure.
        /// </summary>
        ValidationResult lastValidationResult = ValidationResult.None;
        /// <summary>
        /// The record being edited. It is loaded from settings in the constructor, filled in field
        /// by field by ValidateEntryCells, posted to the server, and saved back to settings once
        /// rooms are fetched.
        /// </summary>
        BuildingData buildingData;

        //EntryCells
        List<EntryCellViewModel> insulationEntryCellViewModels;
        /// <summary>
        /// Like the insulation list above, these are built by Constants from the saved values and
        /// passed to the matching CheckboxViewModel. ResetAllEntryCellViewModelsToCorrect and
        /// HandleValidationError set error flags on these lists directly, while ValidateEntryCells
        /// reads the typed values through each checkbox's EditCells.
        /// </summary>
        List<EntryCellViewModel> windowsFramesEntryCellViewModels;
        List<EntryCellViewModel> windowsGlazingEntryCellViewModels;
        List<EntryCellViewModel> heatingEntryCellViewModels;

        /// <summary>
        /// Created once in the constructor and exposed through NextClicked for binding.
        /// </summary>
        ICommand nextClicked;

        /// <summary>
        /// One picker per section. Each receives its title, options, optional entry cells and the
        /// preselected index and value from the constructor, and completedAllSections requires
        /// every one of them to have a selection.
        /// </summary>
        CheckboxViewModel insulationViewModel;
        CheckboxViewModel windowFramesViewModel;
        CheckboxViewModel windowGlassViewModel;
        CheckboxViewModel ventilationViewModel;
        CheckboxViewModel heatingViewModel;

        int selectedOptionInsulation = -1;
        int selectedOptionWindowFrames = -1;
        int selectedOptionWindowGlazings = -1;
        int selectedOptionVentilation = -1;
        int selectedOptionHeating = -1;

        /// <summary>
        /// Raw option lists from the data service, replaced in the constructor. ValidateEntryCells
        /// indexes them with a checkbox's selected index. That works because each checkbox's
        /// options were added from the same list in the same order, so index n in the picker is
        /// index n here.
        /// </summary>
        List<Insulation> mInsulations = new List<Insulation>();
        List<HeatingRegime> mHeatingRegimes = new List<HeatingRegime>();
        List<WindowFrame> mWindowFrames = new List<WindowFrame>();
        List<WindowGlazing> mWindowGlazing = new List<WindowGlazing>();
        List<Ventilation> mVentilations = new List<Ventilation>();

        public HouseViewModel()
        {
            // Makes this instance reachable as TabManager.SecondTab.
            TabManager.SecondTab = this;
            // OnNextClicked receives the command parameter but does not read it.
            nextClicked = new Command(OnNextClicked);

            //Building Data Loading
            string jsonBuildingData = Settings.GetJson(Constants.Key_BuildingData);
            // Stays false unless settings held JSON that deserialized to a non-null object. While
            // false, no option is preselected, every selected index stays -1, and the entry
            // defaults come from a fresh BuildingData.
            bool couldAssignBuildingData = false;

            if (jsonBuildingData != null)
            {
                try
                {
                    // Any exception here, for example from malformed JSON, lands in the catch
                    // below and leaves a fresh BuildingData, so a bad saved value does not stop
                    // construction.
                    buildingData = App.Current.CALVALIXDataService.Deserialize<BuildingData>(jsonBuildingData);

                    if (buildingData != null)
                    {
                        couldAssignBuildingData = true;
                    }
                    else
                    {
                        // Deserialization returned null without throwing, so the page starts as if
                        // nothing was saved.
                        buildingData = new BuildingData();
                    }
                }
                catch(Exception er)
                {
                    buildingData = new BuildingData();
                }
            }
            else
            {
                buildingData = new BuildingData();
            }

            //Insulations
            List<Insulation> insulations = App.Current.CALVALIXDataService.GetInsulations();
            // Kept so that ValidateEntryCells can turn the selected index back into an option key.
            mInsulations = insulations;
            List<KeyValueModel> keyValueModelsForInsulation = new List<Models.CALVALIX.KeyValueModel>();
            int insulationSelectedIndex = -1;
            KeyValueModel insulationSelectedValue = null;
            int insulationIndex = 0;
            // Each option is added in list order. The loop does not stop at a match, so if two
            // options share the saved key the later one is preselected. Example: keys 3, 5, 5 with
            // a saved Insulation of 5 give index 2.
            foreach (var insulation in insulations)
            {
                keyValueModelsForInsulation.Add(insulation);
                if (couldAssignBuildingData && insulation.Key == buildingData.Insulation)
                {
                    insulationSelectedIndex = insulationIndex;
                    insulationSelectedValue = insulation;
                }
                ++insulationIndex;
            }

            // A stored value of zero or less becomes null rather than "0", so a new or
            // never-filled record passes no number to that entry cell. Example: a wall thickness
            // of 12 becomes "12", while 0 becomes null.
            string insulationWallThicknessDefValue = buildingData.InsulationWallThickness > 0 ? buildingData.InsulationWallThickness.ToString() : null;
            string insulationWallLambdaDefValue = buildingData.InsulationWallLambda > 0 ? buildingData.InsulationWallLambda.ToString() : null;
            string insulationVBKThicknessDefValue = buildingData.InsulationVBKThickness > 0 ? buildingData.InsulationVBKThickness.ToString() : null;
            string insulationVBKLambdaDefValue = buildingData.InsulationVBKLambda > 0 ? buildingData.InsulationVBKLambda.ToString() : null;
            string insulationVBGThicknessDefValue = buildingData.InsulationVBGThickness > 0 ? buildingData.InsulationVBGThickness.ToString() : null;
            string insulationVBGLambdaDefValue = buildingData.InsulationVBGLambda > 0 ? buildingData.InsulationVBGLambda.ToString() : null;
            string insulationRoofThicknessDefValue = buildingData.InsulationRoofThickness > 0 ? buildingData.InsulationRoofThickness.ToString() : null;
            string insulationRoofLambdaDefValue = buildingData.InsulationRoofLambda > 0 ? buildingData.InsulationRoofLambda.ToString() : null;

            // Arguments go in wall, VBK, VBG and roof order, thickness before lambda in each pair.
            // Each pair fills one entry cell whose Value1 and Value2 ValidateEntryCells later
            // reads back.
            insulationEntryCellViewModels = Constants.EntryViewModelsForInsulations
                (insulationWallThicknessDefValue, insulationWallLambdaDefValue, insulationVBKThicknessDefValue, insulationVBKLambdaDefValue,
                    insulationVBGThicknessDefValue, insulationVBGLambdaDefValue, insulationRoofThicknessDefValue, insulationRoofLambdaDefValue);

            // The index and value are -1 and null when nothing matched, and completedAllSections
            // blocks leaving the page while a picker's selected index is -1.
            insulationViewModel = new CheckboxViewModel(CALVALIXResources.SelectionTitleIsolation, keyValueModelsForInsulation, insulationEntryCellViewModels, insulationSelectedIndex, insulationSelectedValue);

            //Heating Regimes
            int heatingSelectedIndex = -1;
            KeyValueModel heatingSelectedValue = null;
            int heatingIndex = 0;
            List<HeatingRegime> heatingRegimes = App.Current.CALVALIXDataService.GetHeatingRegimes();
            mHeatingRegimes = heatingRegimes;
            List<KeyValueModel> keyValueModelsForHeatings = new List<KeyValueModel>();
            // Same matching as for insulation, compared against buildingData.HeatingRegime.
            foreach (KeyValueModel heatingRegime in heatingRegimes)
            {
                keyValueModelsForHeatings.Add(heatingRegime);
                if (couldAssignBuildingData && heatingRegime.Key == buildingData.HeatingRegime)
                {
                    heatingSelectedIndex = heatingIndex;
                    heatingSelectedValue = heatingRegime;
                }
                ++heatingIndex;
            }
            // Unlike the insulation values, these temperatures go through ToString even when zero,
            // so a fresh record gives "0" defaults instead of null.
            heatingEntryCellViewModels = Constants.EntryViewModelsForHeatingRegimes(buildingData.DepartureTemperature.ToString(), buildingData.ReturnTemperature.ToString());
            heatingViewModel = new CheckboxViewModel(CALVALIXResources.SelectionTitleHeating, keyValueModelsForHeatings, heatingEntryCellViewModels, heatingSelectedIndex, heatingSelectedValue);

            //Window Glazing
            int windowGlazingSelectedIndex = -1;
            KeyValueModel windowGlazingSelectedValue = null;
            int windowGlazingIndex = 0;
            List<WindowGlazing> windowGlazings = App.Current.CALVALIXDataService.GetWindowGlazings();
            mWindowGlazing = windowGlazings;
            List<KeyValueModel> keyValueModelsForWindowGlazings = new List<KeyValueModel>();
            foreach (KeyValueModel windowGlazing in windowGlazings)
            {
                keyValueModelsForWindowGlazings.Add(windowGlazing);
                // Matches against buildingData.WindowsGlass. A later duplicate key wins, as in the
                // other loops.
                if (couldAssignBuildingData && windowGlazing.Key == buildingData.WindowsGlass)
                {
                    windowGlazingSelectedIndex = windowGlazingIndex;
                    windowGlazingSelectedValue = windowGlazing;
                }
                ++windowGlazingIndex;
            }

            // Same pattern as heating: one default, the stored Ug value, always passed as a
            // string.
            windowsGlazingEntryCellViewModels = Constants.EntryViewModelsForWindowGlazings(buildingData.WindowsGlassUG.ToString());
            windowGlassViewModel = new CheckboxViewModel(CALVALIXResources.SelectionTitleWindowGlazing, keyValueModelsForWindowGlazings, windowsGlazingEntryCellViewModels, windowGlazingSelectedIndex, windowGlazingSelectedValue);

            //Window Frames
            int windowFrameSelectedIndex = -1;
            KeyValueModel windowFrameSelectedValue = null;
            int windowFrameIndex = 0;
            List<WindowFrame> windowFrames = App.Current.CALVALIXDataService.GetWindowFrames();
            mWindowFrames = windowFrames;
            List<KeyValueModel> keyValueModelsForWindowFrames = new List<KeyValueModel>();
            foreach (KeyValueModel windowFrame in windowFrames)
            {
                keyValueModelsForWindowFrames.Add(windowFrame);
                // Matches against buildingData.WindowsFrame.
                if (couldAssignBuildingData && windowFrame.Key == buildingData.WindowsFrame)
                {
                    windowFrameSelectedIndex = windowFrameIndex;
                    windowFrameSelectedValue = windowFrame;
                }
                ++windowFrameIndex;
            }
            // The frame cell gets the stored Uf value as its default, and ValidateEntryCells reads
            // it back from EditCells[0].Value1.
            windowsFramesEntryCellViewModels = Constants.EntryViewModelsForWindowFrames(buildingData.WindowsFrameUF.ToString());
            windowFramesViewModel = new CheckboxViewModel(CALVALIXResources.SelectionTitleWindow, keyValueModelsForWindowFrames, windowsFramesEntryCellViewModels, windowFrameSelectedIndex, windowFrameSelectedValue);

            //Ventilations
            int ventilationSelectedIndex = -1;
            KeyValueModel ventilationSelectedValue = null;
            int ventilationIndex = 0;
            List<Ventilation> ventilations = App.Current.CALVALIXDataService.GetVentilations();
            mVentilations = ventilations;
            List<KeyValueModel> keyValueModelsForVentilations = new List<KeyValueModel>();
            foreach (KeyValueModel ventilation in ventilations)
            {
                keyValueModelsForVentilations.Add(ventilation);
                // Matches against buildingData.Ventilation.
                if (couldAssignBuildingData && ventilation.Key == buildingData.Ventilation)
                {
                    ventilationSelectedIndex = ventilationIndex;
                    ventilationSelectedValue = ventilation;
                }
                ++ventilationIndex;
            }
            // No reference to the ventilation entry cells is kept. ValidateEntryCells never reads
            // ventilation values and stores only the chosen key.
            ventilationViewModel = new CheckboxViewModel(CALVALIXResources.SelectionTitleVentilation, keyValueModelsForVentilations, Constants.EntryViewModelsForVentilations, ventilationSelectedIndex, ventilationSelectedValue);

        }


        //#### Command

        public ICommand NextClicked
        {
            get
            {
                return nextClicked;
            }
        }

        /// <summary>
        /// Runs as async void from the command, so the caller cannot await it. The tab switch
        /// happens only after CanChangeToTab(2) returns true, which may include alerts and two
        /// server round trips.
        /// </summary>
        public async void OnNextClicked(Object o)
        {
            if (await CanChangeToTab(2))
            {
                await TabManager.SetSelectedTab(2, true);
            }
        }

        //#### UI widgets in XAML


        public string HeaderTitle
        {
            get
            {
                return CALVALIXResources.House;
            }
        }


        public string HeaderDescription
        {
            get
            {
                return CALVALIXResources.HouseDescription;
            }
        }

        public string NextButtonText
        {
            get
            {
                return CALVALIXResources.Next;
            }
        }


        //######## CHECKBOXES

        public CheckboxViewModel Insulation
        {
            // These five getters give the XAML the pickers built in the constructor. The backing
            // fields are assigned nowhere else, so the bindings always see the same objects.
            get
            {
                return insulationViewModel;
            }
        }

        public CheckboxViewModel WindowFrames
        {
            get
            {
                return windowFramesViewModel;
            }
        }

        public CheckboxViewModel WindowGlass
        {
            get
            {
                return windowGlassViewModel;
            }
        }

        public CheckboxViewModel Ventilation
        {
            get
            {
                return ventilationViewModel;
            }
        }

        public CheckboxViewModel Heating
        {
            get
            {
                return heatingViewModel;
            }
        }


        //##########
        // Logic


        //Checks if can move away from this page and evaluates if the  buildindData is  correctly filled.
        public async Task<bool> CanChangeToTab(int index)
        {
            // Going back to the first tab is always allowed, with no validation and no save.
            if (index == 0)
            {
                return true;
            }

            // Only index 2 triggers validation, the server calls and the save. Any other index
            // falls through to the final return true.
            if (index == 2)
            {

                // First requires a choice in every picker. If one is missing, the else branch
                // shows a plain alert without flagging any cell.
                if (completedAllSections())
                {
                    //Checks the data inside Entry cell are correct.
                    if (!ValidateEntryCells())
                    {
                        // HandleValidationError is async void and is not awaited, so false is
                        // returned while its alert may still be showing.
                        HandleValidationError();
                        return false;
                    }


                    //Post new Building and Get Rooms
                    UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);
                    // ValidateEntryCells has just copied every choice and number into
                    // buildingData, so the object posted here holds the values currently on
                    // screen.
                    bool didSucceed = await App.Current.CALVALIXApiService.PostBuilding(buildingData);
                    if (!didSucceed)
                    {
                        // The loading dialog is hidden before the alert. On this path the rooms
                        // request is never made.
                        UserDialogs.Instance.HideLoading();
                        await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.OK);
                        return false;
                    }

                    // After a successful post, waits 100 ms and then requests the rooms. From here
                    // on, didSucceed reflects the rooms request.
                    if (didSucceed)
                    {
                        await Task.Delay(100);
                        didSucceed = await App.Current.CALVALIXApiService.GetRooms();
                    }
                    // Runs for both outcomes of the rooms request, so the dialog is hidden before
                    // any return below.
                    UserDialogs.Instance.HideLoading();

                    // Settings are rewritten only after both the post and the rooms request
                    // succeed, so a failed attempt leaves the previously saved building data in
                    // place.
                    if (didSucceed)
                    {
                        //Save buildingData
                        String jsonValue = null;
                        try
                        {
                            // Serializes the whole object. That includes custom numbers kept from
                            // earlier entries when a preset option is now selected, because preset
                            // branches store only the key.
                            jsonValue = JsonConvert.SerializeObject(buildingData);
                        }
                        catch (Exception er)
                        {
                            // A serialization exception blocks the move with no alert and leaves
                            // settings untouched.
                            return false;
                        }
                        // The constructor reads this same key, so a later instance of this view
                        // model preselects the values saved here.
                        Settings.SetJson(jsonValue, Constants.Key_BuildingData);

                        //For unit testing, this code will evaluate the the buildingData saved was same to what was intended.
                        //Json assign buildingData
                        String jsonBuildingData = Settings.GetJson(Constants.Key_BuildingData);

                        //deserializing Building in a way that will catch an exception regarding a null value as , for some reason, it wasn't catching it.
                        var jsonSettings = new JsonSerializerSettings
                        {
                            TraceWriter = null,
                            NullValueHandling = NullValueHandling.Ignore,
                            Error = HandleDeserializationError

                        };

                        BuildingData buildingDataTest = null;
                        try
                        {
                            buildingDataTest = JsonConvert.DeserializeObject<BuildingData>(jsonBuildingData, jsonSettings);
                        }
                        catch(Exception er)
                        {

                        }

                        // The result depends only on the post, the rooms request and
                        // serialization; the read-back above does not change it.
                        return true;
                    }                  
                    // Reached when the rooms request failed. No alert is shown on this path.
                    return false;
                }
                else
                {
                    // completedAllSections set lastValidationResult to NotCompleted, but this
                    // branch alerts directly instead of calling HandleValidationError, so no cell
                    // is flagged.
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.CantSaveNotCompleted, null, null, CALVALIXResources.OK);
                    return false;
                }
            }
            // Any index other than 0 and 2 is allowed after this one-millisecond await.
            await Task.Delay(1);
            return true;
        }

        /// <summary>
        /// Clears both flags on every cell, including heating, frame and glazing cells that only
        /// use Value1, so a highlight from an earlier failure does not linger. Each list is
        /// null-checked before it is walked.
        /// </summary>
        void ResetAllEntryCellViewModelsToCorrect()
        {
            if(insulationEntryCellViewModels != null)
            {
                foreach(EntryCellViewModel entryCell in insulationEntryCellViewModels)
                {
                    entryCell.HasErrorValue1 = false;
                    entryCell.HasErrorValue2 = false;
                }
            }
            if(windowsFramesEntryCellViewModels != null)
            {
                foreach (EntryCellViewModel entryCell in windowsFramesEntryCellViewModels)
                {
                    entryCell.HasErrorValue1 = false;
                    entryCell.HasErrorValue2 = false;
                }
            }
            if(windowsGlazingEntryCellViewModels != null)
            {
                foreach (EntryCellViewModel entryCell in windowsGlazingEntryCellViewModels)
                {
                    entryCell.HasErrorValue1 = false;
                    entryCell.HasErrorValue2 = false;
                }
            }
            if (heatingEntryCellViewModels != null)
            {
                foreach (EntryCellViewModel entryCell in heatingEntryCellViewModels)
                {
                    entryCell.HasErrorValue1 = false;
                    entryCell.HasErrorValue2 = false;
                }
            }
        }

        /// <summary>
        /// Clears every error flag first, so only the field from the latest failure is highlighted.
        /// The NotCompleted and EnteredInvalidNumber results use numberOfIncorrectField, while the
        /// range results each map to a fixed cell.
        /// </summary>
        async void HandleValidationError()
        {
            ResetAllEntryCellViewModelsToCorrect();
            if(lastValidationResult == ValidationResult.NotCompleted)
            {
                // NotCompleted reaches this method only from ValidateEntryCells, because the
                // completedAllSections failure path alerts without calling it. Code 9 flags the
                // frame Uf cell, code 10 the glazing cell, and 11 and 12 the two heating cells.
                switch (numberOfIncorrectField){
                    case 1:
                        insulationEntryCellViewModels[0].HasErrorValue1 = true;
                        break;
                    case 2:
                        insulationEntryCellViewModels[0].HasErrorValue2 = true;
                        break;
                    case 3:
                        insulationEntryCellViewModels[1].HasErrorValue1 = true;
                        break;
                    case 4:
                        insulationEntryCellViewModels[1].HasErrorValue2 = true;
                        break;
                    case 5:
                        insulationEntryCellViewModels[2].HasErrorValue1 = true;
                        break;
                    case 6:
                        insulationEntryCellViewModels[2].HasErrorValue2 = true;
                        break;
                    case 7:
                        insulationEntryCellViewModels[3].HasErrorValue1 = true;
                        break;
                    case 8:
                        insulationEntryCellViewModels[3].HasErrorValue2 = true;
                        break;
                    case 9:
                        windowsFramesEntryCellViewModels[0].HasErrorValue1 = true;
                        break;
                    case 10:
                        windowsGlazingEntryCellViewModels[0].HasErrorValue1 = true;
                        break;
                    case 11:
                        heatingEntryCellViewModels[0].HasErrorValue1 = true;
                        break;
                    case 12:
                        heatingEntryCellViewModels[1].HasErrorValue1 = true;
                        break;
                }
                // The cell is flagged before the alert is awaited. The alert carries only a title.
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.CantSaveNotCompleted, null, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.EnteredInvalidNumber)
            {
                // Codes 1 to 12 here mirror the NotCompleted table exactly; only the alert text
                // differs.
                switch (numberOfIncorrectField)
                {
                    case 1:
                        insulationEntryCellViewModels[0].HasErrorValue1 = true;
                        break;
                    case 2:
                        insulationEntryCellViewModels[0].HasErrorValue2 = true;
                        break;
                    case 3:
                        insulationEntryCellViewModels[1].HasErrorValue1 = true;
                        break;
                    case 4:
                        insulationEntryCellViewModels[1].HasErrorValue2 = true;
                        break;
                    case 5:
                        insulationEntryCellViewModels[2].HasErrorValue1 = true;
                        break;
                    case 6:
                        insulationEntryCellViewModels[2].HasErrorValue2 = true;
                        break;
                    case 7:
                        insulationEntryCellViewModels[3].HasErrorValue1 = true;
                        break;
                    case 8:
                        insulationEntryCellViewModels[3].HasErrorValue2 = true;
                        break;
                    case 9:
                        windowsFramesEntryCellViewModels[0].HasErrorValue1 = true;
                        break;
                    case 10:
                        windowsGlazingEntryCellViewModels[0].HasErrorValue1 = true;
                        break;
                    case 11:
                        heatingEntryCellViewModels[0].HasErrorValue1 = true;
                        break;
                    case 12:
                        heatingEntryCellViewModels[1].HasErrorValue1 = true;
                        break;
                }
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.CantSaveInvalidNumberTitle, CALVALIXResources.CantSaveInvalidNumberDescription, null, CALVALIXResources.OK);
            }
            else if(lastValidationResult == ValidationResult.WallThicknessValue)
            {
                // Range failures carry their own result values and do not read
                // numberOfIncorrectField. Each flags one fixed cell and formats the shared
                // thickness or lambda message with the name of the part.
                insulationEntryCellViewModels[0].HasErrorValue1 = true;
                var desc = String.Format(CALVALIXResources.InvalidValueThickness, CALVALIXResources.TheWall);
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, desc, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.WallLambdaValue)
            {
                insulationEntryCellViewModels[0].HasErrorValue2 = true;
                var desc = String.Format(CALVALIXResources.InvalidValueLambda, CALVALIXResources.TheWall);
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, desc, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.VBGThicknes)
            {
                // The VBG results flag EditCells[1] and the VBK results flag EditCells[2],
                // matching where ValidateEntryCells read those values.
                insulationEntryCellViewModels[1].HasErrorValue1 = true;
                var desc = String.Format(CALVALIXResources.InvalidValueThickness, CALVALIXResources.TheVBG);
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, desc, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.VBGLambda)
            {
                insulationEntryCellViewModels[1].HasErrorValue2 = true;
                var desc = String.Format(CALVALIXResources.InvalidValueLambda, CALVALIXResources.TheVBG);
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, desc, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.VBKThickness)
            {
                insulationEntryCellViewModels[2].HasErrorValue1 = true;
                var desc = String.Format(CALVALIXResources.InvalidValueThickness, CALVALIXResources.TheVBK);
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, desc, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.VBKLambda)
            {
                insulationEntryCellViewModels[2].HasErrorValue2 = true;
                var desc = String.Format(CALVALIXResources.InvalidValueLambda, CALVALIXResources.TheVBK);
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, desc, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.RoofThickness)
            {
                insulationEntryCellViewModels[3].HasErrorValue1 = true;
                var desc = String.Format(CALVALIXResources.InvalidValueThickness, CALVALIXResources.TheRoof);
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, desc, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.RoofLambda)
            {
                insulationEntryCellViewModels[3].HasErrorValue2 = true;
                var desc = String.Format(CALVALIXResources.InvalidValueLambda, CALVALIXResources.TheRoof);
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, desc, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.WindowFrameUf)
            {
                // Uf and Ug have their own messages, so no part name is formatted in.
                windowsFramesEntryCellViewModels[0].HasErrorValue1 = true;
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, CALVALIXResources.InvalidUFValue, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.WindowsGlassUG)
            {
                windowsGlazingEntryCellViewModels[0].HasErrorValue1 = true;
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, CALVALIXResources.InvalidUGValue, null, CALVALIXResources.OK);
            }
            else if (lastValidationResult == ValidationResult.Temperature)
            {
                // A temperature failure concerns the gap between the two values rather than either
                // one alone, so both heating cells are flagged.
                heatingEntryCellViewModels[0].HasErrorValue1 = true;
                heatingEntryCellViewModels[1].HasErrorValue1 = true;
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.InvalidValueTitle, CALVALIXResources.InvalidTemperature, null, CALVALIXResources.OK);
            }
        }

        /// <summary>
        /// Json.NET calls this for each error during deserialization. Setting Handled lets it carry
        /// on past the failing member instead of throwing, and the message goes only to debug
        /// output.
        /// </summary>
        public void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
        {
            Debug.WriteLine(errorArgs.ErrorContext.Error.Message);
            errorArgs.ErrorContext.Handled = true;
        }


        /// <summary>
        /// Checks only that each of the five pickers has a selection, in the order insulation,
        /// glazing, frames, heating, ventilation, and stops at the first missing one. It neither
        /// reads entry values nor changes buildingData, and it leaves numberOfIncorrectField
        /// unchanged.
        /// </summary>
        public bool completedAllSections(bool updateBuildingDataIfSucceeds = true)
        {
            if (insulationViewModel.GetSelectedViewModelIndex() == -1)
            {
                lastValidationResult = ValidationResult.NotCompleted;
                return false;
            }
            if (windowGlassViewModel.GetSelectedViewModelIndex() == -1)
            {
                lastValidationResult = ValidationResult.NotCompleted;
                return false;
            }
            if (windowFramesViewModel.GetSelectedViewModelIndex() == -1)
            {
                lastValidationResult = ValidationResult.NotCompleted;
                return false;
            }
            if (heatingViewModel.GetSelectedViewModelIndex() == -1)
            {
                lastValidationResult = ValidationResult.NotCompleted;
                return false;
            }
            if (ventilationViewModel.GetSelectedViewModelIndex() == -1)
            {
                lastValidationResult = ValidationResult.NotCompleted;
                return false;
            }
            // True says nothing about the custom numbers; ValidateEntryCells checks those next.
            return true;
        }

        /// <summary>
        /// Validates the custom entry values and writes every selection and value into buildingData
        /// as it goes. On failure, buildingData may already hold some of the new values, and
        /// lastValidationResult and numberOfIncorrectField record which check failed.
        /// </summary>
        bool ValidateEntryCells(bool updateBuildingDataIfSucceeds = true)
        {

            bool isValid = true;
            //Insulation
            float wallThicknessMin = 2f;
            // The thickness bounds are shared by the wall, VBG, VBK and roof, and are compared
            // after truncation to int. Example: 40.7 becomes 40 and passes, while 1.9 becomes 1
            // and fails the minimum of 2.
            float wallThicknessMax = 40f;
            // The lambda bounds are shared by all four insulation parts and compared as floats, so
            // 0.035 passes and 0.07 fails.
            float wallLambdaMin = 0.01f;
            float wallLambdaMax = 0.06f;

            //Window Frames
            float windowFrameMin = 0.5f;
            // Frame Uf must lie between 0.5 and 4 inclusive, so 4 passes and 4.1 fails.
            float windowFrameMax = 4f;

            //Window Glazing
            float windowGlassMin = 0.4f;
            // Glazing Ug must lie between 0.4 and 2 inclusive, so 0.4 passes and 0.39 fails.
            float windowGlassMax = 2f;

            //Insulation
            //Means that the editCells4 are at hand
            if (insulationViewModel.EditCells != null && insulationViewModel.EditCells.Count > 0 && insulationViewModel.GetSelectedViewModelIndex() == insulationViewModel.Options.Count - 1)
            {
                // Custom values are read only when the last option is selected and the picker has
                // entry cells, and in that case the last option's key is stored. Any other choice
                // goes to the else branch, which stores only the key and keeps the previous
                // numbers in buildingData.
                buildingData.Insulation = mInsulations[insulationViewModel.Options.Count - 1].Key;

                //Wall
                EntryCellViewModel entryCell_Wall = insulationViewModel.EditCells[0];
                string value1_Wall = entryCell_Wall.Value1;
                string value2_Wall = entryCell_Wall.Value2;

                //Wall Thickness
                float value1_Wall_converted = Constants.EntryValueToFloat(value1_Wall, 2);
                // A negative result is the failure signal. The code treats -2 or below as an
                // invalid number and any other negative value as an unfilled field, so a negative
                // entry can never be accepted here.
                if (value1_Wall_converted < 0)
                {
                    lastValidationResult = value1_Wall_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    // numberOfIncorrectField is a 1-based field code. 1 and 2 are the wall
                    // thickness and lambda, 3 and 4 are EditCells[1], 5 and 6 are EditCells[2], 7
                    // and 8 are the roof, 9 is the frame Uf, 10 is the glazing Ug, and 11 and 12
                    // are departure and return. HandleValidationError maps these codes back onto
                    // the same cells, so the two lists must change together.
                    numberOfIncorrectField = 1;
                    return false;
                }

                // The range check below sees the truncated int, not the entered float. Example:
                // 2.5 is stored as 2 and passes.
                buildingData.InsulationWallThickness = (int)value1_Wall_converted;
                if (buildingData.InsulationWallThickness < wallThicknessMin || buildingData.InsulationWallThickness > wallThicknessMax)
                {
                    lastValidationResult = ValidationResult.WallThicknessValue;
                    return false;
                }

                //Wall Lambda
                float value2_Wall_converted = Constants.EntryValueToFloat(value2_Wall, 2);
                if (value2_Wall_converted < 0)
                {
                    lastValidationResult = value2_Wall_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 2;
                    return false;
                }

                // Lambda keeps its float value, unlike the thickness fields.
                buildingData.InsulationWallLambda = value2_Wall_converted;
                if (buildingData.InsulationWallLambda < wallLambdaMin || buildingData.InsulationWallLambda > wallLambdaMax)
                {
                    lastValidationResult = ValidationResult.WallLambdaValue;
                    return false;
                }



                //VBG
                EntryCellViewModel entryCell_VBG = insulationViewModel.EditCells[1];
                string value1_VBG = entryCell_VBG.Value1;
                string value2_VBG = entryCell_VBG.Value2;

                //VBG Thickness
                float value1_VBG_converted = Constants.EntryValueToFloat(value1_VBG, 2);
                // VBG uses the wall thickness and lambda bounds, with field codes 3 and 4.
                if (value1_VBG_converted < 0)
                {
                    lastValidationResult = value1_VBG_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 3;
                    return false;
                }

                // EditCells[1] is the VBG cell (EntryViewModelsForInsulations). HandleValidationError
                // flags EditCells[1] for the VBG results, so the stored field, the result and the
                // flagged cell all agree.
                buildingData.InsulationVBGThickness = (int)value1_VBG_converted;
                if (buildingData.InsulationVBGThickness < wallThicknessMin || buildingData.InsulationVBGThickness > wallThicknessMax)
                {
                    lastValidationResult = ValidationResult.VBGThicknes;
                    return false;
                }

                //VBG Lambda
                float value2_VBG_converted = Constants.EntryValueToFloat(value2_VBG, 2);
                if (value2_VBG_converted < 0)
                {
                    lastValidationResult = value2_VBG_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 4;
                    return false;
                }

                buildingData.InsulationVBGLambda = value2_VBG_converted;
                if (buildingData.InsulationVBGLambda < wallLambdaMin || buildingData.InsulationVBGLambda > wallLambdaMax)
                {
                    lastValidationResult = ValidationResult.VBGLambda;
                    return false;
                }


                //VBK
                EntryCellViewModel entryCell_VBK = insulationViewModel.EditCells[2];
                string value1_VBK = entryCell_VBK.Value1;
                string value2_VBK = entryCell_VBK.Value2;

                //VBK Thickness
                float value1_VBK_converted = Constants.EntryValueToFloat(value1_VBK, 2);
                // VBK also uses the wall bounds, with field codes 5 and 6.
                if (value1_VBK_converted < 0)
                {
                    lastValidationResult = value1_VBK_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 5;
                    return false;
                }

                // EditCells[2] is the VBK cell. The constructor passes the VBK defaults before the
                // VBG defaults into EntryViewModelsForInsulations, so the order of those constructor
                // arguments and these stores must stay in step.
                buildingData.InsulationVBKThickness = (int)value1_VBK_converted;
                if (buildingData.InsulationVBKThickness < wallThicknessMin || buildingData.InsulationVBKThickness > wallThicknessMax)
                {
                    lastValidationResult = ValidationResult.VBKThickness;
                    return false;
                }

                //VBK Lambda
                float value2_VBK_converted = Constants.EntryValueToFloat(value2_VBK, 2);
                if (value2_VBK_converted < 0)
                {
                    lastValidationResult = value2_VBK_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 6;
                    return false;
                }

                buildingData.InsulationVBKLambda = value2_VBK_converted;
                if (buildingData.InsulationVBKLambda < wallLambdaMin || buildingData.InsulationVBKLambda > wallLambdaMax)
                {
                    lastValidationResult = ValidationResult.VBKLambda;
                    return false;
                }


                //Roof
                EntryCellViewModel entryCell_Roof = insulationViewModel.EditCells[3];
                string value1_Roof = entryCell_Roof.Value1;
                string value2_Roof = entryCell_Roof.Value2;

                //Roof Thickness
                float value1_Roof_converted = Constants.EntryValueToFloat(value1_Roof, 2);
                // The roof also uses the wall bounds, with field codes 7 and 8.
                if (value1_Roof_converted < 0)
                {
                    lastValidationResult = value1_Roof_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 7;
                    return false;
                }

                buildingData.InsulationRoofThickness = (int)value1_Roof_converted;
                if (buildingData.InsulationRoofThickness < wallThicknessMin || buildingData.InsulationRoofThickness > wallThicknessMax)
                {
                    lastValidationResult = ValidationResult.RoofThickness;
                    return false;
                }

                //Roof Lambda
                float value2_Roof_converted = Constants.EntryValueToFloat(value2_Roof, 2);
                if (value2_Roof_converted < 0)
                {
                    lastValidationResult = value2_Roof_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 8;
                    isValid = false;
                }
                else
                {
                    buildingData.InsulationRoofLambda = value2_Roof_converted;
                    if (buildingData.InsulationRoofLambda < wallLambdaMin || buildingData.InsulationRoofLambda > wallLambdaMax)
                    {
                        lastValidationResult = ValidationResult.RoofLambda;
                        return false;
                    }
                }
            }
            else
            {
                // Picking a preset option leaves the stored custom numbers untouched. The selected
                // index cannot be -1 here because CanChangeToTab, the only caller shown, runs
                // completedAllSections first.
                buildingData.Insulation = mInsulations[insulationViewModel.GetSelectedViewModelIndex()].Key;
            }

            //Window Frames
            if (windowFramesViewModel.EditCells != null && windowFramesViewModel.EditCells.Count > 0 && windowFramesViewModel.GetSelectedViewModelIndex() == windowFramesViewModel.Options.Count - 1)
            {
                // The frame section has a single entry cell whose number is read from
                // EditCells[0].Value1.
                buildingData.WindowsFrame = mWindowFrames[windowFramesViewModel.Options.Count - 1].Key;
                string value1_WindowFrame = windowFramesViewModel.EditCells[0].Value1;

                float value1_WindowFrame_converted = Constants.EntryValueToFloat(value1_WindowFrame, 2);
                if (value1_WindowFrame_converted < 0)
                {
                    lastValidationResult = value1_WindowFrame_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 9;
                    return false;
                }

                // With updateBuildingDataIfSucceeds false, the number is still tested for a
                // negative failure code but is neither stored nor range-checked.
                if (updateBuildingDataIfSucceeds)
                {
                    buildingData.WindowsFrameUF = value1_WindowFrame_converted;
                    if (buildingData.WindowsFrameUF < windowFrameMin || buildingData.WindowsFrameUF > windowFrameMax)
                    {
                        lastValidationResult = ValidationResult.WindowFrameUf;
                        return false;
                    }
                }

            }
            else
            {
                // As with insulation, a preset frame keeps any earlier stored Uf value.
                buildingData.WindowsFrame = mWindowFrames[windowFramesViewModel.GetSelectedViewModelIndex()].Key;
            }


            //Windows Glazing
            if (windowGlassViewModel.EditCells != null && windowGlassViewModel.EditCells.Count > 0 && windowGlassViewModel.GetSelectedViewModelIndex() == windowGlassViewModel.Options.Count - 1)
            {
                // Same shape as the frame section: one cell, field code 10 and the Ug bounds.
                buildingData.WindowsGlass = mWindowGlazing[windowGlassViewModel.Options.Count - 1].Key;
                string value1_WindowGlass = windowGlassViewModel.EditCells[0].Value1;

                float value1_WindowGlass_converted = Constants.EntryValueToFloat(value1_WindowGlass, 2);
                if (value1_WindowGlass_converted < 0)
                {
                    lastValidationResult = value1_WindowGlass_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 10;
                    return false;
                }

                // As for the frame, this flag gates both storing the Ug value and its range check.
                if (updateBuildingDataIfSucceeds)
                {
                    buildingData.WindowsGlassUG = value1_WindowGlass_converted;
                    if (buildingData.WindowsGlassUG < windowGlassMin || buildingData.WindowsGlassUG > windowGlassMax)
                    {
                        lastValidationResult = ValidationResult.WindowsGlassUG;
                        return false;
                    }

                }
            }
            else
            {
                // A preset glazing keeps any earlier stored Ug value.
                buildingData.WindowsGlass = mWindowGlazing[windowGlassViewModel.GetSelectedViewModelIndex()].Key;
            }

            //Ventilation
            buildingData.Ventilation = mVentilations[ventilationViewModel.GetSelectedViewModelIndex()].Key;



            //Heating
            if (heatingViewModel.EditCells != null && heatingViewModel.EditCells.Count > 0 && heatingViewModel.GetSelectedViewModelIndex() == heatingViewModel.Options.Count - 1)
            {

                // Heating has two cells: EditCells[0] holds the departure temperature and
                // EditCells[1] the return temperature, each in Value1.
                buildingData.HeatingRegime = mHeatingRegimes[heatingViewModel.Options.Count - 1].Key;
                EntryCellViewModel departureEntryView = heatingViewModel.EditCells[0];
                EntryCellViewModel returnEntryView = heatingViewModel.EditCells[1];

                string departureValue = departureEntryView.Value1;
                string returnValue = returnEntryView.Value1;

                // Temperatures have no fixed bounds; they are checked only for a failure code and
                // for the gap between them.
                float departureValue_converted = Constants.EntryValueToFloat(departureValue, 2);
                if (departureValue_converted < 0)
                {
                    lastValidationResult = departureValue_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 11;
                    return false;
                }

                if (updateBuildingDataIfSucceeds)
                {
                    // Departure is stored, truncated to int, before the return value is parsed, so
                    // it is already in place for the gap check below.
                    buildingData.DepartureTemperature = (int)departureValue_converted;

                }

                float returnValue_converted = Constants.EntryValueToFloat(returnValue, 2);
                if (returnValue_converted < 0)
                {
                    lastValidationResult = returnValue_converted <= -2 ? ValidationResult.EnteredInvalidNumber : ValidationResult.NotCompleted;
                    numberOfIncorrectField = 12;
                    return false;
                }

                if (updateBuildingDataIfSucceeds)
                {
                    buildingData.ReturnTemperature = (int)returnValue_converted;
                    // Departure must exceed return by at least 5, after truncation. Example: 60
                    // and 55 pass, 60 and 56 fail, and a return above the departure also fails.
                    // With updateBuildingDataIfSucceeds false this check is skipped.
                    if (buildingData.DepartureTemperature - buildingData.ReturnTemperature < 5)
                    {
                        lastValidationResult = ValidationResult.Temperature;
                        return false;
                    }
                }

            }
            else
            {
                // Preset regimes overwrite both temperatures with a fixed pair chosen by key,
                // replacing any custom values stored earlier.
                buildingData.HeatingRegime = mHeatingRegimes[heatingViewModel.GetSelectedViewModelIndex()].Key;
                int departureTemperature = 0;
                int returnTemperature = 0;
                switch (buildingData.HeatingRegime)
                {
                    case 1:
                        departureTemperature = 75;
                        returnTemperature = 65;
                        break;
                    case 2:
                        departureTemperature = 70;
                        returnTemperature = 55;
                        break;
                    case 3:
                        departureTemperature = 55;
                        returnTemperature = 45;
                        break;
                    case 4:
                        departureTemperature = 45;
                        returnTemperature = 35;
                        break;
                    // Keys outside 1 to 4 fall back to the same pair as key 2, 70 and 55.
                    default:
                        departureTemperature = 70;
                        returnTemperature = 55;
                        break;
                }

                // These stored values become the heating entry defaults the next time the
                // constructor loads the saved data.
                buildingData.DepartureTemperature = departureTemperature;
                buildingData.ReturnTemperature = returnTemperature;

            }

            // isValid is cleared only in the roof lambda step; every other failure has already
            // returned false.
            return isValid;
        }

    }
}
