/*
 * Bundles a ShowBack flag and a NeoWebType value, both assigned by the constructor into public
 * fields.
 */
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Models.Args
{
    public class NeoWebViewModelArg
    {
        public bool             ShowBack;
        public NeoWebType       NeoType;

        public NeoWebViewModelArg(bool showBack, NeoWebType neoType)
        {
            ShowBack = showBack;
            NeoType = neoType;
        }
    }
}
