/*
 * Shows the connection state of a left and a right device as a set of images, alert buttons and
 * connection lines, all driven by data binding to
 * ConnectionProgressBaseViewModel.ConnectionViewModel. OnInitializeControl looks up each child
 * view from the connection_progress_control layout and stores it in a field. BindProperties then
 * wires those fields to the left and right device progress view models for visibility, icon, line
 * image and tint. The DimConnectionLines property is itself a binding target: each time the view
 * model changes it, the device images and connection lines are faded to a low alpha or restored to
 * full alpha.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Gandalf.ConnectionProgress;
using Gandalf.Converters;
using Gandalf.Droid.Areas.Connectivity;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.ViewControls.Connectivity;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/dhared/viewcontrols/ConnectionStatusControl")]
    public class ConnectionStatusControl : ControlBase<ConnectionStatusControl, ConnectionProgressBaseViewModel>
    {
        /// <summary>
        /// Alpha applied to the device images and connection lines while DimConnectionLines is
        /// true, leaving them faintly visible rather than hidden.
        /// </summary>
        private const float DimmedAlphaValue = 0.1f;
        private const float FullAlphaValue = 1.0f;

        /// <summary>
        /// Looked up with the other children but not used by any other member of this class.
        /// </summary>
        private RelativeLayout containerControl;

        private ImageControl leftHiImageControl;
        private ImageControl rightHiImageControl;

        private AlertAnimButton leftAlertControl;
        private AlertAnimButton rightAlertControl;

        private ImageControl leftConnectionImageControl;
        private ImageControl rightConnectionImageControl;
        private ImageControl personCheckImageControl;
        private ImageControl mobileImageControl;
        /// <summary>
        /// Backing value for DimConnectionLines; the alpha changes happen in the setter, not
        /// through this field.
        /// </summary>
        private bool dimConnectionLines;

        public ConnectionStatusControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {           
        }

        /// <summary>
        /// Every field must be assigned here before any binding pushes a value, because the binding
        /// targets and the dim and show methods dereference these fields directly.
        /// </summary>
        protected override void OnInitializeControl()
        {
            containerControl = CreateContainerControl();
            leftHiImageControl = CreateLeftHiImageControl();
            rightHiImageControl = CreateRightHiImageControl();
            leftAlertControl = CreateLeftAlertControl();
            rightAlertControl = CreateRightAlertControl();
            leftConnectionImageControl = CreateLeftConnectionImageControl();
            rightConnectionImageControl = CreateRightConnectionImageControl();
            personCheckImageControl = CreatePersonCheckImageControl();
            mobileImageControl = CreateMobileImageControl();
        }

        protected override int ResourceLayoutId
        {
            get
            {
                return Resource.Layout.connection_progress_control;
            }
        }

        private void Initialize(Context context)
        {
            this.DelayBind(
                () =>
                {
                    var set = this.CreateBindingSet<ConnectionStatusControl, ConnectionProgressBaseViewModel>();
                    BindProperties(set);
                    set.Apply();
                }
            );
        }

        /// <summary>
        /// All bindings for this control are declared in BindProperties, so the same list can serve
        /// both this override and the DelayBind path in Initialize.
        /// </summary>
        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<ConnectionStatusControl, ConnectionProgressBaseViewModel> set)
        {
            BindProperties(set);
        }
        
        private void BindProperties(MvxFluentBindingDescriptionSet<ConnectionStatusControl, ConnectionProgressBaseViewModel> set)
        {
            // Each side's device image and connection line share the same Visible flag, so they
            // appear and disappear together.
            set
                .Bind(leftHiImageControl)
                .For("GNVisible")
                .To(vm => vm.ConnectionViewModel.LeftDeviceProgressViewModel.Visible);

            set
                .Bind(leftConnectionImageControl)
                .For("GNVisible")
                .To(vm => vm.ConnectionViewModel.LeftDeviceProgressViewModel.Visible);

            set
                .Bind(rightHiImageControl)
                .For("GNVisible")
                .To(vm => vm.ConnectionViewModel.RightDeviceProgressViewModel.Visible);

            set
                .Bind(rightConnectionImageControl)
                .For("GNVisible")
                .To(vm => vm.ConnectionViewModel.RightDeviceProgressViewModel.Visible);

            // Alert buttons follow ErrorVisible, which is separate from Visible, so an alert can
            // show or hide on its own while the device image stays visible.
            set
                .Bind(leftAlertControl)
                .For("GNVisible")
                .To(vm => vm.ConnectionViewModel.LeftDeviceProgressViewModel.ErrorVisible);

            set
                .Bind(rightAlertControl)
                .For("GNVisible")
                .To(vm => vm.ConnectionViewModel.RightDeviceProgressViewModel.ErrorVisible);

            set
                .Bind(personCheckImageControl)
                .For("GNVisible")
                .To(vm => vm.ConnectionViewModel.ShowCheckMark);

            // With no For, this binding and the other For-less ImageControl bindings set the
            // control's default binding target, here the CheckMark model.
            set
                .Bind(personCheckImageControl)
                .To(vm => vm.ConnectionViewModel.CheckMark);

            // The mobile image uses the same ShowCheckMark flag as the check image, passed through
            // an inverted visibility converter, so it is hidden whenever ShowCheckMark is true.
            set
                .Bind(mobileImageControl)
                .For("Visibility")
                .To(vm => vm.ConnectionViewModel.ShowCheckMark)
                .WithConversion<MvxInvertedVisibilityValueConverter>();

            set
                .Bind(leftHiImageControl)
                .To(vm => vm.ConnectionViewModel.LeftDeviceProgressViewModel.HearingAidIconModel);

            set
                .Bind(rightHiImageControl)
                .To(vm => vm.ConnectionViewModel.RightDeviceProgressViewModel.HearingAidIconModel);

            // The line image is worked out from the connection status by
            // ConnectionLineFromConnectionStatusValueConverter, while its tint comes from a
            // separate binding below, so a change in status and a change in color refresh on their
            // own.
            set
                .Bind(leftConnectionImageControl)
                .To(vm => vm.ConnectionViewModel.LeftDeviceProgressViewModel.Status)
                .WithConversion<ConnectionLineFromConnectionStatusValueConverter>();

            set
                .Bind(leftConnectionImageControl)
                .For("Tint")
                .To(vm => vm.ConnectionViewModel.LeftDeviceProgressViewModel.ConnectionLineIconModel.NormalColor);

            set
                .Bind(rightConnectionImageControl)
                .To(vm => vm.ConnectionViewModel.RightDeviceProgressViewModel.Status)
                .WithConversion<ConnectionLineFromConnectionStatusValueConverter>();

            set
                .Bind(rightConnectionImageControl)
                .For("Tint")
                .To(vm => vm.ConnectionViewModel.RightDeviceProgressViewModel.ConnectionLineIconModel.NormalColor);

            // Binding onto this control's own DimConnectionLines property routes view model
            // updates through the setter, which applies the alpha change.
            set
                .Bind(this)
                .For(view => view.DimConnectionLines)
                .To(vm => vm.DimConnectionLines);
        }

        private ImageControl CreateLeftHiImageControl()
        {
            return FindViewById<ImageControl>(Resource.Id.LeftHiImageControl);
        }

        private ImageControl CreateRightHiImageControl()
        {
            return FindViewById<ImageControl>(Resource.Id.RightHiImageControl);
        }

        private AlertAnimButton CreateLeftAlertControl()
        {
            return FindViewById<AlertAnimButton>(Resource.Id.LeftAlertControl);
        }

        private AlertAnimButton CreateRightAlertControl()
        {
            return FindViewById<AlertAnimButton>(Resource.Id.RightAlertControl);
        }

        private ImageControl CreateLeftConnectionImageControl()
        {
            return FindViewById<ImageControl>(Resource.Id.LeftConnectionImageControl);
        }

        private ImageControl CreateRightConnectionImageControl()
        {
            return FindViewById<ImageControl>(Resource.Id.RightConnectionImageControl);
        }

        private RelativeLayout CreateContainerControl()
        {
            return FindViewById<RelativeLayout>(Resource.Id.ConnectionStatusContainer);
        }

        private ImageControl CreatePersonCheckImageControl()
        {
            return FindViewById<ImageControl>(Resource.Id.PersonCheckImageControl);
        }

        private ImageControl CreateMobileImageControl()
        {
            return FindViewById<ImageControl>(Resource.Id.MobileImageControl);
        }

        public bool DimConnectionLines
        {
            get
            {
                return dimConnectionLines;
            }
            // Every assignment reapplies the alpha, even when the value has not changed.
            set
            {
                dimConnectionLines = value;
                UpdateContainerVisibility(value);
            }
        }

        private void UpdateContainerVisibility(bool dimConnectionLines)
        {
            if (dimConnectionLines == true)
            {
                DimConnectionStatus();
            }
            else
            {
                ShowConnectionStatus();
            }
        }

        /// <summary>
        /// Only the two device images and the two connection lines are faded; the alert buttons,
        /// check image and mobile image keep whatever alpha they already have.
        /// </summary>
        private void DimConnectionStatus()
        {
            leftHiImageControl.Alpha = DimmedAlphaValue;
            rightHiImageControl.Alpha = DimmedAlphaValue;
            leftConnectionImageControl.Alpha = DimmedAlphaValue;
            rightConnectionImageControl.Alpha = DimmedAlphaValue;
        }

        private void ShowConnectionStatus()
        {
            leftHiImageControl.Alpha = FullAlphaValue;
            rightHiImageControl.Alpha = FullAlphaValue;
            leftConnectionImageControl.Alpha = FullAlphaValue;
            rightConnectionImageControl.Alpha = FullAlphaValue;
        }
    }
}
