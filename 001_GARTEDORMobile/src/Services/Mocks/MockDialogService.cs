/*
 * Satisfies IDialogService without showing any UI: every method, from alerts and prompts to
 * loading indicators and toasts, throws NotSupportedException as soon as it is called.
 */
using System;
using GARTEDOR.Mobile.Dialogs;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockDialogService : IDialogService
    {
        public void ActionSheet(ActionSheetConfig config)
        {
            throw new NotSupportedException();
        }

        public void Alert(AlertConfig config)
        {
            throw new NotSupportedException();
        }

        public void Confirm(ConfirmConfig config)
        {
            throw new NotSupportedException();
        }

        public void DecriptiveActionSheet(ActionSheetConfig config)
        {
            throw new NotSupportedException();
        }

        public void HideLoading()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Progress throws before returning, so the caller never receives an IProgressDialog from
        /// this class.
        /// </summary>
        public IProgressDialog Progress(ProgressConfig config)
        {
            throw new NotSupportedException();
        }

        public void Prompt(PromptConfig config)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Callers still bind the default arguments, such as the title here or the three-second
        /// toast timeout, but they change nothing because the body throws.
        /// </summary>
        public void ShowLoading(string title = "Loading")
        {
            throw new NotSupportedException();
        }

        public void Toast(string message, int timeoutSeconds = 3, Action onClick = null)
        {
            throw new NotSupportedException();
        }
    }
}
