namespace Gandalf.Consent
{
    using CyveZo.App.Model;

    using Gandalf.ViewModels.Common;
    
    /// <summary>
    /// Viewmodel for a single step in the consent agreement process.
    /// </summary>
    public class ConsentWizardStepViewModel : WizardStepViewModel
    {
        private const string UnknownIconName = "progress_1";
        private const string AcceptedIconName = "icon_dot_check_box_xs";
        private const string DeclinedIconName = "icon_dot_denei_box_xs";

        public ConsentWizardStepViewModel(string icon) : base(icon)
        {
        }

        /// <summary>
        /// Updates the state for the given step visually
        /// </summary>
        public void UpdateStepState(ConsentStepState state)
        {
            // HideStep keeps the unknown icon and only changes the colour. Unknown values fall
            // back to the None look.
            switch (state)
            {
                case ConsentStepState.None:
                    Icon.IconName = UnknownIconName;
                    Icon.NormalColor = SharedThemeManager.LightTheme.Element;
                    break;
                case ConsentStepState.Denied:
                    Icon.IconName = DeclinedIconName;
                    Icon.NormalColor = SharedThemeManager.LightTheme.Brand;
                    break;
                case ConsentStepState.Accepted:
                    Icon.IconName = AcceptedIconName;
                    Icon.NormalColor = SharedThemeManager.LightTheme.Success;
                    break;
                case ConsentStepState.HideStep:
                    Icon.IconName = UnknownIconName;
                    Icon.NormalColor = SharedThemeManager.LightTheme.ElementDialog;
                    break;
                default:
                    Icon.IconName = UnknownIconName;
                    Icon.NormalColor = SharedThemeManager.LightTheme.Element;
                    break;
            }
       
        }
    }
}
