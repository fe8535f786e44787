using CyveZo.App.Model;
namespace CyveZo.App.Model.Consent
{
    /// <summary>
    /// One checkbox (step) of a consent document: a service the user agrees to or declines.
    /// </summary>
    public class ConsentCheckboxInfo
    {
        public string Id { get; set; }

        public int StepIndex { get; set; }

        public string Title { get; set; }

        public string ContentHtml { get; set; }

        /// <summary>
        /// What the checkbox agrees to: the mandatory terms, the cloud services or analytics.
        /// </summary>
        public ConsentCheckboxType Type { get; set; } = ConsentCheckboxType.Services;

        /// <summary>
        /// A required checkbox must be accepted for the consent to be given.
        /// </summary>
        public bool IsRequired { get; set; }

        public bool IsChecked { get; set; }

        public ConsentStepState StepState { get; set; } = ConsentStepState.NotYetSelected;

        public bool Value
        {
            get => IsChecked;
            set => IsChecked = value;
        }
    }
}
