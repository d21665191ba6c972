/*
 * One onboarding step, optionally with nested SubData steps of the same type. Title and
 * Description default to empty strings, while FileName and SubData default to null.
 */
using GARTEDOR.Mobile.Core;
using System.Collections.Generic;

namespace GARTEDOR.Mobile.Models
{
    public class OnboardingModel
    {
        public Onboardings Onboarding { get; set; }

        public string Title { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string FileName { get; set; }

        public List<OnboardingModel> SubData { get; set; }
    }
}
