/*
 * Drives the app-deprecation prompt. Whether the app is deprecated, and which dialog model
 * applies, are read from the static brand data in CommonCheckerJSON, so that data must be loaded
 * first. ShowDialog builds the model, shows a two-button dialog and completes when its close
 * callback runs. The confirm button resets the app's start flow and then hands the model to the
 * subclass's OpenStoreLink. HandleNotification only resets the cooldown of the startup manager's
 * deprecation rule.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gandalf.AppDeprecation.Specializations;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.Managers.StartupManager.Rules;
using Persistence;
using Gandalf.Brands;
using Gandalf.ViewModels;
using MvvmCross;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.XPlatform.Logging;

namespace Gandalf.AppDeprecation
{
    public abstract  class AppDeprecated
    {
        protected readonly IStartupManager _startupManager;
        protected readonly IPersistenceManager _persistenceManager;
        private readonly IConnectionManager _connectionManager;
        private readonly IHearingModel _hearingModel;

        /// <summary>
        /// Each dependency is required: a null one throws ArgumentNullException here, at
        /// construction, rather than later when a button is pressed.
        /// </summary>
        public AppDeprecated(IConnectionManager connectionManager, IStartupManager startupManager, IHearingModel hearingModel, IPersistenceManager persistenceManager)
        {
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _startupManager = startupManager ?? throw new ArgumentNullException(nameof(startupManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
        }
        
        public bool IsDeprecated()
        {
            return CommonCheckerJSON.CommonBrandData.IsAppDeprecated;
        }

        public AppDeprecationModel GetDeprecationModel()
        {
            // An unknown or null name leaves the default enum value, which falls to the generic
            // model unless that default is ElvoTor.
            Enum.TryParse(CommonCheckerJSON.CommonBrandData.OptionalAppIsDeprecatedSpecializationName, out AppDeprecationSpecialization specialization);

            AppDeprecationModel model;
            switch (specialization)
            {
                case AppDeprecationSpecialization.ElvoTor:
                    // IoCConstruct builds the type through the MvvmCross container, which supplies
                    // constructor arguments such as the specialization's hearing model.
                    model = Mvx.IoCProvider.IoCConstruct<ElvoTorAppDeprecatedSpecialization>();
                    break;
                default:
                    model = Mvx.IoCProvider.IoCConstruct<AppDeprecationModel>();
                    break;
            }
            
            return model;
        }
        
        public async Task ShowDialog()
        {
            var appDeprecationModel = GetDeprecationModel();

           // The dialog call does not wait for the user. This source is therefore completed from
           // the close callback and awaited below, so ShowDialog's task ends only once that
           // callback runs.
           var tcs = new TaskCompletionSource<bool>();

            var buttons = CreateDialogButtons(appDeprecationModel);

            DialogViewModel.ShowDialog(new StringsIds(null, appDeprecationModel.DialogTitle), 
                new StringsIds((string)null, appDeprecationModel.DialogContent),
                buttons, 
                float.NaN, DialogPlacement.NotSet, null,
                false, o =>
                {
                    tcs.SetResult(true);
                }
                , orientation:GNOrientation.Vertical);
          
           await tcs.Task;
        }

        /// <summary>
        /// This is an iterator, so the commands are created when the dialog enumerates the buttons.
        /// Both buttons close the dialog; only the confirm button carries a command.
        /// </summary>
        private IEnumerable<DialogButtonViewModel> CreateDialogButtons(AppDeprecationModel appDeprecationModel)
        {
            var mxvCommand = new MvvmCross.Commands.MvxCommand(() => FollowLink(appDeprecationModel));
            
            yield return DialogViewModelInitArguments.CreateBoldButton(new StringsIds(null, appDeprecationModel.DialogOkButton), mxvCommand, isCloseButton:true);
            yield return DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, appDeprecationModel.DialogCancelButton), null, isCloseButton:true);
        }

        private void FollowLink(AppDeprecationModel appDeprecationModel)
        {
            ReturnToHomeScreenUsingLudicrousLogic();
            OpenStoreLink(appDeprecationModel);
        }

        protected abstract void OpenStoreLink(AppDeprecationModel appDeprecationModel);

        /// <summary>
        /// Forgets the current system without the flag passed as true, turns demo mode off and
        /// restarts the startup manager before the store link is opened.
        /// </summary>
        private void ReturnToHomeScreenUsingLudicrousLogic()
        {
            _connectionManager.ForgetSystem(false);
            _hearingModel.DemoMode = false;
            _startupManager.Start();
        }
        
        public void HandleNotification()
        {
            // Resets the deprecation rule's cooldown and passes it the persistence manager to use.
            var appDeprecationRule = _startupManager.GetRule<AppDeprecationRule>();
            appDeprecationRule.ResetCooldown(_persistenceManager);
        }
    }
}
