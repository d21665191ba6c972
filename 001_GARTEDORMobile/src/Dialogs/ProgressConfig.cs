/*
 * Settings for a progress dialog; by default it shows at once, titled Loading, with Cancel text,
 * and is indeterminate unless IsDeterministic is set.
 */
using System;


namespace GARTEDOR.Mobile.Dialogs {
    public class ProgressConfig {
        public ProgressConfig() {
            this.AutoShow = true;
            this.Title = "Loading";
            this.CancelText = "Cancel";
        }


        public bool AutoShow { get; set; }
        public string Title { get; set; }
        public bool IsDeterministic { get; set; }
        public string CancelText { get; set; }
        public Action OnCancel { get; set; }
    }
}
