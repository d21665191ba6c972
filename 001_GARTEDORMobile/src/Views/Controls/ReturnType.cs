/*
 * Five ReturnType values, Go, Next, Done, Send and Search, numbered 0 to 4.
 */
namespace GARTEDOR.Mobile.Views.Controls
{
    public enum ReturnType
    {
        Go,
        Next,
        Done,
        Send,
        Search
    }
}
