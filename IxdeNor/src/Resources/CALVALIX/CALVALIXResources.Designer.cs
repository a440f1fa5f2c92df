namespace IxdeNor.Resources.CALVALIX {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CALVALIXResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CALVALIXResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IxdeNor.Resources.CALVALIX.CALVALIXResources", typeof(CALVALIXResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Accessories {
            get {
                return ResourceManager.GetString("Accessories", resourceCulture);
            }
        }
        
        public static string AddCollection {
            get {
                return ResourceManager.GetString("AddCollection", resourceCulture);
            }
        }
        
        public static string AddCollections {
            get {
                return ResourceManager.GetString("AddCollections", resourceCulture);
            }
        }
        
        public static string AddProduct {
            get {
                return ResourceManager.GetString("AddProduct", resourceCulture);
            }
        }
        
        public static string AddRoom {
            get {
                return ResourceManager.GetString("AddRoom", resourceCulture);
            }
        }
        
        public static string AddRoomDescription {
            get {
                return ResourceManager.GetString("AddRoomDescription", resourceCulture);
            }
        }
        
        public static string AddWindows {
            get {
                return ResourceManager.GetString("AddWindows", resourceCulture);
            }
        }
        
        public static string ArticleNumber {
            get {
                return ResourceManager.GetString("ArticleNumber", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CantSaveInvalidNumberDescription {
            get {
                return ResourceManager.GetString("CantSaveInvalidNumberDescription", resourceCulture);
            }
        }
        
        public static string CantSaveInvalidNumberTitle {
            get {
                return ResourceManager.GetString("CantSaveInvalidNumberTitle", resourceCulture);
            }
        }
        
        public static string CantSaveNotCompleted {
            get {
                return ResourceManager.GetString("CantSaveNotCompleted", resourceCulture);
            }
        }
        
        public static string CantSaveNotCompletedDescription {
            get {
                return ResourceManager.GetString("CantSaveNotCompletedDescription", resourceCulture);
            }
        }
        
        public static string CantSaveNotCompletedTitle {
            get {
                return ResourceManager.GetString("CantSaveNotCompletedTitle", resourceCulture);
            }
        }
        
        public static string ChangeProduct {
            get {
                return ResourceManager.GetString("ChangeProduct", resourceCulture);
            }
        }
        
        public static string ChangeRoom {
            get {
                return ResourceManager.GetString("ChangeRoom", resourceCulture);
            }
        }
        
        public static string ChangeRoomDescription {
            get {
                return ResourceManager.GetString("ChangeRoomDescription", resourceCulture);
            }
        }
        
        public static string City {
            get {
                return ResourceManager.GetString("City", resourceCulture);
            }
        }
        
        public static string ClosestCity {
            get {
                return ResourceManager.GetString("ClosestCity", resourceCulture);
            }
        }
        
        public static string ClosestCityPlaceholder {
            get {
                return ResourceManager.GetString("ClosestCityPlaceholder", resourceCulture);
            }
        }
        
        public static string ClosestRegionPlaceholder {
            get {
                return ResourceManager.GetString("ClosestRegionPlaceholder", resourceCulture);
            }
        }
        
        public static string CodeInvalidDescription {
            get {
                return ResourceManager.GetString("CodeInvalidDescription", resourceCulture);
            }
        }
        
        public static string CodeInvalidTitle {
            get {
                return ResourceManager.GetString("CodeInvalidTitle", resourceCulture);
            }
        }
        
        public static string CollectionsDescription {
            get {
                return ResourceManager.GetString("CollectionsDescription", resourceCulture);
            }
        }
        
        public static string CompleteHeight {
            get {
                return ResourceManager.GetString("CompleteHeight", resourceCulture);
            }
        }
        
        public static string CompleteLengthOutsideWall {
            get {
                return ResourceManager.GetString("CompleteLengthOutsideWall", resourceCulture);
            }
        }
        
        public static string CompleteNameRoom {
            get {
                return ResourceManager.GetString("CompleteNameRoom", resourceCulture);
            }
        }
        
        public static string CompleteSurface {
            get {
                return ResourceManager.GetString("CompleteSurface", resourceCulture);
            }
        }
        
        public static string ConnectingToServer {
            get {
                return ResourceManager.GetString("ConnectingToServer", resourceCulture);
            }
        }
        
        public static string ConnectingToServerFailedMessage {
            get {
                return ResourceManager.GetString("ConnectingToServerFailedMessage", resourceCulture);
            }
        }
        
        public static string ConnectingToServerFailedTitle {
            get {
                return ResourceManager.GetString("ConnectingToServerFailedTitle", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteRadiatorMessage {
            get {
                return ResourceManager.GetString("DeleteRadiatorMessage", resourceCulture);
            }
        }
        
        public static string DeleteRadiatorTitle {
            get {
                return ResourceManager.GetString("DeleteRadiatorTitle", resourceCulture);
            }
        }
        
        public static string DeleteRoomDescription {
            get {
                return ResourceManager.GetString("DeleteRoomDescription", resourceCulture);
            }
        }
        
        public static string DeleteRoomTitle {
            get {
                return ResourceManager.GetString("DeleteRoomTitle", resourceCulture);
            }
        }
        
        public static string DepartureTemperature {
            get {
                return ResourceManager.GetString("DepartureTemperature", resourceCulture);
            }
        }
        
        public static string DimensionsHeight {
            get {
                return ResourceManager.GetString("DimensionsHeight", resourceCulture);
            }
        }
        
        public static string DimensionsPower {
            get {
                return ResourceManager.GetString("DimensionsPower", resourceCulture);
            }
        }
        
        public static string DimensionsWidth {
            get {
                return ResourceManager.GetString("DimensionsWidth", resourceCulture);
            }
        }
        
        public static string Electricity {
            get {
                return ResourceManager.GetString("Electricity", resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        public static string EnterCode {
            get {
                return ResourceManager.GetString("EnterCode", resourceCulture);
            }
        }
        
        public static string EnterCodeButtonText {
            get {
                return ResourceManager.GetString("EnterCodeButtonText", resourceCulture);
            }
        }
        
        public static string EnterCodeConfirmationDescription {
            get {
                return ResourceManager.GetString("EnterCodeConfirmationDescription", resourceCulture);
            }
        }
        
        public static string EnterCodeConfirmationTitle {
            get {
                return ResourceManager.GetString("EnterCodeConfirmationTitle", resourceCulture);
            }
        }
        
        public static string EnterCodeDescription {
            get {
                return ResourceManager.GetString("EnterCodeDescription", resourceCulture);
            }
        }
        
        public static string EnterCodeTitle {
            get {
                return ResourceManager.GetString("EnterCodeTitle", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string FillInNameTitle {
            get {
                return ResourceManager.GetString("FillInNameTitle", resourceCulture);
            }
        }
        
        public static string FindDealer {
            get {
                return ResourceManager.GetString("FindDealer", resourceCulture);
            }
        }
        
        public static string FloorDown {
            get {
                return ResourceManager.GetString("FloorDown", resourceCulture);
            }
        }
        
        public static string FloorUp {
            get {
                return ResourceManager.GetString("FloorUp", resourceCulture);
            }
        }
        
        public static string GettingConfigurationFailed {
            get {
                return ResourceManager.GetString("GettingConfigurationFailed", resourceCulture);
            }
        }
        
        public static string GoBack {
            get {
                return ResourceManager.GetString("GoBack", resourceCulture);
            }
        }
        
        public static string HeatEmittance {
            get {
                return ResourceManager.GetString("HeatEmittance", resourceCulture);
            }
        }
        
        public static string HeatRequirementCovered {
            get {
                return ResourceManager.GetString("HeatRequirementCovered", resourceCulture);
            }
        }
        
        public static string HeatRequirementNotCovered {
            get {
                return ResourceManager.GetString("HeatRequirementNotCovered", resourceCulture);
            }
        }
        
        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        public static string Horizontal {
            get {
                return ResourceManager.GetString("Horizontal", resourceCulture);
            }
        }
        
        public static string House {
            get {
                return ResourceManager.GetString("House", resourceCulture);
            }
        }
        
        public static string HouseDescription {
            get {
                return ResourceManager.GetString("HouseDescription", resourceCulture);
            }
        }
        
        public static string InsulationLambda {
            get {
                return ResourceManager.GetString("InsulationLambda", resourceCulture);
            }
        }
        
        public static string InsulationRoof {
            get {
                return ResourceManager.GetString("InsulationRoof", resourceCulture);
            }
        }
        
        public static string InsulationThickness {
            get {
                return ResourceManager.GetString("InsulationThickness", resourceCulture);
            }
        }
        
        public static string InsulationVBG {
            get {
                return ResourceManager.GetString("InsulationVBG", resourceCulture);
            }
        }
        
        public static string InsulationVBK {
            get {
                return ResourceManager.GetString("InsulationVBK", resourceCulture);
            }
        }
        
        public static string InsulationWall {
            get {
                return ResourceManager.GetString("InsulationWall", resourceCulture);
            }
        }
        
        public static string InvalidEmail {
            get {
                return ResourceManager.GetString("InvalidEmail", resourceCulture);
            }
        }
        
        public static string InvalidTemperature {
            get {
                return ResourceManager.GetString("InvalidTemperature", resourceCulture);
            }
        }
        
        public static string InvalidUFValue {
            get {
                return ResourceManager.GetString("InvalidUFValue", resourceCulture);
            }
        }
        
        public static string InvalidUGValue {
            get {
                return ResourceManager.GetString("InvalidUGValue", resourceCulture);
            }
        }
        
        public static string InvalidValueLambda {
            get {
                return ResourceManager.GetString("InvalidValueLambda", resourceCulture);
            }
        }
        
        public static string InvalidValueThickness {
            get {
                return ResourceManager.GetString("InvalidValueThickness", resourceCulture);
            }
        }
        
        public static string InvalidValueTitle {
            get {
                return ResourceManager.GetString("InvalidValueTitle", resourceCulture);
            }
        }
        
        public static string LengthOutsideWall {
            get {
                return ResourceManager.GetString("LengthOutsideWall", resourceCulture);
            }
        }
        
        public static string LocateDealer {
            get {
                return ResourceManager.GetString("LocateDealer", resourceCulture);
            }
        }
        
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        public static string LocationDescription {
            get {
                return ResourceManager.GetString("LocationDescription", resourceCulture);
            }
        }
        
        public static string MM {
            get {
                return ResourceManager.GetString("MM", resourceCulture);
            }
        }
        
        public static string MaxHeightDescription {
            get {
                return ResourceManager.GetString("MaxHeightDescription", resourceCulture);
            }
        }
        
        public static string MaxHeightTitle {
            get {
                return ResourceManager.GetString("MaxHeightTitle", resourceCulture);
            }
        }
        
        public static string MaxLengthDescription {
            get {
                return ResourceManager.GetString("MaxLengthDescription", resourceCulture);
            }
        }
        
        public static string MaxLengthTitle {
            get {
                return ResourceManager.GetString("MaxLengthTitle", resourceCulture);
            }
        }
        
        public static string MaxSurfaceDescription {
            get {
                return ResourceManager.GetString("MaxSurfaceDescription", resourceCulture);
            }
        }
        
        public static string MaxSurfaceTitle {
            get {
                return ResourceManager.GetString("MaxSurfaceTitle", resourceCulture);
            }
        }
        
        public static string Mixed {
            get {
                return ResourceManager.GetString("Mixed", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NewProjectDescription {
            get {
                return ResourceManager.GetString("NewProjectDescription", resourceCulture);
            }
        }
        
        public static string NewProjectTitle {
            get {
                return ResourceManager.GetString("NewProjectTitle", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string NoEmail {
            get {
                return ResourceManager.GetString("NoEmail", resourceCulture);
            }
        }
        
        public static string NoImageText {
            get {
                return ResourceManager.GetString("NoImageText", resourceCulture);
            }
        }
        
        public static string NoName {
            get {
                return ResourceManager.GetString("NoName", resourceCulture);
            }
        }
        
        public static string NoRegionSelectedDescription {
            get {
                return ResourceManager.GetString("NoRegionSelectedDescription", resourceCulture);
            }
        }
        
        public static string NoRegionSelectedTitle {
            get {
                return ResourceManager.GetString("NoRegionSelectedTitle", resourceCulture);
            }
        }
        
        public static string NoResultsText {
            get {
                return ResourceManager.GetString("NoResultsText", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        public static string Privacy {
            get {
                return ResourceManager.GetString("Privacy", resourceCulture);
            }
        }
        
        public static string PrivacyPolicyUrl {
            get {
                return ResourceManager.GetString("PrivacyPolicyUrl", resourceCulture);
            }
        }
        
        public static string RadiatorType {
            get {
                return ResourceManager.GetString("RadiatorType", resourceCulture);
            }
        }
        
        public static string ResumeCalculation {
            get {
                return ResourceManager.GetString("ResumeCalculation", resourceCulture);
            }
        }
        
        public static string ReturnTemperature {
            get {
                return ResourceManager.GetString("ReturnTemperature", resourceCulture);
            }
        }
        
        public static string RoomChangedDescription {
            get {
                return ResourceManager.GetString("RoomChangedDescription", resourceCulture);
            }
        }
        
        public static string RoomChangedTitle {
            get {
                return ResourceManager.GetString("RoomChangedTitle", resourceCulture);
            }
        }
        
        public static string RoomNotAddedWarningMessage {
            get {
                return ResourceManager.GetString("RoomNotAddedWarningMessage", resourceCulture);
            }
        }
        
        public static string RoomNotAddedWarningTitle {
            get {
                return ResourceManager.GetString("RoomNotAddedWarningTitle", resourceCulture);
            }
        }
        
        public static string Rooms {
            get {
                return ResourceManager.GetString("Rooms", resourceCulture);
            }
        }
        
        public static string RoomsDescription {
            get {
                return ResourceManager.GetString("RoomsDescription", resourceCulture);
            }
        }
        
        public static string SaveRoom {
            get {
                return ResourceManager.GetString("SaveRoom", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SelectACollection {
            get {
                return ResourceManager.GetString("SelectACollection", resourceCulture);
            }
        }
        
        public static string SelectAProductFamily {
            get {
                return ResourceManager.GetString("SelectAProductFamily", resourceCulture);
            }
        }
        
        public static string SelectColor {
            get {
                return ResourceManager.GetString("SelectColor", resourceCulture);
            }
        }
        
        public static string SelectColorAndConnection {
            get {
                return ResourceManager.GetString("SelectColorAndConnection", resourceCulture);
            }
        }
        
        public static string SelectConnection {
            get {
                return ResourceManager.GetString("SelectConnection", resourceCulture);
            }
        }
        
        public static string SelectDimensions {
            get {
                return ResourceManager.GetString("SelectDimensions", resourceCulture);
            }
        }
        
        public static string SelectOptions {
            get {
                return ResourceManager.GetString("SelectOptions", resourceCulture);
            }
        }
        
        public static string SelectionTitleHeating {
            get {
                return ResourceManager.GetString("SelectionTitleHeating", resourceCulture);
            }
        }
        
        public static string SelectionTitleIsolation {
            get {
                return ResourceManager.GetString("SelectionTitleIsolation", resourceCulture);
            }
        }
        
        public static string SelectionTitleVentilation {
            get {
                return ResourceManager.GetString("SelectionTitleVentilation", resourceCulture);
            }
        }
        
        public static string SelectionTitleWindow {
            get {
                return ResourceManager.GetString("SelectionTitleWindow", resourceCulture);
            }
        }
        
        public static string SelectionTitleWindowGlazing {
            get {
                return ResourceManager.GetString("SelectionTitleWindowGlazing", resourceCulture);
            }
        }
        
        public static string ShareConfigurations {
            get {
                return ResourceManager.GetString("ShareConfigurations", resourceCulture);
            }
        }
        
        public static string ShareDescription {
            get {
                return ResourceManager.GetString("ShareDescription", resourceCulture);
            }
        }
        
        public static string ShareTitle {
            get {
                return ResourceManager.GetString("ShareTitle", resourceCulture);
            }
        }
        
        public static string ShareToMeButton {
            get {
                return ResourceManager.GetString("ShareToMeButton", resourceCulture);
            }
        }
        
        public static string SharingSucceededDescription {
            get {
                return ResourceManager.GetString("SharingSucceededDescription", resourceCulture);
            }
        }
        
        public static string SharingSucceededTitle {
            get {
                return ResourceManager.GetString("SharingSucceededTitle", resourceCulture);
            }
        }
        
        public static string ShowAccessories {
            get {
                return ResourceManager.GetString("ShowAccessories", resourceCulture);
            }
        }
        
        public static string SquareMeters {
            get {
                return ResourceManager.GetString("SquareMeters", resourceCulture);
            }
        }
        
        public static string StartCalculation {
            get {
                return ResourceManager.GetString("StartCalculation", resourceCulture);
            }
        }
        
        public static string StartNewCalculation {
            get {
                return ResourceManager.GetString("StartNewCalculation", resourceCulture);
            }
        }
        
        public static string StartNewProjectConfirmationDescription {
            get {
                return ResourceManager.GetString("StartNewProjectConfirmationDescription", resourceCulture);
            }
        }
        
        public static string StartNewProjectConfirmationTitle {
            get {
                return ResourceManager.GetString("StartNewProjectConfirmationTitle", resourceCulture);
            }
        }
        
        public static string StartScreenStepOneDesc {
            get {
                return ResourceManager.GetString("StartScreenStepOneDesc", resourceCulture);
            }
        }
        
        public static string StartScreenStepOneTitle {
            get {
                return ResourceManager.GetString("StartScreenStepOneTitle", resourceCulture);
            }
        }
        
        public static string StartScreenStepTwoDesc {
            get {
                return ResourceManager.GetString("StartScreenStepTwoDesc", resourceCulture);
            }
        }
        
        public static string StartScreenStepTwoTitle {
            get {
                return ResourceManager.GetString("StartScreenStepTwoTitle", resourceCulture);
            }
        }
        
        public static string StartScreenText {
            get {
                return ResourceManager.GetString("StartScreenText", resourceCulture);
            }
        }
        
        public static string StartScreenTextWrapped1 {
            get {
                return ResourceManager.GetString("StartScreenTextWrapped1", resourceCulture);
            }
        }
        
        public static string StartScreenTextWrapped2 {
            get {
                return ResourceManager.GetString("StartScreenTextWrapped2", resourceCulture);
            }
        }
        
        public static string Surface {
            get {
                return ResourceManager.GetString("Surface", resourceCulture);
            }
        }
        
        public static string TheRoof {
            get {
                return ResourceManager.GetString("TheRoof", resourceCulture);
            }
        }
        
        public static string TheVBG {
            get {
                return ResourceManager.GetString("TheVBG", resourceCulture);
            }
        }
        
        public static string TheVBK {
            get {
                return ResourceManager.GetString("TheVBK", resourceCulture);
            }
        }
        
        public static string TheWall {
            get {
                return ResourceManager.GetString("TheWall", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string Vertical {
            get {
                return ResourceManager.GetString("Vertical", resourceCulture);
            }
        }
        
        public static string Water {
            get {
                return ResourceManager.GetString("Water", resourceCulture);
            }
        }
        
        public static string Watt {
            get {
                return ResourceManager.GetString("Watt", resourceCulture);
            }
        }
        
        public static string WindowFrameUf {
            get {
                return ResourceManager.GetString("WindowFrameUf", resourceCulture);
            }
        }
        
        public static string WindowGlazingUg {
            get {
                return ResourceManager.GetString("WindowGlazingUg", resourceCulture);
            }
        }
        
        public static string Windows {
            get {
                return ResourceManager.GetString("Windows", resourceCulture);
            }
        }
    }
}
