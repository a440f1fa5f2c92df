/*
 * Drives the configurator on the test phone, using a project made earlier, and checks the rules
 * its screens enforce. It covers which tabs may open, the order and maxima of the room form's
 * checks, the house form's checks on custom values and what the house form reads back, and how
 * saved country and region choices map to picker indexes. Each test calls Start and then Open from
 * the base class before using the phone. Forms are filled by setting view-model cells inside
 * phone.Run and then calling their save or next handler. TakeAlert reads and closes any alert that
 * follows, and the saved state is then checked on the server or in the stored settings JSON.
 */
using System;
using System.Linq;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.ViewModels.CALVALIX;
using Newtonsoft.Json.Linq;
using Xunit;
using R = IxdeNor.Resources.CALVALIX.CALVALIXResources;

namespace IxdeNor.Tests.CalvalixJobs
{
    /// <summary>The rules the configurator's jobs rest on, on the phone with a project made earlier.</summary>
    [Collection("Phone")]
    public class CalvalixRulesTests : CalvalixPhone, IClassFixture<CalvalixServer>
    {
        /// <summary>
        /// Passes the server fixture to the base class; as a class fixture, one server serves every
        /// test in this class.
        /// </summary>
        public CalvalixRulesTests(CalvalixServer server) : base(server)
        {
        }

        /// <summary>The open alert's title and message (null when none is open), closed with OK.</summary>
        string TakeAlert()
        {
            // Waits for the phone to settle first, so an alert raised by work still running is on
            // the screen before the screen is read.
            phone.WaitIdle();
            var screen = phone.Screen();
            // The alert marker is searched ordinally, and the text from the marker to the end of
            // the screen is returned, so callers check the title or message with Contains rather
            // than equality.
            int at = screen.IndexOf("-- alert: ", StringComparison.Ordinal);
            if (at < 0)
            {
                return null;
            }
            // The alert is closed before returning so the next step starts with none open; the
            // returned text is the screen as captured before this tap.
            phone.Answer("OK");
            return screen.Substring(at);
        }

        [Fact]
        public void TabsOpenOnlyWhenTheEarlierStepsAreDone()
        {
            // The project is started with building: false, and the Rooms tap made from House is
            // later refused with the not-completed alert.
            Start(prepared: true, building: false);
            Open(resume: true);
            // Rooms need a saved house: refused without a word.
            phone.Tap("Rooms");
            Assert.Null(TakeAlert());
            Assert.Contains("Where is the house?", phone.Screen());
            phone.Tap("House");
            phone.WaitFor("Tell us how the house is insulated");
            phone.Tap("Rooms");
            // Unlike the earlier refusal from Location, the refusal from the House tab raises the
            // not-completed alert.
            Assert.Contains(R.CantSaveNotCompleted, TakeAlert());
            phone.Tap("Location");
            phone.WaitFor("Where is the house?");

            // A country without regions goes on with region 0; one with regions wants one.
            phone.Pick("Netherlands", "Poland");
            phone.Tap("House");
            phone.WaitFor("Tell us how the house is insulated");
            // The configuration is read back from the server by project code to see what the House
            // tap saved.
            var where = Server.Get("configurations/by-code?code=" + Code);
            // Poland is stored as country 7, the same value Read(7, 0) maps to Poland's picker
            // index in the country test, and it is stored with region 0.
            Assert.Equal((7, 0), ((int)where["country"], (int)where["region_city"]));
            phone.Tap("Location");
            phone.Pick("Poland", "Belgium");
            phone.Tap("House");
            // Belgium has regions and none was picked, so the House tap is refused with the
            // no-region alert and the selected tab stays 0.
            Assert.Contains(R.NoRegionSelectedTitle, TakeAlert());
            Assert.Equal(0, TabManager.SelectedTab);
        }

        [Fact]
        public void RoomFormChecksItsFieldsInOrderAndItsMaxima()
        {
            Start(prepared: true);
            Open(resume: true);
            phone.Tap("Rooms");
            // Waiting for the prepared project's room confirms the rooms list has loaded before
            // rooms are added.
            phone.WaitFor("Keuken");
            // Builds a fresh AddRoomViewModel on each call and fills it: the name, the type
            // picker, two more pickers at indexes 2 and 1 (read back below as above_room 2 and
            // below_room 1), surface, height, wall length and the first window surface. It then
            // taps save and returns the alert or null. The defaults form a valid room at its
            // maxima, and each call overrides one or two fields.
            string Save(string name = "Slaapkamer", int type = 3, string surface = "12", string height = "3", string length = "12", string window = "1,2")
            {
                phone.Run(() =>
                {
                    var room = new AddRoomViewModel();
                    var cells = room.CellViewModels;
                    ((EntryCellViewModel)cells[0]).Value1 = name;
                    ((PickerCellViewModel)cells[1]).SelectedIndex = type;
                    ((PickerCellViewModel)cells[2]).SelectedIndex = 2;
                    ((PickerCellViewModel)cells[3]).SelectedIndex = 1;
                    ((EntryCellViewModel)cells[4]).Value1 = surface;
                    ((EntryCellViewModel)cells[5]).Value1 = height;
                    ((EntryCellViewModel)cells[6]).Value1 = length;
                    room.WindowCellViewModels[0].Value1 = window;
                    room.TappedSave(null);
                });
                return TakeAlert();
            }

            // Each call changes one field from the valid default, so each alert shows the check
            // that field hits; an empty name is reported as not completed.
            Assert.Contains(R.CantSaveNotCompletedTitle, Save(name: ""));
            // "12m" is not a number, so it gets the invalid-number alert rather than a maximum.
            Assert.Contains(R.CantSaveInvalidNumberTitle, Save(surface: "12m"));
            // A surface of 100.5 hits the surface maximum, while the default of 12 is accepted.
            Assert.Contains(R.MaxSurfaceTitle, Save(surface: "100.5"));
            Assert.Contains(R.CantSaveNotCompletedTitle, Save(height: ""));
            // A height of 3.01 is over the maximum, while 3 itself passes.
            Assert.Contains(R.MaxHeightTitle, Save(height: "3.01"));
            // A wall of 12.5 exceeds the length maximum, while the default 12 passes.
            Assert.Contains(R.MaxLengthTitle, Save(length: "12.5"));
            // The " - " entry is no choice; the numbers are checked before the choices.
            Assert.Contains(R.CantSaveNotCompletedTitle, Save(type: 0));
            Assert.Contains(R.MaxSurfaceTitle, Save(type: 0, surface: "101"));
            // The window entry is parsed as a number too, so "x" fails.
            Assert.Contains(R.CantSaveInvalidNumberTitle, Save(window: "x"));
            // None of the refused saves added a room: only the prepared room is listed.
            Assert.Single(Rooms());

            // At the maxima (height 3, wall as long as the surface) the room is saved.
            Assert.Null(Save());
            phone.WaitFor("Slaapkamer | Bedroom");
            var saved = Rooms().Single(r => (string)r["name"] == "Slaapkamer");
            // The window entry "1,2" is stored as 1.2, so a comma is taken as the decimal
            // separator.
            Assert.Equal((3, 2, 1, 1.2f), ((int)saved["room_type"], (int)saved["above_room"], (int)saved["below_room"], (float)saved["surface_window_1"]));
        }

        [Fact]
        public void HouseChecksCustomValuesAndReadsBackWhatItSaved()
        {
            Start(prepared: true);
            Open(resume: true);
            phone.Tap("House");
            phone.WaitFor("Tell us how the house is insulated");
            // The house view model is taken from the master view model, so the test fills the same
            // instance the House tab shows.
            var house = phone.Run(() => App.CALVALIXMasterViewModel.House);
            phone.Run(() =>
            {
                // The last option of each of the four sections is ticked before their edit cells
                // are filled below.
                foreach (var section in new[] { house.Insulation, house.WindowFrames, house.WindowGlass, house.Heating })
                {
                    section.OnCheckboxChanged(section.Options.Last(), true);
                }
            });
            // Fills every insulation thickness and lambda, the frame Uf, the glass Ug and the
            // heating flow and return temperatures with valid defaults. It applies the overrides,
            // taps Next and returns the alert or null.
            string Next(string wall = "12", string vbgLambda = "0.04", string vbkThickness = "9", string roofThickness = "20", string roofLambda = "0.04",
                string uf = "1,4", string ug = "1.1", string flow = "70", string back = "65")
            {
                phone.Run(() =>
                {
                    var cells = house.Insulation.EditCells;
                    (cells[0].Value1, cells[0].Value2) = (wall, "0.035");
                    (cells[1].Value1, cells[1].Value2) = ("6", vbgLambda);
                    (cells[2].Value1, cells[2].Value2) = (vbkThickness, "0.03");
                    (cells[3].Value1, cells[3].Value2) = (roofThickness, roofLambda);
                    house.WindowFrames.EditCells[0].Value1 = uf;
                    house.WindowGlass.EditCells[0].Value1 = ug;
                    house.Heating.EditCells[0].Value1 = flow;
                    house.Heating.EditCells[1].Value1 = back;
                    house.OnNextClicked(null);
                });
                return TakeAlert();
            }

            // Thickness is cut to whole centimetres before the check.
            Assert.Contains(string.Format(R.InvalidValueThickness, R.TheWall), Next(wall: "1.9"));
            Assert.Contains(string.Format(R.InvalidValueLambda, R.TheVBG), Next(vbgLambda: "0.07"));
            // A VBK thickness of 41 is refused while the default of 9 passes.
            Assert.Contains(string.Format(R.InvalidValueThickness, R.TheVBK), Next(vbkThickness: "41"));
            Assert.Contains(R.CantSaveInvalidNumberTitle, Next(roofThickness: "x"));
            // An empty lambda counts as not completed rather than as an invalid number.
            Assert.Contains(R.CantSaveNotCompleted, Next(roofLambda: ""));
            Assert.Contains(R.InvalidUFValue, Next(uf: "4.1"));
            Assert.Contains(R.InvalidUGValue, Next(ug: "0.3"));
            // A return temperature of 66 is refused with a flow of 70, while the default of 65
            // passes.
            Assert.Contains(R.InvalidTemperature, Next(back: "66"));

            // With the wall at 40.7 every field is valid, so no alert appears and the rooms step
            // follows.
            Assert.Null(Next(wall: "40.7"));
            phone.WaitFor("Add a room");
            // The building data JSON is read straight from settings to check the stored numbers.
            var saved = JObject.Parse(Stored(Settings.GetJson, Constants.Key_BuildingData));
            // Thicknesses and temperatures are stored as whole numbers, so the wall's 40.7 is
            // stored as 40.
            Assert.Equal(new[] { 40, 6, 9, 20, 70, 65 }, new[] { "ins_wall_thickness", "ins_vbg_thickness", "ins_vbk_thickness", "ins_roof_thickness",
                "departure_temperature", "return_temperature" }.Select(k => (int)saved[k]));
            // The Uf typed as "1,4" is stored as 1.4, and the Ug typed as "1.1" is stored as 1.1.
            Assert.Equal((1.4f, 1.1f), ((float)saved["windows_frame_uf"], (float)saved["windows_glass_ug"]));

            // A house built from what was saved fills the same cells and saves the same values.
            var again = phone.Run(() => new HouseViewModel());
            // The cells show the whole-centimetre values, such as 40, not the typed 40.7.
            Assert.Equal(new[] { "40", "6", "9", "20" }, again.Insulation.EditCells.Select(c => c.Value1));
            // CanChangeToTab(2) on the new instance saves again; after WaitIdle the stored JSON
            // must equal what the first save wrote.
            Assert.True(phone.Run(() => again.CanChangeToTab(2)).GetAwaiter().GetResult());
            phone.WaitIdle();
            Assert.True(JToken.DeepEquals(saved, JObject.Parse(Stored(Settings.GetJson, Constants.Key_BuildingData))));
        }

        [Fact]
        public void CountriesAndRegionsFollowTheSavedChoiceElseTheLanguage()
        {
            Start(prepared: true);
            // Sets the saved country and region, asks the data service for its lists and returns
            // the selected country index (Item3), the selected region index (Item6) and that
            // country's region names (Item5) joined by commas.
            Tuple<int, int, string> Read(int country, int region)
            {
                return phone.Run(() =>
                {
                    // The keys are removed first because Settings.Set skips marker values such as
                    // -1, which would otherwise leave the previous value in place.
                    Settings.Remove(Constants.Key_SelectedCountry);
                    Settings.Remove(Constants.Key_SelectedRegion);
                    Settings.Set(country, Constants.Key_SelectedCountry);
                    Settings.Set(region, Constants.Key_SelectedRegion);
                    var lists = App.CALVALIXDataService.GetCountriesAndRegions();
                    // One region list per country, in the countries' order.
                    Assert.Equal(lists.Item1.Select(c => c.Regions?.Count ?? 0), lists.Item7.Select(r => r.Count));
                    return Tuple.Create(lists.Item3, lists.Item6, string.Join(",", lists.Item5));
                });
            }

            // Item2 holds the country names in picker order.
            var countries = phone.Run(() => App.CALVALIXDataService.GetCountriesAndRegions().Item2);
            // LocationViewModel reads picker index 1 as the Netherlands and 2 as Belgium.
            Assert.Equal(new[] { "Netherlands", "Belgium" }, countries.Skip(1).Take(2));
            // Nothing saved (country 0): the phone's country, no region chosen yet.
            Assert.Equal(Tuple.Create(1, -1, "Amsterdam,Den Helder,Groningen,Maastricht,Rotterdam"), Read(0, 0));
            // Saved country 1 with region 103 gives picker index 2, Belgium, and a region index
            // that points at Ghent in Belgium's list.
            var belgium = Read(1, 103);
            Assert.Equal(2, belgium.Item1);
            Assert.Equal("Ghent", belgium.Item3.Split(',')[belgium.Item2]);
            // An unknown region falls back to the first; a country without regions has none.
            Assert.Equal(0, Read(1, 199).Item2);
            // Saved country 7 maps to Poland's picker index; Poland has no regions, so the region
            // is 0 and the joined list is empty.
            Assert.Equal(Tuple.Create(countries.IndexOf("Poland"), 0, ""), Read(7, 0));
        }
    }
}
