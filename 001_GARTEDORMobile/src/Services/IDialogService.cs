using System;
using GARTEDOR.Mobile.Dialogs;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The device's dialogs. Each call returns at once; the answer comes through the callback of
    /// its config (the awaitable forms are the extensions in GARTEDOR.Mobile.Dialogs).
    /// </summary>
    public interface IDialogService
    {
        void ActionSheet(ActionSheetConfig config);
        void DecriptiveActionSheet(ActionSheetConfig config);
        void Alert(AlertConfig config);
        void Confirm(ConfirmConfig config);
        void Prompt(PromptConfig config);
        IProgressDialog Progress(ProgressConfig config);
        void ShowLoading(string title = "Loading");
        void HideLoading();
        void Toast(string message, int timeoutSeconds = 3, Action onClick = null);
    }
}
