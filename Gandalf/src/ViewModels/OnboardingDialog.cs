/*
 * Shows a welcome dialog that offers a quick tour and reports which button the user picked.
 * Execute builds two buttons, each bound to its own handler. Pressing one sends the choice to the
 * tracker and then raises OnCompletion with true for yes or false for no.
 */
using System;
using Gandalf.Classes;
using Gandalf.Managers.StartupManager.Rules;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels
{
    public class OnboardingDialog : MvxViewModel, IRuleCompletion<bool>, IRuleShowDialog<bool>
    {
        private readonly Persistence.IPersistenceManager _persistenceManager;
        private readonly ITracker _tracker;

        public OnboardingDialog(
            Persistence.IPersistenceManager persistenceManager,
            ITracker tracker)
        {
            _persistenceManager = persistenceManager;
            _tracker = tracker;
        }

        public event EventHandler<bool> OnCompletion;

        public void Execute()
        {
            var yesPleaseButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("NudgingIntro1YesButton"), new MvxCommand(OnBoardingYesPlease), true);
            var noThanksButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConsentPopupButtonNoThanks"), new MvxCommand(OnBoardingNoThanks), true);

            // The buttons are passed with "no thanks" first, so that order reaches the dialog.
            DialogViewModel.ShowDialog(new StringsIds("WelcomeTitle"), new StringsIds("HelpOnboardingScreenBodyShort"), new[] { noThanksButton, yesPleaseButton }, UITestIDs.DialogBoxAppQuickTour);
        }

        private void OnBoardingNoThanks()
        {
            // The choice is tracked before OnCompletion fires, so it is recorded even if a
            // listener throws.
            _tracker.GuidingTipsEvent().ReceiveOnBoarding(false);
            // Without subscribers, the null-conditional call raises nothing.
            OnCompletion?.Invoke(this, false);
        }

        private void OnBoardingYesPlease()
        {
            _tracker.GuidingTipsEvent().ReceiveOnBoarding(true);
            OnCompletion?.Invoke(this, true);
        }
    }
}
