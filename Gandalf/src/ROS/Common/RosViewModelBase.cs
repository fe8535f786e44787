/*
 * A page view model base that passes on DemoMode changes of the shared hearing model as an
 * IsInDemoModeChanged event. The constructor subscribes to the singleton's PropertyChanged,
 * ViewDisappeared unsubscribes, and ViewAppearing subscribes again; changes to any other property
 * are ignored.
 */
using System;
using System.ComponentModel;
using MvvmCross;
using MvvmCross.Navigation;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;

namespace Gandalf.ROS.Common
{
    public abstract class RosViewModelBase<TParameter> : RfxPageViewModel<TParameter> where TParameter : class, new()
    {
        private IHearingModel _hearingModel;

        public event EventHandler IsInDemoModeChanged;

        private void OnIsInDemoModeChanged()
        {
            IsInDemoModeChanged.Raise(this, EventArgs.Empty);
        }

        protected string RftId { get; set; }

        protected RosViewModelBase(IMvxNavigationService navigationService) : base(navigationService)
        {
            _hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            _hearingModel.PropertyChanged += HearingModel_PropertyChanged;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Removing before adding keeps a single subscription when ViewAppearing follows the
            // constructor's subscription, so the event fires once per change rather than twice.
            _hearingModel.PropertyChanged -= HearingModel_PropertyChanged;
            _hearingModel.PropertyChanged += HearingModel_PropertyChanged;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            _hearingModel.PropertyChanged -= HearingModel_PropertyChanged;
        }

        protected bool IsInDemoMode => _hearingModel.DemoMode;

        private void HearingModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IHearingModel.DemoMode))
            {
                OnIsInDemoModeChanged();
            }
        }
    }
}
