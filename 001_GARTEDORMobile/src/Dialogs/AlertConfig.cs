using System;


namespace GARTEDOR.Mobile.Dialogs {
    /// <summary>
    /// Only the OK label has a default. OnOk runs when the alert is dismissed.
    /// </summary>
    public class AlertConfig {
        public AlertConfig() {
            this.OkText = "OK";
        }


        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public Action OnOk { get; set; }


        /// <summary>
        /// Returns this same instance so calls can chain.
        /// </summary>
        public AlertConfig SetMessage(string message) {
            this.Message = message;
            return this;
        }
    }
}
