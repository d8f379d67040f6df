namespace FenriNix.Globalization {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Strings_sv {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings_sv() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenriNix.Globalization.Strings.sv", typeof(Strings_sv).Assembly);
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
        
        public static string AddedToMyFlights {
            get {
                return ResourceManager.GetString("AddedToMyFlights", resourceCulture);
            }
        }
        
        public static string AddFlight {
            get {
                return ResourceManager.GetString("AddFlight", resourceCulture);
            }
        }
        
        public static string AddToFavorites {
            get {
                return ResourceManager.GetString("AddToFavorites", resourceCulture);
            }
        }
        
        public static string AddToMyFlights {
            get {
                return ResourceManager.GetString("AddToMyFlights", resourceCulture);
            }
        }
        
        public static string After {
            get {
                return ResourceManager.GetString("After", resourceCulture);
            }
        }
        
        public static string AfterSecurity {
            get {
                return ResourceManager.GetString("AfterSecurity", resourceCulture);
            }
        }
        
        public static string AfterSecurityLabel {
            get {
                return ResourceManager.GetString("AfterSecurityLabel", resourceCulture);
            }
        }
        
        public static string AfterSecurityText {
            get {
                return ResourceManager.GetString("AfterSecurityText", resourceCulture);
            }
        }
        
        public static string Airport {
            get {
                return ResourceManager.GetString("Airport", resourceCulture);
            }
        }
        
        public static string AirportMap {
            get {
                return ResourceManager.GetString("AirportMap", resourceCulture);
            }
        }
        
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        public static string AllowLocation {
            get {
                return ResourceManager.GetString("AllowLocation", resourceCulture);
            }
        }
        
        public static string AllowLocationInfo {
            get {
                return ResourceManager.GetString("AllowLocationInfo", resourceCulture);
            }
        }
        
        public static string AllowNotification {
            get {
                return ResourceManager.GetString("AllowNotification", resourceCulture);
            }
        }
        
        public static string AllowNotificationsInfo {
            get {
                return ResourceManager.GetString("AllowNotificationsInfo", resourceCulture);
            }
        }
        
        public static string AllTerminals {
            get {
                return ResourceManager.GetString("AllTerminals", resourceCulture);
            }
        }
        
        public static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        
        public static string AndroidLocationPermissionRationale {
            get {
                return ResourceManager.GetString("AndroidLocationPermissionRationale", resourceCulture);
            }
        }
        
        public static string AnErrorHasOccurredPleaseTryAgain {
            get {
                return ResourceManager.GetString("AnErrorHasOccurredPleaseTryAgain", resourceCulture);
            }
        }
        
        public static string AnswerLater {
            get {
                return ResourceManager.GetString("AnswerLater", resourceCulture);
            }
        }
        
        public static string AnswerNow {
            get {
                return ResourceManager.GetString("AnswerNow", resourceCulture);
            }
        }
        
        public static string ArlandaExpress {
            get {
                return ResourceManager.GetString("ArlandaExpress", resourceCulture);
            }
        }
        
        public static string ARLANDAEXPRESS_FEATURE {
            get {
                return ResourceManager.GetString("ARLANDAEXPRESS_FEATURE", resourceCulture);
            }
        }
        
        public static string Arrival {
            get {
                return ResourceManager.GetString("Arrival", resourceCulture);
            }
        }
        
        public static string Arrivals {
            get {
                return ResourceManager.GetString("Arrivals", resourceCulture);
            }
        }
        
        public static string ArrivesLabel {
            get {
                return ResourceManager.GetString("ArrivesLabel", resourceCulture);
            }
        }
        
        public static string ArriveTheLatest {
            get {
                return ResourceManager.GetString("ArriveTheLatest", resourceCulture);
            }
        }
        
        public static string At {
            get {
                return ResourceManager.GetString("At", resourceCulture);
            }
        }
        
        public static string AtFacebook {
            get {
                return ResourceManager.GetString("AtFacebook", resourceCulture);
            }
        }
        
        public static string AtTheAirport {
            get {
                return ResourceManager.GetString("AtTheAirport", resourceCulture);
            }
        }
        
        public static string Automatic {
            get {
                return ResourceManager.GetString("Automatic", resourceCulture);
            }
        }
        
        public static string AvailableInStores {
            get {
                return ResourceManager.GetString("AvailableInStores", resourceCulture);
            }
        }
        
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        public static string BackTo {
            get {
                return ResourceManager.GetString("BackTo", resourceCulture);
            }
        }
        
        public static string Bagbelt {
            get {
                return ResourceManager.GetString("Bagbelt", resourceCulture);
            }
        }
        
        public static string Bagdrop {
            get {
                return ResourceManager.GetString("Bagdrop", resourceCulture);
            }
        }
        
        public static string BaggageArrives {
            get {
                return ResourceManager.GetString("BaggageArrives", resourceCulture);
            }
        }
        
        public static string BecomeTester {
            get {
                return ResourceManager.GetString("BecomeTester", resourceCulture);
            }
        }
        
        public static string BecomeTesterQuestion {
            get {
                return ResourceManager.GetString("BecomeTesterQuestion", resourceCulture);
            }
        }
        
        public static string Before {
            get {
                return ResourceManager.GetString("Before", resourceCulture);
            }
        }
        
        public static string BeforeSecurity {
            get {
                return ResourceManager.GetString("BeforeSecurity", resourceCulture);
            }
        }
        
        public static string BeforeSecurityLabel {
            get {
                return ResourceManager.GetString("BeforeSecurityLabel", resourceCulture);
            }
        }
        
        public static string BeforeSecurityText {
            get {
                return ResourceManager.GetString("BeforeSecurityText", resourceCulture);
            }
        }
        
        public static string BeforeTravel {
            get {
                return ResourceManager.GetString("BeforeTravel", resourceCulture);
            }
        }
        
        public static string BeforeTravelling {
            get {
                return ResourceManager.GetString("BeforeTravelling", resourceCulture);
            }
        }
        
        public static string BoardingInfoText {
            get {
                return ResourceManager.GetString("BoardingInfoText", resourceCulture);
            }
        }
        
        public static string BoardingLabel {
            get {
                return ResourceManager.GetString("BoardingLabel", resourceCulture);
            }
        }
        
        public static string Book {
            get {
                return ResourceManager.GetString("Book", resourceCulture);
            }
        }
        
        public static string BookParking {
            get {
                return ResourceManager.GetString("BookParking", resourceCulture);
            }
        }
        
        public static string Both {
            get {
                return ResourceManager.GetString("Both", resourceCulture);
            }
        }
        
        public static string Bus {
            get {
                return ResourceManager.GetString("Bus", resourceCulture);
            }
        }
        
        public static string Call {
            get {
                return ResourceManager.GetString("Call", resourceCulture);
            }
        }
        
        public static string CallToQuestion {
            get {
                return ResourceManager.GetString("CallToQuestion", resourceCulture);
            }
        }
        
        public static string Campaign {
            get {
                return ResourceManager.GetString("Campaign", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CarRental {
            get {
                return ResourceManager.GetString("CarRental", resourceCulture);
            }
        }
        
        public static string CARRENTAL_FEATURE {
            get {
                return ResourceManager.GetString("CARRENTAL_FEATURE", resourceCulture);
            }
        }
        
        public static string ChangeAirport {
            get {
                return ResourceManager.GetString("ChangeAirport", resourceCulture);
            }
        }
        
        public static string ChangeDate {
            get {
                return ResourceManager.GetString("ChangeDate", resourceCulture);
            }
        }
        
        public static string ChangeLocationSettings {
            get {
                return ResourceManager.GetString("ChangeLocationSettings", resourceCulture);
            }
        }
        
        public static string Check_in {
            get {
                return ResourceManager.GetString("Check_in", resourceCulture);
            }
        }
        
        public static string CheckIn {
            get {
                return ResourceManager.GetString("CheckIn", resourceCulture);
            }
        }
        
        public static string CheckInAtArlandaExpress {
            get {
                return ResourceManager.GetString("CheckInAtArlandaExpress", resourceCulture);
            }
        }
        
        public static string CheckInAtAutomat {
            get {
                return ResourceManager.GetString("CheckInAtAutomat", resourceCulture);
            }
        }
        
        public static string CheckInAtDesk {
            get {
                return ResourceManager.GetString("CheckInAtDesk", resourceCulture);
            }
        }
        
        public static string CheckInDisclaimer {
            get {
                return ResourceManager.GetString("CheckInDisclaimer", resourceCulture);
            }
        }
        
        public static string CheckinKiosk {
            get {
                return ResourceManager.GetString("CheckinKiosk", resourceCulture);
            }
        }
        
        public static string CheckinOnFacebookIsPublishedOnYourFacebookPage {
            get {
                return ResourceManager.GetString("CheckinOnFacebookIsPublishedOnYourFacebookPage", resourceCulture);
            }
        }
        
        public static string ChooseByGPS {
            get {
                return ResourceManager.GetString("ChooseByGPS", resourceCulture);
            }
        }
        
        public static string ClickToOpenMenu {
            get {
                return ResourceManager.GetString("ClickToOpenMenu", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string CloseOverlayImage {
            get {
                return ResourceManager.GetString("CloseOverlayImage", resourceCulture);
            }
        }
        
        public static string Communications {
            get {
                return ResourceManager.GetString("Communications", resourceCulture);
            }
        }
        
        public static string Contact {
            get {
                return ResourceManager.GetString("Contact", resourceCulture);
            }
        }
        
        public static string ContactAirline {
            get {
                return ResourceManager.GetString("ContactAirline", resourceCulture);
            }
        }
        
        public static string ContactInformation {
            get {
                return ResourceManager.GetString("ContactInformation", resourceCulture);
            }
        }
        
        public static string ContactInformationFor {
            get {
                return ResourceManager.GetString("ContactInformationFor", resourceCulture);
            }
        }
        
        public static string CouldNotDetectAirport {
            get {
                return ResourceManager.GetString("CouldNotDetectAirport", resourceCulture);
            }
        }
        
        public static string CouldNotFindTransports {
            get {
                return ResourceManager.GetString("CouldNotFindTransports", resourceCulture);
            }
        }
        
        public static string CouldNotLoadMaps {
            get {
                return ResourceManager.GetString("CouldNotLoadMaps", resourceCulture);
            }
        }
        
        public static string CurrentLocation {
            get {
                return ResourceManager.GetString("CurrentLocation", resourceCulture);
            }
        }
        
        public static string Dark {
            get {
                return ResourceManager.GetString("Dark", resourceCulture);
            }
        }
        
        public static string DateFilter {
            get {
                return ResourceManager.GetString("DateFilter", resourceCulture);
            }
        }
        
        public static string DateLabel {
            get {
                return ResourceManager.GetString("DateLabel", resourceCulture);
            }
        }
        
        public static string DepartsIn {
            get {
                return ResourceManager.GetString("DepartsIn", resourceCulture);
            }
        }
        
        public static string DepartsLabel {
            get {
                return ResourceManager.GetString("DepartsLabel", resourceCulture);
            }
        }
        
        public static string DepartTheEarliest {
            get {
                return ResourceManager.GetString("DepartTheEarliest", resourceCulture);
            }
        }
        
        public static string Departure {
            get {
                return ResourceManager.GetString("Departure", resourceCulture);
            }
        }
        
        public static string Departures {
            get {
                return ResourceManager.GetString("Departures", resourceCulture);
            }
        }
        
        public static string DeparturesAndCheckin {
            get {
                return ResourceManager.GetString("DeparturesAndCheckin", resourceCulture);
            }
        }
        
        public static string Disclaimer {
            get {
                return ResourceManager.GetString("Disclaimer", resourceCulture);
            }
        }
        
        public static string DisclaimerLink {
            get {
                return ResourceManager.GetString("DisclaimerLink", resourceCulture);
            }
        }
        
        public static string DisclaimerReadMore {
            get {
                return ResourceManager.GetString("DisclaimerReadMore", resourceCulture);
            }
        }
        
        public static string Discover {
            get {
                return ResourceManager.GetString("Discover", resourceCulture);
            }
        }
        
        public static string Domestic {
            get {
                return ResourceManager.GetString("Domestic", resourceCulture);
            }
        }
        
        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        public static string DownloadNewVersion {
            get {
                return ResourceManager.GetString("DownloadNewVersion", resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        public static string EnterTwoChars {
            get {
                return ResourceManager.GetString("EnterTwoChars", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Error_FailedToLoadFlights {
            get {
                return ResourceManager.GetString("Error.FailedToLoadFlights", resourceCulture);
            }
        }
        
        public static string Error_UnableToLoadFlightDetails_Body {
            get {
                return ResourceManager.GetString("Error.UnableToLoadFlightDetails.Body", resourceCulture);
            }
        }
        
        public static string Error_UnableToLoadFlightDetails_Title {
            get {
                return ResourceManager.GetString("Error.UnableToLoadFlightDetails.Title", resourceCulture);
            }
        }
        
        public static string ErrorNoFlightsFound {
            get {
                return ResourceManager.GetString("ErrorNoFlightsFound", resourceCulture);
            }
        }
        
        public static string FlightDetailHelpClickDescription {
            get {
                return ResourceManager.GetString("FlightDetailHelpClickDescription", resourceCulture);
            }
        }
        
        public static string FlightDetailHelpDescription {
            get {
                return ResourceManager.GetString("FlightDetailHelpDescription", resourceCulture);
            }
        }
        
        public static string FlightDetailHelpTitle {
            get {
                return ResourceManager.GetString("FlightDetailHelpTitle", resourceCulture);
            }
        }
        
        public static string FlightDetails {
            get {
                return ResourceManager.GetString("FlightDetails", resourceCulture);
            }
        }
        
        public static string FlightInfoDisclaimer {
            get {
                return ResourceManager.GetString("FlightInfoDisclaimer", resourceCulture);
            }
        }
        
        public static string FlightInfoDisclaimerShort {
            get {
                return ResourceManager.GetString("FlightInfoDisclaimerShort", resourceCulture);
            }
        }
        
        public static string FlightListHelpClickDescription {
            get {
                return ResourceManager.GetString("FlightListHelpClickDescription", resourceCulture);
            }
        }
        
        public static string FlightListHelpDescription {
            get {
                return ResourceManager.GetString("FlightListHelpDescription", resourceCulture);
            }
        }
        
        public static string FlightListHelpSwitch {
            get {
                return ResourceManager.GetString("FlightListHelpSwitch", resourceCulture);
            }
        }
        
        public static string FlightListHelpSwitchDescription {
            get {
                return ResourceManager.GetString("FlightListHelpSwitchDescription", resourceCulture);
            }
        }
        
        public static string FlightListHelpTitle {
            get {
                return ResourceManager.GetString("FlightListHelpTitle", resourceCulture);
            }
        }
        
        public static string Flights {
            get {
                return ResourceManager.GetString("Flights", resourceCulture);
            }
        }
        
        public static string Follow {
            get {
                return ResourceManager.GetString("Follow", resourceCulture);
            }
        }
        
        public static string FooBar {
            get {
                return ResourceManager.GetString("FooBar", resourceCulture);
            }
        }
        
        public static string Food {
            get {
                return ResourceManager.GetString("Food", resourceCulture);
            }
        }
        
        public static string FoodAndBeverages {
            get {
                return ResourceManager.GetString("FoodAndBeverages", resourceCulture);
            }
        }
        
        public static string FoodAS {
            get {
                return ResourceManager.GetString("FoodAS", resourceCulture);
            }
        }
        
        public static string FoodBS {
            get {
                return ResourceManager.GetString("FoodBS", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string GateLabel {
            get {
                return ResourceManager.GetString("GateLabel", resourceCulture);
            }
        }
        
        public static string GotIT {
            get {
                return ResourceManager.GetString("GotIT", resourceCulture);
            }
        }
        
        public static string GoToWebSite {
            get {
                return ResourceManager.GetString("GoToWebSite", resourceCulture);
            }
        }
        
        public static string HelpClick {
            get {
                return ResourceManager.GetString("HelpClick", resourceCulture);
            }
        }
        
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        public static string Hrs {
            get {
                return ResourceManager.GetString("Hrs", resourceCulture);
            }
        }
        
        public static string ImportantAnnouncement {
            get {
                return ResourceManager.GetString("ImportantAnnouncement", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string Instagram {
            get {
                return ResourceManager.GetString("Instagram", resourceCulture);
            }
        }
        
        public static string International {
            get {
                return ResourceManager.GetString("International", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string LastUpdated {
            get {
                return ResourceManager.GetString("LastUpdated", resourceCulture);
            }
        }
        
        public static string LaterDepartures {
            get {
                return ResourceManager.GetString("LaterDepartures", resourceCulture);
            }
        }
        
        public static string Light {
            get {
                return ResourceManager.GetString("Light", resourceCulture);
            }
        }
        
        public static string LoadConfigKeysFailed {
            get {
                return ResourceManager.GetString("LoadConfigKeysFailed", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string Local {
            get {
                return ResourceManager.GetString("Local", resourceCulture);
            }
        }
        
        public static string LocalsGuide {
            get {
                return ResourceManager.GetString("LocalsGuide", resourceCulture);
            }
        }
        
        public static string LocalT {
            get {
                return ResourceManager.GetString("LocalT", resourceCulture);
            }
        }
        
        public static string LogIn {
            get {
                return ResourceManager.GetString("LogIn", resourceCulture);
            }
        }
        
        public static string LogInToFacebookToBeAbleToCheckinYourGeographicalLocationAt {
            get {
                return ResourceManager.GetString("LogInToFacebookToBeAbleToCheckinYourGeographicalLocationAt", resourceCulture);
            }
        }
        
        public static string LogOut {
            get {
                return ResourceManager.GetString("LogOut", resourceCulture);
            }
        }
        
        public static string Map {
            get {
                return ResourceManager.GetString("Map", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }
        
        public static string Min2Chars {
            get {
                return ResourceManager.GetString("Min2Chars", resourceCulture);
            }
        }
        
        public static string MinutesToDeparture {
            get {
                return ResourceManager.GetString("MinutesToDeparture", resourceCulture);
            }
        }
        
        public static string More {
            get {
                return ResourceManager.GetString("More", resourceCulture);
            }
        }
        
        public static string mToDeparture {
            get {
                return ResourceManager.GetString("mToDeparture", resourceCulture);
            }
        }
        
        public static string MultiFood {
            get {
                return ResourceManager.GetString("MultiFood", resourceCulture);
            }
        }
        
        public static string MULTIFOOD_FEATURE {
            get {
                return ResourceManager.GetString("MULTIFOOD_FEATURE", resourceCulture);
            }
        }
        
        public static string MultiShop {
            get {
                return ResourceManager.GetString("MultiShop", resourceCulture);
            }
        }
        
        public static string MULTISHOP_FEATURE {
            get {
                return ResourceManager.GetString("MULTISHOP_FEATURE", resourceCulture);
            }
        }
        
        public static string MyFlightAdded {
            get {
                return ResourceManager.GetString("MyFlightAdded", resourceCulture);
            }
        }
        
        public static string MyFlightRemoved {
            get {
                return ResourceManager.GetString("MyFlightRemoved", resourceCulture);
            }
        }
        
        public static string MyFlights {
            get {
                return ResourceManager.GetString("MyFlights", resourceCulture);
            }
        }
        
        public static string News {
            get {
                return ResourceManager.GetString("News", resourceCulture);
            }
        }
        
        public static string NewsReadMoreText {
            get {
                return ResourceManager.GetString("NewsReadMoreText", resourceCulture);
            }
        }
        
        public static string NextDepartures {
            get {
                return ResourceManager.GetString("NextDepartures", resourceCulture);
            }
        }
        
        public static string NextFlight {
            get {
                return ResourceManager.GetString("NextFlight", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoAddressesFound {
            get {
                return ResourceManager.GetString("NoAddressesFound", resourceCulture);
            }
        }
        
        public static string NoFlightsFound {
            get {
                return ResourceManager.GetString("NoFlightsFound", resourceCulture);
            }
        }
        
        public static string NoFoodAS {
            get {
                return ResourceManager.GetString("NoFoodAS", resourceCulture);
            }
        }
        
        public static string NoFoodBS {
            get {
                return ResourceManager.GetString("NoFoodBS", resourceCulture);
            }
        }
        
        public static string NoGPS {
            get {
                return ResourceManager.GetString("NoGPS", resourceCulture);
            }
        }
        
        public static string NoItemsFound {
            get {
                return ResourceManager.GetString("NoItemsFound", resourceCulture);
            }
        }
        
        public static string NoMapAvailable {
            get {
                return ResourceManager.GetString("NoMapAvailable", resourceCulture);
            }
        }
        
        public static string NoMyflights {
            get {
                return ResourceManager.GetString("NoMyflights", resourceCulture);
            }
        }
        
        public static string NoNetwork {
            get {
                return ResourceManager.GetString("NoNetwork", resourceCulture);
            }
        }
        
        public static string NoSalesPointItemsFound {
            get {
                return ResourceManager.GetString("NoSalesPointItemsFound", resourceCulture);
            }
        }
        
        public static string NoServiceAS {
            get {
                return ResourceManager.GetString("NoServiceAS", resourceCulture);
            }
        }
        
        public static string NoServiceBS {
            get {
                return ResourceManager.GetString("NoServiceBS", resourceCulture);
            }
        }
        
        public static string NoShopAS {
            get {
                return ResourceManager.GetString("NoShopAS", resourceCulture);
            }
        }
        
        public static string NoShopBS {
            get {
                return ResourceManager.GetString("NoShopBS", resourceCulture);
            }
        }
        
        public static string NotAddedToMyFlights {
            get {
                return ResourceManager.GetString("NotAddedToMyFlights", resourceCulture);
            }
        }
        
        public static string Notifications {
            get {
                return ResourceManager.GetString("Notifications", resourceCulture);
            }
        }
        
        public static string NoTripsFound {
            get {
                return ResourceManager.GetString("NoTripsFound", resourceCulture);
            }
        }
        
        public static string NoWebAddressGiven {
            get {
                return ResourceManager.GetString("NoWebAddressGiven", resourceCulture);
            }
        }
        
        public static string Offers {
            get {
                return ResourceManager.GetString("Offers", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        public static string OnboardingStepAllDoneButtonText {
            get {
                return ResourceManager.GetString("OnboardingStepAllDoneButtonText", resourceCulture);
            }
        }
        
        public static string OnboardingStepAllDoneText {
            get {
                return ResourceManager.GetString("OnboardingStepAllDoneText", resourceCulture);
            }
        }
        
        public static string OnboardingStepGeolocationButtonText {
            get {
                return ResourceManager.GetString("OnboardingStepGeolocationButtonText", resourceCulture);
            }
        }
        
        public static string OnboardingStepGeolocationText {
            get {
                return ResourceManager.GetString("OnboardingStepGeolocationText", resourceCulture);
            }
        }
        
        public static string OnboardingStepPushNotificationsButtonText {
            get {
                return ResourceManager.GetString("OnboardingStepPushNotificationsButtonText", resourceCulture);
            }
        }
        
        public static string OnboardingStepPushNotificationsText {
            get {
                return ResourceManager.GetString("OnboardingStepPushNotificationsText", resourceCulture);
            }
        }
        
        public static string OnboardingStepStartButtonText {
            get {
                return ResourceManager.GetString("OnboardingStepStartButtonText", resourceCulture);
            }
        }
        
        public static string OnboardingStepStartText {
            get {
                return ResourceManager.GetString("OnboardingStepStartText", resourceCulture);
            }
        }
        
        public static string OnInstagram {
            get {
                return ResourceManager.GetString("OnInstagram", resourceCulture);
            }
        }
        
        public static string OnTwitter {
            get {
                return ResourceManager.GetString("OnTwitter", resourceCulture);
            }
        }
        
        public static string OnVimeo {
            get {
                return ResourceManager.GetString("OnVimeo", resourceCulture);
            }
        }
        
        public static string OpeningHours {
            get {
                return ResourceManager.GetString("OpeningHours", resourceCulture);
            }
        }
        
        public static string OpenSearchField {
            get {
                return ResourceManager.GetString("OpenSearchField", resourceCulture);
            }
        }
        
        public static string OpenSettings {
            get {
                return ResourceManager.GetString("OpenSettings", resourceCulture);
            }
        }
        
        public static string OpenWebPageFor {
            get {
                return ResourceManager.GetString("OpenWebPageFor", resourceCulture);
            }
        }
        
        public static string Parking {
            get {
                return ResourceManager.GetString("Parking", resourceCulture);
            }
        }
        
        public static string PARKING_FEATURE {
            get {
                return ResourceManager.GetString("PARKING_FEATURE", resourceCulture);
            }
        }
        
        public static string ParkingAndTransport {
            get {
                return ResourceManager.GetString("ParkingAndTransport", resourceCulture);
            }
        }
        
        public static string ParkingInformation {
            get {
                return ResourceManager.GetString("ParkingInformation", resourceCulture);
            }
        }
        
        public static string ParkingLabel {
            get {
                return ResourceManager.GetString("ParkingLabel", resourceCulture);
            }
        }
        
        public static string ParkingMap {
            get {
                return ResourceManager.GetString("ParkingMap", resourceCulture);
            }
        }
        
        public static string PressToChange {
            get {
                return ResourceManager.GetString("PressToChange", resourceCulture);
            }
        }
        
        public static string PreviousFlight {
            get {
                return ResourceManager.GetString("PreviousFlight", resourceCulture);
            }
        }
        
        public static string PreviousSearchResults {
            get {
                return ResourceManager.GetString("PreviousSearchResults", resourceCulture);
            }
        }
        
        public static string PullDownToLoadPreviousDay {
            get {
                return ResourceManager.GetString("PullDownToLoadPreviousDay", resourceCulture);
            }
        }
        
        public static string PullUpToLoadNextDay {
            get {
                return ResourceManager.GetString("PullUpToLoadNextDay", resourceCulture);
            }
        }
        
        public static string QuitNoSave {
            get {
                return ResourceManager.GetString("QuitNoSave", resourceCulture);
            }
        }
        
        public static string ReadMore {
            get {
                return ResourceManager.GetString("ReadMore", resourceCulture);
            }
        }
        
        public static string ReadReviews {
            get {
                return ResourceManager.GetString("ReadReviews", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string RemoveFromMyFlights {
            get {
                return ResourceManager.GetString("RemoveFromMyFlights", resourceCulture);
            }
        }
        
        public static string Resrobot {
            get {
                return ResourceManager.GetString("Resrobot", resourceCulture);
            }
        }
        
        public static string RESROBOT_FEATURE {
            get {
                return ResourceManager.GetString("RESROBOT_FEATURE", resourceCulture);
            }
        }
        
        public static string ResRobotDisclaimer {
            get {
                return ResourceManager.GetString("ResRobotDisclaimer", resourceCulture);
            }
        }
        
        public static string RestartInformation {
            get {
                return ResourceManager.GetString("RestartInformation", resourceCulture);
            }
        }
        
        public static string RestartRequired {
            get {
                return ResourceManager.GetString("RestartRequired", resourceCulture);
            }
        }
        
        public static string Restaurants {
            get {
                return ResourceManager.GetString("Restaurants", resourceCulture);
            }
        }
        
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }
        
        public static string Review {
            get {
                return ResourceManager.GetString("Review", resourceCulture);
            }
        }
        
        public static string Reviews {
            get {
                return ResourceManager.GetString("Reviews", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SavedFlights {
            get {
                return ResourceManager.GetString("SavedFlights", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SearchFlight {
            get {
                return ResourceManager.GetString("SearchFlight", resourceCulture);
            }
        }
        
        public static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        public static string SearchRestaurants {
            get {
                return ResourceManager.GetString("SearchRestaurants", resourceCulture);
            }
        }
        
        public static string SearchResult {
            get {
                return ResourceManager.GetString("SearchResult", resourceCulture);
            }
        }
        
        public static string SearchService {
            get {
                return ResourceManager.GetString("SearchService", resourceCulture);
            }
        }
        
        public static string SearchShops {
            get {
                return ResourceManager.GetString("SearchShops", resourceCulture);
            }
        }
        
        public static string Security {
            get {
                return ResourceManager.GetString("Security", resourceCulture);
            }
        }
        
        public static string SecurityQueuesText {
            get {
                return ResourceManager.GetString("SecurityQueuesText", resourceCulture);
            }
        }
        
        public static string SecurityWaitingTimesHeadline {
            get {
                return ResourceManager.GetString("SecurityWaitingTimesHeadline", resourceCulture);
            }
        }
        
        public static string SecurityWaitingTimeSingleHeadline {
            get {
                return ResourceManager.GetString("SecurityWaitingTimeSingleHeadline", resourceCulture);
            }
        }
        
        public static string SelectAirport {
            get {
                return ResourceManager.GetString("SelectAirport", resourceCulture);
            }
        }
        
        public static string SelectAirportArea {
            get {
                return ResourceManager.GetString("SelectAirportArea", resourceCulture);
            }
        }
        
        public static string SelectDateTime {
            get {
                return ResourceManager.GetString("SelectDateTime", resourceCulture);
            }
        }
        
        public static string SelectMeanOfTransportation {
            get {
                return ResourceManager.GetString("SelectMeanOfTransportation", resourceCulture);
            }
        }
        
        public static string SelectTerminal {
            get {
                return ResourceManager.GetString("SelectTerminal", resourceCulture);
            }
        }
        
        public static string SendEmailUsing {
            get {
                return ResourceManager.GetString("SendEmailUsing", resourceCulture);
            }
        }
        
        public static string ServerError {
            get {
                return ResourceManager.GetString("ServerError", resourceCulture);
            }
        }
        
        public static string Service {
            get {
                return ResourceManager.GetString("Service", resourceCulture);
            }
        }
        
        public static string SERVICE_FEATURE {
            get {
                return ResourceManager.GetString("SERVICE_FEATURE", resourceCulture);
            }
        }
        
        public static string ServiceAS {
            get {
                return ResourceManager.GetString("ServiceAS", resourceCulture);
            }
        }
        
        public static string ServiceBS {
            get {
                return ResourceManager.GetString("ServiceBS", resourceCulture);
            }
        }
        
        public static string SetTime {
            get {
                return ResourceManager.GetString("SetTime", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SettingsLanguage {
            get {
                return ResourceManager.GetString("SettingsLanguage", resourceCulture);
            }
        }
        
        public static string SettingsLinkDescription {
            get {
                return ResourceManager.GetString("SettingsLinkDescription", resourceCulture);
            }
        }
        
        public static string SettingsNotification {
            get {
                return ResourceManager.GetString("SettingsNotification", resourceCulture);
            }
        }
        
        public static string SettingsNotificationCustomerSurveys {
            get {
                return ResourceManager.GetString("SettingsNotificationCustomerSurveys", resourceCulture);
            }
        }
        
        public static string SettingsNotificationFlightInfo {
            get {
                return ResourceManager.GetString("SettingsNotificationFlightInfo", resourceCulture);
            }
        }
        
        public static string SettingsNotificationImportantInfo {
            get {
                return ResourceManager.GetString("SettingsNotificationImportantInfo", resourceCulture);
            }
        }
        
        public static string SettingsTheme {
            get {
                return ResourceManager.GetString("SettingsTheme", resourceCulture);
            }
        }
        
        public static string Shop {
            get {
                return ResourceManager.GetString("Shop", resourceCulture);
            }
        }
        
        public static string Shopping {
            get {
                return ResourceManager.GetString("Shopping", resourceCulture);
            }
        }
        
        public static string Shops {
            get {
                return ResourceManager.GetString("Shops", resourceCulture);
            }
        }
        
        public static string ShopsAS {
            get {
                return ResourceManager.GetString("ShopsAS", resourceCulture);
            }
        }
        
        public static string ShopsBS {
            get {
                return ResourceManager.GetString("ShopsBS", resourceCulture);
            }
        }
        
        public static string Show {
            get {
                return ResourceManager.GetString("Show", resourceCulture);
            }
        }
        
        public static string ShowHideFilter {
            get {
                return ResourceManager.GetString("ShowHideFilter", resourceCulture);
            }
        }
        
        public static string ShowingArrivalsFrom {
            get {
                return ResourceManager.GetString("ShowingArrivalsFrom", resourceCulture);
            }
        }
        
        public static string ShowingArrivalsUntil {
            get {
                return ResourceManager.GetString("ShowingArrivalsUntil", resourceCulture);
            }
        }
        
        public static string ShowingDeparturesFrom {
            get {
                return ResourceManager.GetString("ShowingDeparturesFrom", resourceCulture);
            }
        }
        
        public static string ShowingDeparturesUntil {
            get {
                return ResourceManager.GetString("ShowingDeparturesUntil", resourceCulture);
            }
        }
        
        public static string ShowingX {
            get {
                return ResourceManager.GetString("ShowingX", resourceCulture);
            }
        }
        
        public static string ShuttleBus {
            get {
                return ResourceManager.GetString("ShuttleBus", resourceCulture);
            }
        }
        
        public static string SingleFood {
            get {
                return ResourceManager.GetString("SingleFood", resourceCulture);
            }
        }
        
        public static string SINGLEFOOD_FEATURE {
            get {
                return ResourceManager.GetString("SINGLEFOOD_FEATURE", resourceCulture);
            }
        }
        
        public static string SingleShop {
            get {
                return ResourceManager.GetString("SingleShop", resourceCulture);
            }
        }
        
        public static string SINGLESHOP_FEATURE {
            get {
                return ResourceManager.GetString("SINGLESHOP_FEATURE", resourceCulture);
            }
        }
        
        public static string SkyCity {
            get {
                return ResourceManager.GetString("SkyCity", resourceCulture);
            }
        }
        
        public static string SlotAdviceButtonText {
            get {
                return ResourceManager.GetString("SlotAdviceButtonText", resourceCulture);
            }
        }
        
        public static string SlotAdviceHeading {
            get {
                return ResourceManager.GetString("SlotAdviceHeading", resourceCulture);
            }
        }
        
        public static string SlotAdviceSearchOtherFlight {
            get {
                return ResourceManager.GetString("SlotAdviceSearchOtherFlight", resourceCulture);
            }
        }
        
        public static string SlotAdviceSingleTimeFormat {
            get {
                return ResourceManager.GetString("SlotAdviceSingleTimeFormat", resourceCulture);
            }
        }
        
        public static string SlotAdviceSmallDescription {
            get {
                return ResourceManager.GetString("SlotAdviceSmallDescription", resourceCulture);
            }
        }
        
        public static string SpecialOffers {
            get {
                return ResourceManager.GetString("SpecialOffers", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string SubscribeToFlightButtonText {
            get {
                return ResourceManager.GetString("SubscribeToFlightButtonText", resourceCulture);
            }
        }
        
        public static string SurveyBody {
            get {
                return ResourceManager.GetString("SurveyBody", resourceCulture);
            }
        }
        
        public static string SurveyMessage {
            get {
                return ResourceManager.GetString("SurveyMessage", resourceCulture);
            }
        }
        
        public static string SurveyTitle {
            get {
                return ResourceManager.GetString("SurveyTitle", resourceCulture);
            }
        }
        
        public static string talsarioweb {
            get {
                return ResourceManager.GetString("talsarioweb", resourceCulture);
            }
        }
        
        public static string SwitchFromAndTo {
            get {
                return ResourceManager.GetString("SwitchFromAndTo", resourceCulture);
            }
        }
        
        public static string SwitchLocations {
            get {
                return ResourceManager.GetString("SwitchLocations", resourceCulture);
            }
        }
        
        public static string Taxi {
            get {
                return ResourceManager.GetString("Taxi", resourceCulture);
            }
        }
        
        public static string TAXI_FEATURE {
            get {
                return ResourceManager.GetString("TAXI_FEATURE", resourceCulture);
            }
        }
        
        public static string TerminalFilter {
            get {
                return ResourceManager.GetString("TerminalFilter", resourceCulture);
            }
        }
        
        public static string TerminalLabel {
            get {
                return ResourceManager.GetString("TerminalLabel", resourceCulture);
            }
        }
        
        public static string Thereafter {
            get {
                return ResourceManager.GetString("Thereafter", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimeToBagLabel {
            get {
                return ResourceManager.GetString("TimeToBagLabel", resourceCulture);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        public static string ToAndFrom {
            get {
                return ResourceManager.GetString("ToAndFrom", resourceCulture);
            }
        }
        
        public static string ToArlanda {
            get {
                return ResourceManager.GetString("ToArlanda", resourceCulture);
            }
        }
        
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        public static string Tomorrow {
            get {
                return ResourceManager.GetString("Tomorrow", resourceCulture);
            }
        }
        
        public static string ToStockholm {
            get {
                return ResourceManager.GetString("ToStockholm", resourceCulture);
            }
        }
        
        public static string Train {
            get {
                return ResourceManager.GetString("Train", resourceCulture);
            }
        }
        
        public static string TransportationImportantMessage {
            get {
                return ResourceManager.GetString("TransportationImportantMessage", resourceCulture);
            }
        }
        
        public static string TransportLabel {
            get {
                return ResourceManager.GetString("TransportLabel", resourceCulture);
            }
        }
        
        public static string TransportMode {
            get {
                return ResourceManager.GetString("TransportMode", resourceCulture);
            }
        }
        
        public static string TravelPlanner {
            get {
                return ResourceManager.GetString("TravelPlanner", resourceCulture);
            }
        }
        
        public static string TravelTime {
            get {
                return ResourceManager.GetString("TravelTime", resourceCulture);
            }
        }
        
        public static string TravelTimeBy {
            get {
                return ResourceManager.GetString("TravelTimeBy", resourceCulture);
            }
        }
        
        public static string TripDetails {
            get {
                return ResourceManager.GetString("TripDetails", resourceCulture);
            }
        }
        
        public static string Twitter {
            get {
                return ResourceManager.GetString("Twitter", resourceCulture);
            }
        }
        
        public static string UnableToLoadDataFromServer {
            get {
                return ResourceManager.GetString("UnableToLoadDataFromServer", resourceCulture);
            }
        }
        
        public static string UnSubscribeToFlightButtonText {
            get {
                return ResourceManager.GetString("UnSubscribeToFlightButtonText", resourceCulture);
            }
        }
        
        public static string Updated {
            get {
                return ResourceManager.GetString("Updated", resourceCulture);
            }
        }
        
        public static string Updating {
            get {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }
        
        public static string Via {
            get {
                return ResourceManager.GetString("Via", resourceCulture);
            }
        }
        
        public static string Vimeo {
            get {
                return ResourceManager.GetString("Vimeo", resourceCulture);
            }
        }
        
        public static string Visit {
            get {
                return ResourceManager.GetString("Visit", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string Weather {
            get {
                return ResourceManager.GetString("Weather", resourceCulture);
            }
        }
        
        public static string WebViewErrorMsg {
            get {
                return ResourceManager.GetString("WebViewErrorMsg", resourceCulture);
            }
        }
        
        public static string WelcomeTo {
            get {
                return ResourceManager.GetString("WelcomeTo", resourceCulture);
            }
        }
        
        public static string WriteReview {
            get {
                return ResourceManager.GetString("WriteReview", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string Yesterday {
            get {
                return ResourceManager.GetString("Yesterday", resourceCulture);
            }
        }
    }
}
