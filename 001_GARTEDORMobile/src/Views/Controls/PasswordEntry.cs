/*
 * An Entry subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    public class PasswordEntry : Entry
    {
        public PasswordEntry()
        {
        }
    }
}
