namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// These are paths to embedded resources holding the canned server responses used in demo mode.
    /// </summary>
    public static class DemoConstants
    {

		/// <summary>
		/// This is a manifest resource name, not a file path. It ends in "." so a file name can be
		/// appended directly, for example "GARTEDOR.Mobile.Resources.DemoJSON.SignIn.json".
		/// </summary>
		private const string DemoResourceFolder = "GARTEDOR.Mobile.Resources.DemoJSON.";
		private const string JsonFileEnding = ".json";
        
		/// <summary>
		/// These are static fields, not constants, so they are built when the class is first used.
		/// The JSON files must be embedded under exactly these names or lookups will fail.
		/// </summary>
		public static string TokenAccessActivationJsonFile = DemoResourceFolder + "TokenAccessActivation" + JsonFileEnding;
		public static string SignInJsonFile = DemoResourceFolder + "SignIn" + JsonFileEnding;
		public static string InitializationInfoJsonFile = DemoResourceFolder + "InitializationInfo" + JsonFileEnding;
		public static string UICustomizationFile = DemoResourceFolder + "UICustomization" + JsonFileEnding;
		public static string UserSettingsFile = DemoResourceFolder + "UserSettings" + JsonFileEnding;
		public static string TripsFile = DemoResourceFolder + "Trips" + JsonFileEnding;
		public static string ReportsFile = DemoResourceFolder + "Reports" + JsonFileEnding;
		public static string ExpensesFile = DemoResourceFolder + "Expenses" + JsonFileEnding;
		public static string ExpenseNaturesFile = DemoResourceFolder + "ExpenseNatures" + JsonFileEnding;
	}
}
