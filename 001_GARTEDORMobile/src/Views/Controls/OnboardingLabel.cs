namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Onboarding text limited to Lines lines.
    /// </summary>
    public class OnboardingLabel : FontLabel
    {
        public int Lines
        {
            get => MaxLines;
            set => MaxLines = value;
        }
    }
}
