/*
 * Stacks an image above a centred label, with the stack centred vertically. Setting DataType
 * chooses the image, and Message reads and writes the label text directly rather than through a
 * bindable property.
 */
using GARTEDOR.Mobile.Resources;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls.ContentViews
{
    /// <summary>
    /// Placeholder for an empty list: the picture of its DataType above Message.
    /// </summary>
    public class EmptyDataContent : ContentView
    {
        public enum DataTypes
        {
            Trip
        }

        readonly Image image = new Image();
        readonly Label label = new Label { HorizontalTextAlignment = TextAlignment.Center };
        DataTypes dataType;

        public DataTypes DataType
        {
            get => dataType;
            set
            {
                dataType = value;
                // Trip is the only type with a picture; any other value clears the image.
                image.Source = value == DataTypes.Trip ? ImageResources.Empty_TripList : null;
            }
        }

        public string Message
        {
            get => label.Text;
            set => label.Text = value;
        }

        public EmptyDataContent()
        {
            Content = new StackLayout { VerticalOptions = LayoutOptions.Center, Children = { image, label } };
        }
    }
}
