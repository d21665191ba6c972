using System;


namespace GARTEDOR.Mobile.Dialogs {
    /// <summary>
    /// OnConfirm gets true for the OK button and false for Cancel.
    /// </summary>
    public class ConfirmConfig {
        public ConfirmConfig() {
            this.OkText = "OK";
            this.CancelText = "Cancel";
        }


        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public Action<bool> OnConfirm { get; set; }
    }
}
