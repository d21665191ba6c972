/*
 * Gathers the fixed strings, numbers and a few typed values that the mobile app shares:
 * configuration and stored-setting keys, REST endpoint templates, JSON property names, message
 * identifiers, JavaScript bridge snippets and UI values. The class holds no state and runs no
 * logic, so it needs no order of calls. Endpoint and script templates carry composite-format
 * placeholders such as {0} that must be filled before the text is used. Const values are compiled
 * into every assembly that reads them, so changing one means rebuilding those assemblies. The
 * static readonly fields are instead read at run time.
 */
using System;
using GARTEDOR.Mobile.Views;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Core
{
	public static class Constants
	{
		public const string APP_NAME = "GARTEDOR Mobile";
		public const string APP_Web_SCHEME = "https";
		public const string APP_SSO_SCHEME = "com.mykds";
		/// <summary>
		/// Each AppConfig value is the key a setting is looked up under, not the setting itself.
		/// </summary>
		public const string AppConfig_AccessUrl_Key = "Neo_AccessUrl";
		public const string AppConfig_ClientId_Key = "Neo_ClientId";
		public const string AppConfig_Optional_NameId_Key = "Neo_NameId";
		public const string AppConfig_Optional_AdvisedIDP_Key = "Neo_AdvisedIdp";

		/// <summary>
		/// All three begin with '&amp;', so they only fit after a URL that already has a query
		/// string. The relay-state key ends in '.', so whatever is appended directly after it
		/// extends that dotted name: appending X gives '&amp;relayState=handler.activateMobile.X'.
		/// </summary>
		public const string SSO_Mobile_OptionalNameId_Key = "&nameId=";
		public const string SSO_Mobile_OptionalAdvisedIdp_Key = "&advisedIdp=";
		public const string SSO_Mobile_RelayState_Key = "&relayState=handler.activateMobile.";

		/// <summary>
		/// This is the key of the managed app configuration dictionary that iOS supplies to apps
		/// under device management.
		/// </summary>
		public const string MDM_IOS_Configuration_Key = "com.apple.configuration.managed";
		/// <summary>
		/// iOS app group identifiers must begin with 'group.', and this value has to match the app
		/// group entitlement of every target that shares data through it.
		/// </summary>
		public const string AppConfig_AppGroup_Name = "group.com.gartedor.GARTEDORMobile";

		public const string AppLink_No_Compatible_Browser = "Device default browser cannot open the link";

		public const string CsrfVerificationTokenHeaderName = "X-Request-Verification-Token";


		/// <summary>
		/// The production URL is a bare host, while the play URL already includes a path. Anything
		/// appended to them therefore lands at different path depths on the two servers.
		/// </summary>
		public const string URL_PRODUCTION = "https://api.travelexpense.example";
		public const string URL_PLAY = "https://play.travelexpense.example/api/midmarket";

		public const string URI_SERVICE = "/1/Corporate.svc";
		public const string URL_LEGAL_STATIC_FILES = "https://neo.travelexpense.example/legal";

		public const string GARTEDORRestClient_CacheControl_HeaderKey = "Cache-Control";
		public const string GARTEDORRestClient_CacheControl_HeaderValue = "no-cache";

		public const string GARTEDORRestClient_Origin_HeaderKey = "GARTEDOR-Origin";
		public const string GARTEDORRestClient_Origin_Mobile_HeaderValue = "mobile";
		public const string GARTEDORRestClient_Origin_MobileExpense_HeaderValue = "mobile/expense";
		public const string GARTEDORRestClient_Origin_MobileTravel_HeaderValue = "mobile/travel";
		public const string CancellationToken_Cancelled_Message = "Cancelled";

		/// <summary>
		/// Service paths are relative and have no leading slash. Where a path holds {n}
		/// placeholders, string.Format throws FormatException if any index has no matching
		/// argument.
		/// </summary>
		public const string SVC_PING = "Ping";
		public const string SVC_ACTIVATION = "TokenAccessActivation";
		public const string SVC_CFRS = "Initialize/InitializationInfo";
		/// <summary>
		/// The OData $expand option asks the server to inline the listed related entities in the
		/// sign-in response, including the nested User/Currencies path.
		/// </summary>
		public const string SVC_SIGN_IN = "SignIn/Token?$expand=User,User/Currencies,User/ExpenseCategories,User/Countries";
		/// <summary>
		/// %7C is the percent-encoded '|', so TRIP_GDS_BOOKED and TRIP_GDS_SERVICED arrive as one
		/// statusesForTrip value. The filters are the same as those in SVC_SUPERVISION_TRIPS, which
		/// adds only the index range.
		/// </summary>
		public const string SVC_SUPERVISION_COUNT = "Supervisor/TripOverviewsCount?statusesForSupervision=SUPERVISION_REQUESTED&statusesForTrip=TRIP_GDS_BOOKED%7CTRIP_GDS_SERVICED&onlyTripsRequiringSupervisionFromUser=true&withTravelerFields=true&alsoGetTripsLinkedToSupervisedExpenseReports=false";
		/// <summary>
		/// {0} fills minIndex and {1} fills maxIndex. For example, formatting with 0 and 9 ends the
		/// query with '&amp;minIndex=0&amp;maxIndex=9'.
		/// </summary>
		public const string SVC_SUPERVISION_TRIPS = "Supervisor/TripOverviews?statusesForSupervision=SUPERVISION_REQUESTED&statusesForTrip=TRIP_GDS_BOOKED%7CTRIP_GDS_SERVICED&onlyTripsRequiringSupervisionFromUser=true&withTravelerFields=true&alsoGetTripsLinkedToSupervisedExpenseReports=false&minIndex={0}&maxIndex={1}";
		/// <summary>
		/// {0} is a whole resource path, not an id. $skip and $top are OData paging options, so
		/// {1}=10 and {2}=10 skip the first ten items and return at most ten. This reports variant
		/// also expands Lines, while the cash-advance template below does not.
		/// </summary>
		public const string SVC_SUPERVISION_REPORTS = "{0}?$expand=Lines&$skip={1}&$top={2}";
		public const string SVC_SUPERVISION_CASH_ADV = "{0}?$skip={1}&$top={2}";
		/// <summary>
		/// {3} and {4} are inserted as they are, so a multi-status list has to arrive already
		/// percent-encoded, like the %7C separator above.
		/// </summary>
		public const string SVC_TRIPS = "Users/{0}/TripOverviews?from={1}&to={2}&statusesForTrip={3}&statusesForSupervision={4}";
		/// <summary>
		/// Unlike the other paths, this one takes a base address in {0} ahead of Users, which moves
		/// the user id to {1}.
		/// </summary>
		public const string SVC_OCR_EXPENSELINE_UPLOAD = "{0}/Users/{1}/receiptsInfo";
		public const string SVC_EXPENSEBOX = "Users/{0}/expenseBoxes";
		public const string SVC_EXPENSELINEUPDATE = "Users/{0}/expenseBoxes/{1}";
		public const string SVC_EXPENSE_NATURES = "Users/{0}/ExpenseNatures";
		public const string SVC_EXPENSE_MOVE_TO_DELETEBOX = "Users/{0}/MoveExpense";
		public const string SVC_GET_EXCHANGE_RATES = "Users/{0}/exchangeRate?from={1}&to={2}&date={3}";
		public const string SVC_SETTINGS = "Users/{0}/Settings";
		public const string SVC_COUNTS = "Users/{0}/counters?supervision=true&trips=true&arrangedTrips=false&offline=true";
		/// <summary>
		/// string.Format writes a bool as 'True' or 'False' with a capital letter, so that is the
		/// form getDetails receives if {1} is given a bool.
		/// </summary>
		public const string SVC_REPORTS = "Users/{0}/expenseReports?getDetails={1}";
		public const string SVC_REPORT_DETAIL = "Users/{0}/expenseReports/{1}";
		public const string SVC_LOGGER_ERRORS = "logger/errors";
		public const string SVC_LOGGER_METRICS = "logger/metrics";

		/// <summary>
		/// The script defines the global mobility object only when it is undefined, so injecting it
		/// twice keeps the first object. Each method forwards to Native, passing its function name
		/// first and then its arguments. sendMessage instead passes the caller's own function name.
		/// The script never defines Native, so Native must exist in the page by the time any of
		/// these methods is called.
		/// </summary>
		public const string WEB_MOBILE_SCRIPT = "if (typeof(mobility) === 'undefined') { mobility = { forceBackToNative: function() { Native('forceBackToNative'); }, authenticationExpired: function() {Native('authenticationExpired');},openURL: function(url) {Native('openURL', url);},closeNeoModule: function(type) {Native('closeNeoModule', type);},sendMessage: function(functionName, args) {Native(functionName, args);}, requestFile: function(args) {Native('requestFile', args);}, abortUpload: function() {Native('abortUpload');}} }";
		/// <summary>
		/// These query fragments hold neither '?' nor '&amp;', so whoever appends them must add the
		/// separator. HideTravelTripHeader works the same way.
		/// </summary>
		public const string WEB_HDE_NAVIGATION_KEY = "isNavigationNative=true";
		public const string WEB_IS_MOBILE_APP_KEY = "isRunningFromMobileApplication=true";
		public const string WEB_SYNC_PNR_KEY = "syncPnr=true";
		/// <summary>
		/// Both values begin with '#/', so they are URL fragments. Browsers keep fragments on the
		/// client and never send them to the server.
		/// </summary>
		public const string WEB_CLAIMS = "#/claims";
		public const string WEB_EXPENSEBOXES = "#/expenseboxes";

		public const int CALENDAR_MONTHS_TO_CLEAR = 24;
		public const int CALEND_MONTHS_BEFORE = 12;
		public const int CALENDAR_MONTHS_AFTER = 3;
		public const int CALENDAR_HOUR_ROUNDING = 2;
		public const int WARNING_EXPIRATION_DAYS_COUNT = 3;
        public const int SUPERVISOR_PAGE_SIZE = 10;
		/// <summary>
		/// Manifest resource names use dots instead of slashes and begin with the default
		/// namespace. This name and the two svg names below must match the embedded resource names
		/// exactly.
		/// </summary>
		public const string CountriesJsonFileLocation = "GARTEDOR.Mobile.Resources.Countries.json";

		/// <summary>
		/// Each MSG_ value equals its constant's name, which keeps the identifiers unique as long
		/// as the names are. A new key that reused an existing value could not be told apart from
		/// it.
		/// </summary>
		public const string MSG_APP_SUSPENDING = "MSG_APP_SUSPENDING";
		public const string MSG_APP_RESUMING = "MSG_APP_RESUMING";
		public const string MSG_APP_PERFORM_RESET = "MSG_APP_PERFORM_RESET";
		public const string MSG_APP_NEEDS_MAIN_PAGE = "MSG_APP_NEEDS_MAIN_PAGE";
        public const string MSG_APP_NEEDS_STARTUP_SYNC = "MSG_APP_NEEDS_STARTUP_SYNC";
        public const string MSG_APP_NEEDS_TO_PERFORM_SYNC = "MSG_APP_NEEDS_TO_PERFORM_SYNC";
		public const string MSG_APP_NEEDS_LATEST_DATA_ON_LOGIN = "MSG_APP_NEEDS_LATEST_DATA_ON_LOGIN";
		public const string MSG_APP_MAINTENANCE = "MSG_APP_MAINTENANCE";
		public const string MSG_POP_TAB_TO_ROOT = "MSG_POP_TAB_TO_ROOT";
		public const string MSG_STOP_REFRESH = "MSG_STOP_REFRESH";
		public const string MSG_NEOWEBVIEW_LOAD_URL = "MSG_NEOWEBVIEW_LOAD_URL";
		public const string MSG_APP_NEEDS_NEW_NATURES = "MSG_APP_NEEDS_NEW_NATURES";
		public const string MSG_LOCATION_SELECTED = "MSG_LOCATION_SELECTED";
		public const string MSG_CURRENCY_SELECTED = "MSG_CURRENCY_SELECTED";
		public const string MSG_HIDE_TABBEDBAR = "MSG_HIDE_TABBEDBAR";
		public const string MSG_SHOW_TABBEDBAR = "MSG_SHOW_TABBEDBAR";
		public const string MSG_PENDING_ITEMS_CHANGED = "MSG_PENDING_ITEMS_CHANGED";
		public const string MSG_UPLOAD_REPORT_DETAILS = "MSG_UPLOAD_REPORT_DETAILS";
		/// <summary>
		/// Unlike the identifiers around it, this value is readable text and does not match its
		/// constant's name.
		/// </summary>
		public const string MSG_Module_Not_Implemented = "Module not implemented";
		public const string MSG_NOTIFY_INITIAL_LOAD_COMPLETE = "MSG_NOTIFY_INITIAL_LOAD_COMPLETE";
		public const string MSG_SSOTOKEN_RECEIVED = "MSG_SSOTOKEN_RECEIVED";
		public const string MSG_APP_SET_SSOTOKEN = "MSG_APP_SET_SSOTOKEN";
		public const string ResizeImage = "ResizeImage";
		public const string KCR_Key = "KCR_Key";
		/// <summary>
		/// These fields are static readonly rather than const because a TimeSpan cannot be a C#
		/// constant.
		/// </summary>
		public static readonly TimeSpan Activation_Expiration_Warning_Duration = TimeSpan.FromDays(30);
		public static readonly TimeSpan GEOLOCATOR_INTERVAL = TimeSpan.FromMinutes(15);

		/// <summary>
		/// The entries are exact Types, so a subclass of one of these views is a different Type and
		/// is not in the array. Listing them is the reason the Views namespace is imported at the
		/// top.
		/// </summary>
		public static readonly Type[] NoRotationViews = new Type[]
		{
			typeof(TermsAndConditionsView),
			typeof(QrActivationView),
			typeof(LoginView)
		};
		/// <summary>
		/// These two values differ from their constant names, unlike the MSG_APP_ identifiers
		/// above.
		/// </summary>
		public const string MSG_CROPPING = "CropPic";
		public const string MSG_TRYAGAIN_PIN = "TryAgain";

		public const string HomeTab = "HomeTab";
		public const string SearchTab = "SearchTab";
		public const string MyTripsTab = "MyTripsTab";
		public const string ApprovalTab = "ApprovalTab";
		public const string MyExpensesTab = "MyExpensesTab";

		/// <summary>
		/// The values are ISO 639-1 codes, with region-qualified tags such as en-GB and fr-CA next
		/// to the base languages. 'nb' means Norwegian Bokmål, not the generic 'no'.
		/// </summary>
		public const string EnglishLanguage = "en";
		public const string EnglishUkLanguage = "en-GB";
		public const string FrenchLanguage = "fr";
		public const string FrenchCaLanguage = "fr-CA";
		public const string ItalianLanguage = "it";
		public const string SpanishLanguage = "es";
		public const string GermanLanguage = "de";
		public const string PortugueseLanguage = "pt";
		public const string SweedishLanguage = "sv";
		public const string DanishLanguage = "da";
		public const string FinnishLanguage = "fi";
		public const string DutchLanguage = "nl";
		public const string NorwegianLanguage = "nb";

		/// <summary>
		/// Each color is a #RRGGBB hex string, a form that Xamarin.Forms Color.FromHex accepts.
		/// </summary>
		public const string BlueColor = "#43bbea";
		public const string OrangeColor = "#ff9500";
		public const string GreenColor = "#00825F";
		public const string RedColor = "#CF0000";

		#region Response Parsing
		/// <summary>
		/// JSON property names are exact strings. Most are camelCase, the exl_ names use
		/// snake_case, and the Kcr and OCR country keys start with a capital letter.
		/// </summary>
		public const string Json_Report_IsActive = "isActive";
		public const string Json_Report_ReportStatus = "reportStatus";
		public const string Json_Report_Id = "id";
		public const string Json_Report_Name = "name";
		public const string Json_Report_Provider = "provider";
		public const string Json_Report_StartDate = "startDate";
		public const string Json_Report_EndDate = "endDate";
		public const string Json_Report_Reason = "reason";
		public const string Json_Report_CashAdvance = "cashAdvance";
		public const string Json_Report_AuthorizedAmount = "authorizedAmount";
		public const string Json_Report_MaximumAuthorizableAmount = "maximumAuthorizableAmount";
		public const string Json_Report_reportedAmount = "reportedAmount";
		public const string Json_Report_CompanyPaidAmount = "companyPaidAmount";
		public const string Json_Report_PersonalAmount = "personalAmount";
		public const string Json_Report_ReimbursedAmount = "reimbursedAmount";
		public const string Json_Report_BusinessAmount = "businessAmount";
		public const string Json_Report_Currency = "currency";
		public const string Json_Report_AccountingStatus = "accountingStatus";
		public const string Json_Report_SupervisionStatus = "supervisionStatus";
		public const string Json_Report_IsCompliant = "isCompliant";
		public const string Json_Report_UpdateDate = "updateDate";
		public const string Json_Report_Distribution = "distribution";
		public const string Json_Report_ImageReceiptsUrl = "imageReceiptsUrl";
		public const string Json_Report_ReimbursementMethod = "reimbursementMethod";
		public const string Json_Report_matchedAuditRules = "matchedAuditRules";

		public const string Json_Report_ExpenseLines = "expenseLines";

		public const string Json_Inbox = "inbox";

		/// <summary>
		/// Several constants share a value: Json_Id, Json_Report_Id and Json_NatureId are all 'id',
		/// and Json_Report_Currency equals Json_ItineraryCurrency. Because each is a separate
		/// constant, editing one leaves the others unchanged.
		/// </summary>
		public const string Json_Id = "id";
		public const string Json_Type = "type";
		public const string Json_CreationType = "creationType";
		public const string Json_Date = "exl_date";
		public const string Json_StartDate = "exl_start_date";
		public const string Json_Vendor = "exl_vendor";
		public const string Json_Reason = "exl_reason";
		public const string Json_ReportedAmount = "exl_reported_amount";
		public const string Json_Currency = "exl_currency";
		public const string Json_ReferenceCurrency = "referenceCurrency";
		public const string Json_ItineraryCode = "exl_itinerary_code";
		public const string Json_CountryCode = "countryCode";
		public const string Json_ItineraryCurrency = "currency";
		public const string Json_IsReceiptProvided = "exl_is_receipt_provided";
		public const string Json_HasReceipt = "hasReceipt";
		public const string Json_ImageUrl = "imageUrl";
		public const string Json_ImageCode = "imageCode";
		public const string Json_FileType = "fileType";

		public const string Json_HasVat = "hasVat";
		public const string Json_Title = "title";
		public const string Json_FirstName = "firstName";
		public const string Json_LastName = "lastName";
		public const string Json_Language = "language";

		public const string Json_ExpenseTypeId = "expenseTypeId";
		public const string Json_Quantity = "exl_quantity";
		public const string Json_ExchangeRate = "exl_exchange_rate";
		public const string Json_Value = "value";
		public const string Json_PassThroughData = "passThroughData";
		public const string Json_EndDate = "exl_end_date";

		public const string Json_OCR_Data = "data";
		public const string Json_OCR_Error = "error";
		/// <summary>
		/// This differs from Json_CountryCode only by the capital C, and an ordinal comparison
		/// treats the two as different keys.
		/// </summary>
		public const string Json_OCR_CountryCode = "CountryCode";

		public const string Json_KcrExpenseTypeId = "ExpenseTypeId";
		public const string Json_KcrCountryCode = "CountryCode";
		public const string Json_KcrReportedPrice = "ReportedPrice";
		public const string Json_KcrAmount = "Amount";
		public const string Json_KcrCurrencyCode = "CurrencyCode";
		public const string Json_KcrCurrency = "Currency";
		public const string Json_KcrDate = "Date";
		public const string Json_KcrQuantity = "Quantity";
		public const string Json_KcrVendor = "Vendor";
		public const string Json_KcrReceipt = "Receipt";
		public const string Json_KcrContent = "Content";

		public const string Json_NatureId = "id";
		public const string Json_NatureName = "name";
		public const string Json_Nature_IconName = "iconName";
		public const string Json_Nature_IconIdentifier = "iconIdentifier";
		public const string Json_Nature_IsFavorite = "isFavorite";
		public const string Json_Nature_Category = "category";
		public const string Json_Nature_Schema = "schema";

		public const string Json_Nature_IsAvailableForUser = "isAvailableForUser";
		public const string Json_Nature_AvailableAsParent = "availableAsParent";
		public const string Json_Nature_BusinessType = "businessType";

		public const string Json_Nature_ReportedAmount = "exl_reported_amount";
		public const string Json_Nature_ReportedAmount_Readonly = "readonly";

		public const string Unrecognized_ExpenseNature_File_Ending = "unknown_red";
		public const int UserSetting_ExpenseNature_Max_Interval = 72;

		/// <summary>
		/// Each value is a storage key. Renaming one leaves any data saved under the old name
		/// unreachable through the new key.
		/// </summary>
		public const string UserSettings_CookieStorage = "CookieStorage";
		public const string UserSettings_LastCookieRefreshDate = "LastCookieRefreshDate";
		public const string UserSettings_Password = "Password";
		public const string UserSettings_PasswordHash = "PasswordHash";
		public const string UserSettings_Pin = "Pin";
		public const string UserSettings_PinHash = "PinHash";
		public const string UserSettings_ActivationToken = "ActivationToken";
		public const string UserSettings_ActivationState = "ActivationState";
		public const string UserSettings_UserSettings = "UserSettings";
		public const string UserSettings_SettingsVersion = "SettingsVersion";
		public const string UserSettings_ClientID = "ClientID";
		public const string UserSettings_SyncState = "SyncState";
		public const string UserSettings_WrongPasswordTries = "WrongPasswordTries";
		public const string UserSettings_LastExpenseNatureDate = "LastExpenseNatureDate";
		public const string UserSettings_EnableBiometrics = "EnableBiometrics";
		public const string UserSettings_UsesSSO = "UsesSSO";
		public const string UserSettings_SkipDematHint = "SkipDematHint";
		public const string UserSettings_GUID = "GUID";
		public const string UserSettings_PinStartPadding = "gartedor";
		public const string UserSettings_PinEndPadding = "neo";

		public const string Json_Settings_UserPermissions = "userPermissions";
		public const string Json_Settings_UserCanDeleteImportedLine = "allowToDeleteImportedExpenseLines";
		public const string Json_Settings_UserCanDeleteImportedRefundLine = "allowToDeleteImportedRefundLines";
		public const string Json_Settings_UserCanUseOCR = "isOcrEnabled";
		public const string Json_Settings_UserAnalyticsConfig_Enabled = "analyticsEnabled";
		public const string Json_Settings_UserAnalyticsConfig_Key = "analyticsKey";
		public const string Json_Settings_UserDematerializationSpecificProcess_Key = "dematerializationSpecificProcess";

		public const string DeleteMenuItem = "DeleteMenuItem";
		public const string FaceIDSvgLocation = "GARTEDOR.Mobile.Views.Images.FaceID.svg";
		public const string TouchIDSvgLocation = "GARTEDOR.Mobile.Views.Images.TouchID.svg";

		#endregion
		#region JavaScript
		/// <summary>
		/// {0} is placed inside a single-quoted JavaScript string, so a single quote in the URL
		/// would end that literal early.
		/// </summary>
		public const string JS_ChangeUrl_Method = "location.assign('{0}');";

		/// <summary>
		/// These keys are the names the mobility script passes to Native as its first argument, and
		/// each must match the script text exactly. print has no counterpart in that script.
		/// </summary>
		public const string JS_Print_Method_key = "print";
		public const string JS_AuthenticationExpired_Method_key = "authenticationExpired";
		public const string JS_OpenUrl_Method_key = "openURL";
		public const string JS_closeNeoModule_Method_key = "closeNeoModule";
		public const string JS_ForceBackToNative_Method_key = "forceBackToNative";
		public const string JS_AbortUpload_Method_key = "abortUpload";
		public const string JS_RequestFile_Method_key = "requestFile";
		/// <summary>
		/// Completed and Error are bare function names that still need an argument list appended.
		/// Canceled already ends in '()' and can be evaluated as it is.
		/// </summary>
		public const string JS_RequestFileCompleted_Method = "mobility.requestFileCompleted";
		public const string JS_RequestFileCanceled_Method = "mobility.requestFileCanceled()";
		public const string JS_RequestFileError_Method = "mobility.requestFileError";

		#endregion

		#region DeepLinks
		public const string SSO_MobileActivation_Scheme_Identifier = "activateMobile";
		public const string SSO_MobileActivation_Token_Identifier = "token";
		public const string SSO_MobileActivation_Error_Identifier = "error";
		/// <summary>
		/// Each entry begins with 'RelayState=' and a capital R, unlike 'relayState' in
		/// SSO_Mobile_RelayState_Key. A case-sensitive comparison does not match the two spellings.
		/// </summary>
		public static readonly string[] SupportedApplinks = new string[] { "RelayState=home.expenseReport", "RelayState=home.expenseReportApproval", "RelayState=home.travelerTripView", "RelayState=home.approverTripView" };
		#endregion
		public const string SSO_Default_AppPin = "000000";
		public const string SelectedTabColor = "#006FCF";
		public const string UnselectedTabColor = "#3c4b55";

		/// <summary>
		/// com.adobe.pdf is Apple's uniform type identifier for PDF, and application/pdf is the
		/// MIME type used on Android.
		/// </summary>
		public const string PDF_IOS_Key = "com.adobe.pdf";
		public const string PDF_Droid_Key = "application/pdf";

		public const string HideTravelTripHeader = "hideSavedTripHeader=true";

		#region Firebase
		public const string Firebase_Event_Type_Key = "eventType";
		public const string Firebase_CC_Import_Transaction_Count_Key = "ccImportTransactionCount";
		public const string Firebase_CC_Import_Transaction_Report_Key = "ccImportTransactionReport";
		public const string Firebase_CC_Import_Target_Key = "ccImportTarget";
		public const string CC_Import_Target_Boxes = "boxes";
		public const string CC_Import_Target_Report = "report";
		public const string CC_Import_Target_Mixed = "mixed";
		/// <summary>
		/// On Android 8 and later, notifications are posted to a channel by its id. The channel
		/// name and description are the texts users see in the system settings for that channel.
		/// </summary>
		public const string Firebase_Android_channelId = "FirebaseNotificationChannelID";
		public const string Firebase_Android_channelName = "FCM Notifications";
		public const string Firebase_Android_channelDescription = "Description";
		public const string Firebase_iOS_Key_BadgeCounter = "badgeCounter";
		#endregion
		public const string Counter_Over_99 = "99+";

		public const int SEND_ERROR_METRICS_DELAY = 300000;

		public const string NeoUI_Cities_Images_Path = "/home/images/cities/";
		public const string NeoUI_Cities_Description_file = "images.json";
		public const string GetNeoUIPath_Regex_Pattern = "type=\"text/javascript\" src=\"(.*_\\d+\\.\\d+\\.\\d+\\.0)/expense/scripts/app.js";

		public const int Default_Homepage_Trip_Item_Height = 215;
		public const int Default_Homepage_Trip_Item_Width_Tablet = 330;
		public const int Default_Homepage_Trip_Empty_Small_Height = 100;
		public const int Default_Homepage_Trip_Empty_Large_Height = 190;
	}
}
