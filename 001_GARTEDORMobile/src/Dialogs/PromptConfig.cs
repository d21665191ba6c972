/*
 * Settings for a text prompt, with OK and Cancel as the default button texts. Each Set method
 * assigns one property and returns the same instance, so calls chain, for example new
 * PromptConfig().SetTitle(t).SetSecure(true). OnResult receives the PromptResult, and PromptAsync
 * overwrites it with its own callback.
 */
using System;


namespace GARTEDOR.Mobile.Dialogs {
    public class PromptConfig {
        public PromptConfig() {
            this.OkText = "OK";
            this.CancelText = "Cancel";
        }


        public string Title { get; set; }
        public string Message { get; set; }
        public Action<PromptResult> OnResult { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public string Placeholder { get; set; }
        public bool IsSecure { get; set; }


        public PromptConfig SetTitle(string title) {
            this.Title = title;
            return this;
        }


        public PromptConfig SetMessage(string message) {
            this.Message = message;
            return this;
        }


        public PromptConfig SetOkText(string text) {
            this.OkText = text;
            return this;
        }


        public PromptConfig SetCancelText(string cancelText) {
            this.CancelText = cancelText;
            return this;
        }


        public PromptConfig SetPlaceholder(string placeholder) {
            this.Placeholder = placeholder;
            return this;
        }


        public PromptConfig SetSecure(bool isSecure) {
            this.IsSecure = isSecure;
            return this;
        }
    }
}
