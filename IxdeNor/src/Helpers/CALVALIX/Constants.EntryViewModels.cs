using System.Collections.Generic;
using IxdeNor.Resources.CALVALIX;
using IxdeNor.ViewModels.CALVALIX;

namespace IxdeNor.Helpers.CALVALIX {
    /// <summary>
    /// The entry cells shown under the "custom values" option of each house section. Each call
    /// builds new cells, prefilled with the given values (null leaves a field empty).
    /// </summary>
    public static partial class Constants {
        /// <summary>
        /// Four two-field cells (thickness, lambda): wall, VBG, VBK, roof. HouseViewModel reads
        /// cell 1 back into the VBG fields and cell 2 into the VBK fields, so the VBG values go
        /// into cell 1 although the VBK values come first in the arguments.
        /// </summary>
        public static List<EntryCellViewModel> EntryViewModelsForInsulations(string wallThickness, string wallLambda, string vbkThickness, string vbkLambda,
            string vbgThickness, string vbgLambda, string roofThickness, string roofLambda) {
            return new List<EntryCellViewModel> {
                new EntryCellViewModel(CALVALIXResources.InsulationWall, CALVALIXResources.InsulationThickness, CALVALIXResources.InsulationLambda, true, null, wallThickness, wallLambda),
                new EntryCellViewModel(CALVALIXResources.InsulationVBG, CALVALIXResources.InsulationThickness, CALVALIXResources.InsulationLambda, true, null, vbgThickness, vbgLambda),
                new EntryCellViewModel(CALVALIXResources.InsulationVBK, CALVALIXResources.InsulationThickness, CALVALIXResources.InsulationLambda, true, null, vbkThickness, vbkLambda),
                new EntryCellViewModel(CALVALIXResources.InsulationRoof, CALVALIXResources.InsulationThickness, CALVALIXResources.InsulationLambda, true, null, roofThickness, roofLambda)
            };
        }

        /// <summary>
        /// Departure (flow) temperature, then return temperature.
        /// </summary>
        public static List<EntryCellViewModel> EntryViewModelsForHeatingRegimes(string departureTemperature, string returnTemperature) {
            return new List<EntryCellViewModel> {
                new EntryCellViewModel(CALVALIXResources.DepartureTemperature, null, null, true, null, departureTemperature),
                new EntryCellViewModel(CALVALIXResources.ReturnTemperature, null, null, true, null, returnTemperature)
            };
        }

        public static List<EntryCellViewModel> EntryViewModelsForWindowGlazings(string ug) {
            return new List<EntryCellViewModel> {
                new EntryCellViewModel(CALVALIXResources.WindowGlazingUg, null, null, true, null, ug)
            };
        }

        public static List<EntryCellViewModel> EntryViewModelsForWindowFrames(string uf) {
            return new List<EntryCellViewModel> {
                new EntryCellViewModel(CALVALIXResources.WindowFrameUf, null, null, true, null, uf)
            };
        }

        /// <summary>
        /// Ventilation has presets only, so no entry cells.
        /// </summary>
        public static List<EntryCellViewModel> EntryViewModelsForVentilations {
            get { return new List<EntryCellViewModel>(); }
        }
    }
}
