/*
 * Carries a prompt's outcome: the Ok flag and the entered Text.
 */
namespace GARTEDOR.Mobile.Dialogs {
    public class PromptResult {
		public bool Ok { get; set; }
		public string Text { get; set; }
	}
}
