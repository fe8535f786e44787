/*
 * Provides the base view models for fit photo screens. A shared base ties every screen to the fit
 * photo manager, a generic variant stores a navigation parameter, and a root view model only holds
 * the manager. On Initialize, each screen registers itself as current with the manager's flow
 * navigation manager. The navigation bar's right button becomes a close request for the whole
 * flow.
 */
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.Managers.FlowNavigationManager;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.FindMyHearingAid;
using Gandalf.ViewModels.InternetConnection.Alert;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace Gandalf.FitPic.ViewModels
{
    public abstract class BaseFitPicViewModel : BaseStandardViewModel, FenreVioPicView, IFlowNavigationViewModel
    {
        public FenreVioPicManager FitPicManager { get; }

        protected BaseFitPicViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager) : base(navigationService)
        {
            FitPicManager = fitPicManager ?? throw new ArgumentNullException(nameof(fitPicManager));
        }

        public virtual void WillUnload()
        {

        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Requires the flow to have been started, since FlowNavigationManager is assigned in
            // the manager's Start.
            FitPicManager.FlowNavigationManager.RegisterViewModelAsCurrent(this);

            NavigationBarTitleLabel.Text = new StringsIds("FitPicPersonalFitPicMenuItemTitle");
        }

        protected override LabelViewModel CreateTitle(StringsIds text, FontStyle fontStyle)
        {
            return base.CreateTitle(text, SharedThemeManager.LightTheme.FontStyles.FitPicTitle);
        }

        protected override LabelViewModel CreateDescription(StringsIds text, FontStyle fontStyle)
        {
            return base.CreateDescription(text, SharedThemeManager.LightTheme.FontStyles.FitPicRegularText);
        }

        protected override Task DoRightNavigationBarCommand()
        {
            // Raising the close event reaches the manager's close handler, which detaches it and
            // finalizes the flow navigation manager. The task completes here without waiting for
            // that.
            FitPicManager.FlowNavigationEvents.RaiseDidSelectCloseFitPicFlow();
            return Task.CompletedTask;
        }
    }

    public class BaseFitPicViewModel<TParameter> : BaseFitPicViewModel, IMvxViewModel<TParameter>
    {
        public BaseFitPicViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager) : base(navigationService, fitPicManager)
        {
        }

        public virtual TParameter Parameter { get; set; }

        /// <summary>
        /// Prepare only stores the parameter; subclasses read it through Parameter.
        /// </summary>
        public virtual void Prepare(TParameter parameter)
        {
            Parameter = parameter;
        }
    }

    public class FitPicRootViewModel : MvxViewModel
    {
        public FitPicRootViewModel(FenreVioPicManager fitPicManager)
        {
            FitPicManager = fitPicManager ?? throw new ArgumentNullException(nameof(fitPicManager));
        }

        public FenreVioPicManager FitPicManager { get; }
    }
}
