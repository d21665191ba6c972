using System;
using System.Collections.Generic;


namespace GARTEDOR.Mobile.Dialogs {
    public class ActionSheetConfig {
        public string Title { get; set; }
        public List<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
    }


    /// <summary>
    /// One choice of an action sheet: its label and what choosing it does.
    /// </summary>
    public class ActionSheetOption {
        public ActionSheetOption(string text, Action action = null) {
            this.Text = text;
            this.Action = action;
        }


        public string Text { get; }
        public Action Action { get; }
    }
}
