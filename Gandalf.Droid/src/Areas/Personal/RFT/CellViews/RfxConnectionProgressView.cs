/*
 * A custom view group that shows connection progress: a connection status control on top, a thin
 * horizontal progress bar just below it, and a label centred below the bar, all in a fixed-height
 * block. Measuring gives the top two children 80% of the available width, and layout stacks the
 * children downward starting from the status control. On binding, a
 * ConnectionProgressBaseViewModel is resolved or constructed, given the view model's
 * ConnectionStatus and made the status control's data context. The bar and label bind directly to
 * ConnectionStatus.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.ConnectionProgress;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using ConnectionProgressViewModel = Gandalf.ViewModels.Common.Pages.ConnectionProgressViewModel;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using System;

namespace Gandalf.Droid.Areas.Personal.RFT.CellViews
{
    public class RfxConnectionProgressView : ViewGroupBase<RfxConnectionProgressView, ConnectionProgressViewModel>
    {
        readonly ConnectionStatusControl ConnectionStatusControl;
        readonly ProgressBar HorizontalProgressControl;
        readonly LabelControl ConnectionLabel;

        /// <summary>
        /// Fixed heights from GetPxValue: the whole view is always measured at DefaultHeight and
        /// the bar at ProgressHeight.
        /// </summary>
        readonly int DefaultHeight;
        readonly int ProgressHeight;

        public RfxConnectionProgressView(Context context) : base(context)
        {
            DefaultHeight = Context.GetPxValue(236);
            ProgressHeight = Context.GetPxValue(10);

            ConnectionStatusControl = new ConnectionStatusControl(Context, null);
            AddView(ConnectionStatusControl);
            ConnectionStatusControl.ForceInitializeOfControl();

            HorizontalProgressControl = new ProgressBar(Context, null, 0, Resource.Style.GNProgressBarHorizontalSur80);
            AddView(HorizontalProgressControl);

            ConnectionLabel = new LabelControl(Context);
            AddView(ConnectionLabel);

        }

        protected override void OnMeasure(MeasureSpecContainer measureSpecContainer)
        {
            // For example, 1000 px available gives the status control and the progress bar 800 px
            // each; the heights of the status control and the label are left unconstrained.
            var connectionStatusWidth = (int)(measureSpecContainer.Width * 0.8);

            ConnectionStatusControl.Measure(MeasureSpec.MakeMeasureSpec(connectionStatusWidth, MeasureSpecMode.Exactly),
                                            MeasureSpec.MakeMeasureSpec(measureSpecContainer.Height, MeasureSpecMode.Unspecified));

            HorizontalProgressControl.Measure(MeasureSpec.MakeMeasureSpec(connectionStatusWidth, MeasureSpecMode.Exactly),
                                              MeasureSpec.MakeMeasureSpec(ProgressHeight, MeasureSpecMode.Exactly));

            ConnectionLabel.Measure(MeasureSpec.MakeMeasureSpec(measureSpecContainer.Width, MeasureSpecMode.Exactly),
                                    MeasureSpec.MakeMeasureSpec(measureSpecContainer.Height, MeasureSpecMode.Unspecified));

            // The children's measured heights have no effect on this view's own height.
            SetMeasuredDimension(measureSpecContainer.Width, DefaultHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            ConnectionStatusControl.LayoutCenter(this, null, ViewExtensions.LayoutAlignment.None);

            // The bar spans the status control's left and right edges and starts a fixed gap below
            // its bottom, so the status control has to be laid out first.
            HorizontalProgressControl.Layout(ConnectionStatusControl.Left,
                    ConnectionStatusControl.Bottom + Context.GetPxValue(5),
                    ConnectionStatusControl.Right,
                    HorizontalProgressControl.MeasuredHeight + ConnectionStatusControl.Bottom + Context.GetPxValue(5));

            ConnectionLabel.LayoutCenter(this, HorizontalProgressControl, ViewExtensions.LayoutAlignment.Below);
        }

        /// <summary>
        /// ViewModel must already be set, because its ConnectionStatus is copied into the base view
        /// model. A registered ConnectionProgressBaseViewModel is reused when the container can
        /// resolve one; otherwise the container constructs a new one.
        /// </summary>
        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<RfxConnectionProgressView, ConnectionProgressViewModel> set)
        {
            ConnectionProgressBaseViewModel connectionProgressBaseViewModel;
            if (!Mvx.IoCProvider.TryResolve<ConnectionProgressBaseViewModel>(out connectionProgressBaseViewModel))
            {
                connectionProgressBaseViewModel = Mvx.IoCProvider.IoCConstruct<ConnectionProgressBaseViewModel>();
            }
            connectionProgressBaseViewModel.ConnectionViewModel = ViewModel.ConnectionStatus;

            ConnectionStatusControl.DataContext = connectionProgressBaseViewModel;
            set.Bind(HorizontalProgressControl).For("GNVisible").To(vm => vm.ConnectionStatus.DisplayProgress);
            set.Bind(HorizontalProgressControl).For(v => v.Progress).To(vm => vm.ConnectionStatus.Progress);
            set.Bind(ConnectionLabel).To(vm => vm.ConnectionStatus.ProgressStatusLabel);
        }
    }
}
