/*
 * Exposes named images as static properties, and each getter passes a slash-separated logical path
 * to PlatformImageSource.FromPlatformFile and returns the Lazy's Value. Because that cache holds
 * one Lazy per path, the first read of a property creates the ImageSource and later reads return
 * the same instance. On iOS and Android the path is flattened and lower-cased, so
 * "Big/Trip/Home.png" loads "big_trip_home.png", while on WinPhone it loads
 * "Assets/Big/Trip/Home.png".
 */
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Resources
{
    public static class ImageResources
    {
        /// <summary>
        /// A single-segment name only changes case on iOS and Android, giving "bar_logo.png".
        /// </summary>
        public static ImageSource Logo => PlatformImageSource.FromPlatformFile("bar_logo.png").Value;

        public static ImageSource Big_Trip => PlatformImageSource.FromPlatformFile("Big/Trip.png").Value;
        public static ImageSource Big_Trip_Home => PlatformImageSource.FromPlatformFile("Big/Trip/Home.png").Value;
        public static ImageSource Big_ExpenseReport => PlatformImageSource.FromPlatformFile("Big/ExpenseReport.png").Value;
        public static ImageSource Big_ScanReceipt => PlatformImageSource.FromPlatformFile("Big/Scan/Receipt.png").Value;
        public static ImageSource Big_AddExpenseReport => PlatformImageSource.FromPlatformFile("Big/Add/Expense/Report.png").Value;
        public static ImageSource Big_AddReceipt => PlatformImageSource.FromPlatformFile("Big/Add/Receipt.png").Value;

        public static ImageSource No_Network => PlatformImageSource.FromPlatformFile("No/Network.png").Value;
        /// <summary>
        /// This path is "White/Nonetwork.png", which becomes "white_nonetwork.png", and not
        /// "No/Network.png" like No_Network.
        /// </summary>
        public static ImageSource No_Network_White => PlatformImageSource.FromPlatformFile("White/Nonetwork.png").Value;
        public static ImageSource Warning => PlatformImageSource.FromPlatformFile("Warning.png").Value;

        public static ImageSource DefaultTrip => PlatformImageSource.FromPlatformFile("Default/Trip.png").Value;

        public static ImageSource Black_Pin => PlatformImageSource.FromPlatformFile("Circle/Black.png").Value;
        public static ImageSource Red_Pin => PlatformImageSource.FromPlatformFile("Circle/Red.png").Value;
        public static ImageSource Blue_Pin => PlatformImageSource.FromPlatformFile("Circle/Blue.png").Value;

        public static ImageSource Counter_Expense_Box => PlatformImageSource.FromPlatformFile("Counter/Expense/Box.png").Value;
        public static ImageSource Counter_Expense_Report => PlatformImageSource.FromPlatformFile("Counter/Report.png").Value;
        public static ImageSource Right_Arrow => PlatformImageSource.FromPlatformFile("Right/Arrow.png").Value;
        public static ImageSource Scan_Receipt_Tablet => PlatformImageSource.FromPlatformFile("Scan/Receipt/Tablet.png").Value;

        public static ImageSource Empty_TripList => PlatformImageSource.FromPlatformFile("Empty/Trip.png").Value;
        public static ImageSource Empty_Approval => PlatformImageSource.FromPlatformFile("Empty/Approval.png").Value;
        public static ImageSource Empty_ExpenseBox => PlatformImageSource.FromPlatformFile("Empty/Expensebox.png").Value;
        public static ImageSource Empty_Report => PlatformImageSource.FromPlatformFile("Empty/Report.png").Value;
    }
}
