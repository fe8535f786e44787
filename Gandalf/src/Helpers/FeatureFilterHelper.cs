/*
 * Decides from its NudgeKey whether a nudge item may be shown, using the hearing system currently
 * selected in the model. The reference to that system is set at construction and replaced each
 * time the model raises CurrentHearingSystemChanged. IsItemFeatured hides five specific keys: one
 * when a static checker flag is set, the others when a named feature is off in every standard
 * program. Every other key is shown.
 */
using CyveZo.App.Model;
using static CyveZo.App.Model.HearingInstrumentCheckerJSON;

namespace Gandalf.Helpers
{
    public class FeatureFilterHelper : IFeatureFilterHelper
    {
        readonly IHearingModel _model;

        private IHearingSystem HearingSystem;

        public FeatureFilterHelper(IHearingModel model)
        {
            _model = model;

            // Takes the current system at once, so checks work before any change event arrives.
            AttachToHearingSystem(_model.CurrentHearingSystem);

            _model.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;

        }

        ~FeatureFilterHelper()
        {
            _model.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
        }

        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            AttachToHearingSystem(newHearingSystem);
        }

        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            HearingSystem = newHearingSystem;
        }

        public bool IsItemFeatured(Gandalf.Nudging.NudgeInformation item)
        {
            // This key depends on static checker data, not on the current hearing system.
            if (item.NudgeKey == "NudgingFunctionalTip1Week10" && HearingInstrumentCheckerData.RSRDisabled)
            {
                return false;
            }

            // The && short-circuits, so the hearing system is queried only for the matching key.
            if (item.NudgeKey == "NudgingFunctionalTip1Week8" && !HearingSystem.IsFeatureEnabledForAnyStdFeaturesPrograms("Speech.Focus"))
            {
                return false;
            }

            if (item.NudgeKey == "NudgingFunctionalTip2Week8" && !HearingSystem.IsFeatureEnabledForAnyStdFeaturesPrograms("Pnr.Mode"))
            {
                return false;
            }

            // Uses the same feature as the Week8 Tip2 check, so both tips depend on Pnr.Mode.
            if (item.NudgeKey == "NudgingFunctionalTip1Week5" && !HearingSystem.IsFeatureEnabledForAnyStdFeaturesPrograms("Pnr.Mode"))
            {
                return false;
            }

            if (item.NudgeKey == "NudgingFunctionalTip1Week6" && !HearingSystem.IsFeatureEnabledForAnyStdFeaturesPrograms("WindNoiseReduction"))
            {
                return false;
            }

            return true;
        }
    }
}
