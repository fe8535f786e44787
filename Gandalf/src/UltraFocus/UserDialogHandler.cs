/*
 * Shows and dismisses a single-button notification dialog while tracking whether it is visible,
 * and starts the startup manager when its UltraFocusDialogRule matches. Its services are resolved
 * from the MvvmCross IoC container in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.ViewModels;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

using CyveZo.App.Model;

namespace Gandalf.UltraFocus
{
    public class UserDialogHandler : MvxViewModel
    {
        private MvxCommand _closeDialogCommand;
        private IProgramManager _programManager;
        private IHearingModel _hearingModel;
        private IStartupManager _startupManager;
        public bool DialogIsVisible { get; private set; }
        public UserDialogHandler()
        {
            // Resolving here means these services must already be registered before the handler is
            // constructed.
            this._programManager = Mvx.IoCProvider.Resolve<IProgramManager>();
            this._hearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            this._startupManager = Mvx.IoCProvider.Resolve<IStartupManager>();
        }
        public void ShowUserDialog()
        {
            // A new command is created on each call; its action dismisses the dialog through
            // DismissErrorDialog.
            this._closeDialogCommand = new MvxCommand(() => {
                DismissErrorDialog();
            });
            var defaultButton = DialogViewModelInitArguments.CreateDefaultButton(
                new StringsIds("ResponseOptionsOKCaption"),
                _closeDialogCommand,
                true);
            DialogViewModel.ShowDialog(
                new StringsIds("BeastOneHearingAidNotificationTitle"),
                new StringsIds("BeastOneHearingAidNotificationBody"),
                new List<DialogButtonViewModel> { defaultButton },
                UITestIDs.DialogBoxFavoriteDelete);
            // Set only after ShowDialog returns; DismissErrorDialog clears it again.
            DialogIsVisible = true;
        }

        public void DismissErrorDialog()
        {
            DialogViewModel.Close();
            DialogIsVisible = false;
        }

        public async Task CheckUFRule() 
        {
            // The rule is awaited first; Start runs only when it matches, and otherwise nothing
            // happens.
            if (await _startupManager.GetRule<UltraFocusDialogRule>().IsMatchAsync()) 
            {
                _startupManager.Start();
            }
        }
    }
}
