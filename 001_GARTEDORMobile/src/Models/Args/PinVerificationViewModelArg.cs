/*
 * Holds a view title and hint text plus optional success and failure callbacks, all set once by
 * the constructor.
 */
using System;

namespace GARTEDOR.Mobile.Models.Args
{
    public class PinVerificationViewModelArg
    {
        public string ViewTitle;
        public string Hint;
        public Action SuccessfulCallback;
        public Action UnsuccessfulCallback;

        /// <summary>
        /// Both callbacks default to null, so code invoking them must check first.
        /// </summary>
        public PinVerificationViewModelArg(
            string viewTitle, 
            string hint, 
            Action success = null, 
            Action fail = null)
        {
            ViewTitle = viewTitle;
            Hint = hint;
            SuccessfulCallback = success;
            UnsuccessfulCallback = fail;
        }
    }
}
