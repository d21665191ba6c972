/*
 * Plain data for one home page menu entry: its text, image, the command to run and its type. The
 * auto-properties raise no change notification.
 */
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Models
{
    public class HomePageMenuItemModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public ImageSource ItemImage { get; set; }
        public ICommand ItemCommand { get; set; }
        public HomePageMenuItemType ItemType { get; set; }
    }
}
