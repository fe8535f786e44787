/*
 * Shows the hearing-instrument connectivity screen. It inflates one layout, expands two view stubs
 * (one for a single streamer, one for two streamers) and binds most views to ConnectivityViewModel
 * through one MvvmCross binding set. Some parts depend on several view-model values at once: which
 * of the Bluetooth-off, missing-aids or connected boxes shows, each side's colors and status text,
 * and the low-battery icons. ViewModel_ConnectivityUpdated sets these directly by running
 * ShowHiConnection and then ShowBatteryStatus. That handler is called from OnViewCreated, OnStart
 * and OnResume, and also from the view model's ConnectivityUpdated and DemoModeUpdated events
 * between OnStart and OnStop.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.AppBar;
using Gandalf.Droid.Shared.ViewControls.Connectivity;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using System;
using Gandalf.Classes;
using Resources = global::Resources;
using Gandalf.Droid.Shared.ViewControls;
using Google.Android.Material.Snackbar;
using Gandalf.Droid.Utils;

namespace Gandalf.Droid.Areas.Connectivity
{

    
    /// <summary>
    /// MvvmCross presents this fragment inside the host for MainViewModel, in the
    /// FrameLayoutContent container, and the final true adds the transaction to the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.FrameLayoutContent, true)]

    [Register("gandalf.droid.areas.connectivity.ConnectivityFragment")]
    public class ConnectivityFragment : MvxFragment<ConnectivityViewModel>
    {

        /// <summary>
        /// Root of the expanded single-streamer stub. ReflectStreamersVisibility shows or hides it,
        /// and every single-streamer lookup in SetupView is scoped to it.
        /// </summary>
        private View singleStreamerView;
        /// <summary>
        /// Root of the expanded two-streamer stub. It reuses several view ids from the
        /// single-streamer layout, so lookups for its children must start from this root.
        /// </summary>
        private View doubleStreamersView;
        /// <summary>
        /// Charging indicator inside the single-streamer layout. It is bound to the center
        /// streamer's battery presence and level.
        /// </summary>
        private GNCharging singleStreamerChargingIndicator;
        /// <summary>
        /// Alert button for the left hearing instrument. A binding attaches its click, but
        /// ShowHiConnection sets its visibility directly from LeftConnectionIssue on each update.
        /// </summary>
        private AlertAnimButton alertButtonHiLeft;
        /// <summary>
        /// Right-side counterpart of alertButtonHiLeft. ShowHiConnection sets its visibility from
        /// RightConnectionIssue.
        /// </summary>
        private AlertAnimButton alertButtonHiRight;
        /// <summary>
        /// Left connection alert in the single-streamer layout. Its visibility is bound to
        /// LeftSingleStreamerConnectionIssue.
        /// </summary>
        private AlertAnimButton singleAlertButtonStreamerLeft;
        private AlertAnimButton singleAlertButtonStreamerRight;
        private ImageView centerStreamerIcon;
        private TextView centerStreamerLabel;
        /// <summary>
        /// Assigned in ShowHiConnection only when the Bluetooth-off box is shown, and tinted there
        /// as inactive.
        /// </summary>
        private ImageView bluetoothImg;

        /// <summary>
        /// Builds the fragment's view and its bindings. This method assumes the host activity is
        /// MainActivity, because it adjusts the view's bottom padding through it.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is not used, because the fragment returns its own binding-inflated
            // view below.
            base.OnCreateView(inflater, container, savedInstanceState);

            // BindingInflate with a null root attaches the layout to the fragment's binding
            // context. The container is left to the fragment manager.
            View view = this.BindingInflate(Resource.Layout.areas_connectivity_connectivity_screen, null);
            // SetupView must run exactly once per inflated view, because it expands view stubs
            // that can only be inflated once.
            this.SetupView(view);
            (Activity as MainActivity).UpdateBottomPadding(view);

            // Nothing is drawn from the view model here. Fragment.View is still null at this
            // point, so the first redraw waits for OnViewCreated.
            return view;
        }

        /// <summary>
        /// This is the earliest callback where Fragment.View is set, so the redraw helpers can find
        /// the views.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The handler ignores its sender and arguments, so passing nulls is a plain redraw
            // from the current view model state.
            ViewModel_ConnectivityUpdated(null, null);
        }

        public override void OnResume()
        {
            base.OnResume();

            // WORKAROUND: This is an edge case that happens because the device might get connected while the HA app
            // is really still in the middle of the resume process. Since the resume process would still be refreshing,
            // it won't detect any new changes coming during the refresh process, eg a new device you connect would
            // go unnoticed. As a result, reanalyzing the connectivity fixes that issue.
            ViewModel_ConnectivityUpdated(null, null);
            // The null-conditional skips the analysis when no view model is attached, the same
            // case in which the redraw above returns early.
            ViewModel?.AnalyzeConnectivity();
        }

        /// <summary>
        /// Expands both streamer stubs, looks up every view that a binding needs, then applies one
        /// binding set. Layout ids are shared between the two stub layouts, so each lookup is made
        /// on the root that owns the view.
        /// </summary>
        private void SetupView(View view)
        {
            // INFLATE STREAMERS VIEWS
            var singleStreamerInflater = view.FindViewById<ViewStub>(Resource.Id.connectivitySingleStreamerViewStub);
            // ViewStub.Inflate replaces the stub with its layout and returns the new root. A
            // second call on the same stub fails, because the stub has left the hierarchy.
            singleStreamerView = singleStreamerInflater.Inflate();
            singleStreamerChargingIndicator = singleStreamerView.FindViewById<GNCharging>(Resource.Id.connectivityChargingSingleStreamer);

            var multiStreamersInflater = view.FindViewById<ViewStub>(Resource.Id.connectivityDoubleStreamersViewStub);
            // Both stubs are expanded up front. Switching between one and two streamers then only
            // changes visibility in ReflectStreamersVisibility.
            doubleStreamersView = multiStreamersInflater.Inflate();

            HeaderControl headerControl = view.FindViewById<HeaderControl>(Resource.Id.HeaderControl);

            // These ids belong to the single-streamer layout. The lookups start from
            // singleStreamerView so they cannot pick up a match from another part of the screen.
            centerStreamerIcon = singleStreamerView.FindViewById<ImageView>(Resource.Id.connectivitySingleStreamerImage);
            centerStreamerLabel = singleStreamerView.FindViewById<TextView>(Resource.Id.connectivitySingleStreamerLabel);

            // These two buttons sit in the main layout, outside the stubs, so the whole view is
            // searched.
            alertButtonHiLeft = view.FindViewById<AlertAnimButton>(Resource.Id.alertButtonHiLeft);
            alertButtonHiRight = view.FindViewById<AlertAnimButton>(Resource.Id.alertButtonHiRight);

            // alertButtonHiCenter and alertButtonHiRight2 exist in both stub layouts. Here they
            // resolve to the single-streamer copies.
            singleAlertButtonStreamerLeft = singleStreamerView.FindViewById<AlertAnimButton>(Resource.Id.alertButtonHiCenter);
            singleAlertButtonStreamerRight = singleStreamerView.FindViewById<AlertAnimButton>(Resource.Id.alertButtonHiRight2);

            ImageView leftConnectionImage = singleStreamerView.FindViewById<ImageView>(Resource.Id.connectivitySingleStreamerImageConnectionLeft);
            ImageView rightConnectionImage = singleStreamerView.FindViewById<ImageView>(Resource.Id.connectivitySingleStreamerImageConnectionRight);

            // The same two ids, resolved in the two-streamer layout. alertButtonHi3 is the left
            // alert and alertButtonHi2 the right one, as the issue bindings below show.
            AlertAnimButton alertButtonHi3 = doubleStreamersView.FindViewById<AlertAnimButton>(Resource.Id.alertButtonHiCenter);
            AlertAnimButton alertButtonHi2 = doubleStreamersView.FindViewById<AlertAnimButton>(Resource.Id.alertButtonHiRight2);

            // The connection-image ids are shared with the single-streamer layout. These lookups
            // return the two-streamer copies.
            ImageView rightConnectionImageDoubleStreamers = doubleStreamersView.FindViewById<ImageView>(Resource.Id.connectivitySingleStreamerImageConnectionRight);

            ImageView leftConnectionImageDoubleStreamers = doubleStreamersView.FindViewById<ImageView>(Resource.Id.connectivitySingleStreamerImageConnectionLeft);

            ImageView leftStreamerImage = doubleStreamersView.FindViewById<ImageView>(Resource.Id.leftHearingInstrumentImage);
            ImageView rightStreamerImage = doubleStreamersView.FindViewById<ImageView>(Resource.Id.rightHearingInstrumentImage);

            TextView hearingInstrumentLabel = doubleStreamersView.FindViewById<TextView>(Resource.Id.hearingInstrumentLabelLeft);
            TextView hearingInstrumentLabel2 = doubleStreamersView.FindViewById<TextView>(Resource.Id.hearingInstrumentLabelRight);

            // Rechargeable batteries
            ImageView rechargeLeftBattery = view.FindViewById<ImageView>(Resource.Id.connectivityRechargeBatteryLeft);
            // The rechargeable-battery views live in the main layout, so they are found from the
            // whole view.
            ImageView rechargeRightrBattery = view.FindViewById<ImageView>(Resource.Id.connectivityRechargeBatteryRight);
            ImageView rechargeLeftCapsuleImage = view.FindViewById<ImageView>(Resource.Id.connectivityRechargeCapsuleImageLeft);
            ImageView rechargeRightCapsuleImage = view.FindViewById<ImageView>(Resource.Id.connectivityRechargeCapsuleImageRight);
            ImageView rechargeLeftCapsuleError = view.FindViewById<ImageView>(Resource.Id.connectivityRechargeCapsuleErrorImageLeft);
            ImageView rechargeRightCapsuleError = view.FindViewById<ImageView>(Resource.Id.connectivityRechargeCapsuleErrorImageRight);

            var leftCharging = view.FindViewById<GNCharging>(Resource.Id.connectivityChargingLeft);
            var rightCharging = view.FindViewById<GNCharging>(Resource.Id.connectivityChargingRight);

            // Every binding below is only collected by the set. None takes effect until Apply runs
            // at the end of the method.
            var bindingSet = this.CreateBindingSet<ConnectivityFragment, ConnectivityViewModel>();

            // The header control gets its own view model as its data source.
            bindingSet.Bind(headerControl).To(vm => vm.HeaderViewModel);

            // Both side alert buttons run the same ShowHiDialogCommand. Their visibility is not
            // bound; ShowHiConnection sets it.
            bindingSet.Bind(alertButtonHiLeft)
                .For("Click")
                .To(vm => vm.ShowHiDialogCommand);

            bindingSet.Bind(alertButtonHiRight)
                .For("Click")
                .To(vm => vm.ShowHiDialogCommand);

            // BATTERY CHARGING
            bindingSet.Bind(rechargeLeftCapsuleImage)
                   .For("ImageSrc")
                   .To(vm => vm.LeftHIImage.IconName);

            // Each capsule takes its icon and, below, its tint from the same side's HI image
            // model, so icon and color always come from one object.
            bindingSet.Bind(rechargeRightCapsuleImage)
                   .For("ImageSrc")
                   .To(vm => vm.RightHIImage.IconName);


            bindingSet.Bind(rechargeLeftCapsuleImage)
                   .For("Tint")
                   .To(vm => vm.LeftHIImage.NormalColor);

            bindingSet.Bind(rechargeRightCapsuleImage)
                   .For("Tint")
                   .To(vm => vm.RightHIImage.NormalColor);

            // The capsule image and the charging indicator on the same side open the same
            // rechargeable-battery dialog.
            bindingSet.Bind(rechargeLeftCapsuleImage)
                .For("Click")
                .To(vm => vm.ShowLeftRechargeableBatteryDialogCommand);

            bindingSet.Bind(rechargeRightCapsuleImage)
                .For("Click")
                .To(vm => vm.ShowRightRechargeableBatteryDialogCommand);

            //RECEIVER DETECTION ERROR
            bindingSet.Bind(rechargeLeftCapsuleError)
                .For("Visible")
                .To(vm => vm.LeftReceiverDetectionErrorVisible);

            // The error icons are shown from the receiver-detection flags. ShowBatteryStatus reads
            // the same flags to hide the low-battery icon while an error shows.
            bindingSet.Bind(rechargeRightCapsuleError)
                .For("Visible")
                .To(vm => vm.RightReceiverDetectionErrorVisible);

            // Tapping a receiver-detection error icon opens that side's own dialog, separate from
            // the battery dialog.
            bindingSet.Bind(rechargeLeftCapsuleError)
                .For("Click")
                .To(vm => vm.ShowLeftRieDialogCommand);

            bindingSet.Bind(rechargeRightCapsuleError)
                .For("Click")
                .To(vm => vm.ShowRightRieDialogCommand);

            //CHARGING
            bindingSet.Bind(leftCharging)
                .For("Click")
                .To(vm => vm.ShowLeftRechargeableBatteryDialogCommand);

            // The right charging indicator mirrors the left one: it opens the right
            // rechargeable-battery dialog.
            bindingSet.Bind(rightCharging)
                .For("Click")
                .To(vm => vm.ShowRightRechargeableBatteryDialogCommand);

            // ShowHiConnection reads the same LeftSideChargingVisible flag to swap that side's
            // battery text for its status text.
            bindingSet.Bind(leftCharging)
                .For("Visible")
                .To(vm => vm.LeftSideChargingVisible);
            bindingSet.Bind(rightCharging)
                .For("Visible")
                .To(vm => vm.RightSideChargingVisible);

            // Bound without For, so the value goes to GNCharging's default binding target.
            bindingSet.Bind(leftCharging)
                .To(vm => vm.LeftHIAnimatedCharging);

            bindingSet.Bind(rightCharging)
                .To(vm => vm.RightHIAnimatedCharging);

            // The single-streamer charging indicator shows only when the center streamer has a
            // battery, and its default target takes the battery level.
            bindingSet.Bind(singleStreamerChargingIndicator)
                .For("Visible")
                .To(vm => vm.CenterStreamerHasBattery);

            bindingSet.Bind(singleStreamerChargingIndicator)
                .To(vm => vm.CenterStreamerBatteryLevel);

            // Single Streamer
            bindingSet.Bind(centerStreamerIcon)
                .For("Visible")
                .To(ViewModel => ViewModel.OneStreamerItemsVisible);

            // Icon and label of the center streamer share one visibility flag, so they appear and
            // disappear together.
            bindingSet.Bind(centerStreamerLabel)
                .For("Visible")
                .To(ViewModel => ViewModel.OneStreamerItemsVisible);

            // One issue value feeds both the icon tint and the label color through the same
            // converter, so the two colors always agree.
            bindingSet.Bind(centerStreamerIcon)
                .For("Tint")
                .To(vm => vm.CenterStreamerIssue)
                .WithConversion<ConnectivityColorIssueValueConverter>();

            bindingSet.Bind(centerStreamerLabel)
                .For("TextColor")
                .To(vm => vm.CenterStreamerIssue)
                .WithConversion<ConnectivityColorIssueValueConverter>();

            bindingSet.Bind(centerStreamerLabel)
                .To(vm => vm.CenterStreamerLabel);

            // The center streamer's drawable comes from the view model by name through the
            // ImageSrc target.
            bindingSet.Bind(centerStreamerIcon)
                .For("ImageSrc")
                .To(vm => vm.CenterStreamerImage);

            // Each connection line of the single-streamer layout has its own visibility flag,
            // independent of whether that side has an issue.
            bindingSet.Bind(leftConnectionImage)
                .For("Visible")
                .To(ViewModel => ViewModel.LeftStreamerConnectionImageVisible);


            bindingSet.Bind(rightConnectionImage)
                .For("Visible")
                .To(ViewModel => ViewModel.RightStreamerConnectionImageVisible);

            // Both sides use one converter. The Start or End gravity passed as its parameter tells
            // it which side's drawable to pick.
            bindingSet.Bind(leftConnectionImage)
                .For("ImageSrc")
                .To(vm => vm.LeftSingleStreamerConnectionIssue)
                .WithConversion<SingleConnectionDrawableNameValueConverter>(GravityFlags.Start);

            bindingSet.Bind(rightConnectionImage)
                .For("ImageSrc")
                .To(vm => vm.RightSingleStreamerConnectionIssue)
                .WithConversion<SingleConnectionDrawableNameValueConverter>(GravityFlags.End);

            // Single-streamer and two-streamer alert buttons all run ShowDeviceDialogCommand.
            bindingSet.Bind(singleAlertButtonStreamerLeft)
                .For("Click")
                .To(vm => vm.ShowDeviceDialogCommand);

            bindingSet.Bind(singleAlertButtonStreamerRight)
                .For("Click")
                .To(vm => vm.ShowDeviceDialogCommand);

            // The issue value that picks the connection drawable also shows or hides the matching
            // alert button.
            bindingSet.Bind(singleAlertButtonStreamerLeft)
                .For("Visible")
                .To(vm => vm.LeftSingleStreamerConnectionIssue);

            bindingSet.Bind(singleAlertButtonStreamerRight)
                .For("Visible")
                .To(vm => vm.RightSingleStreamerConnectionIssue);

            bindingSet.Bind(alertButtonHi3)
                .For("Click")
                .To(vm => vm.ShowDeviceDialogCommand);

            bindingSet.Bind(alertButtonHi2)
                .For("Click")
                .To(vm => vm.ShowDeviceDialogCommand);

            // The left two-streamer alert button follows LeftDoubleStreamerConnectionIssue. The
            // same value also tints the left image and label below.
            bindingSet.Bind(alertButtonHi3)
                .For("Visible")
                .To(vm => vm.LeftDoubleStreamerConnectionIssue);

            bindingSet.Bind(alertButtonHi2)
                .For("Visible")
                .To(vm => vm.RightDoubleStreamerConnectionIssue);

            // The streamer images are tinted with the same issue-to-color converter as the
            // single-streamer icon, so issue colors match across both layouts.
            bindingSet.Bind(leftStreamerImage)
                .For("Tint")
                .To(vm => vm.LeftDoubleStreamerConnectionIssue)
                .WithConversion<ConnectivityColorIssueValueConverter>();

            bindingSet.Bind(rightStreamerImage)
                .For("Tint")
                .To(vm => vm.RightDoubleStreamerConnectionIssue)
                .WithConversion<ConnectivityColorIssueValueConverter>();

            // The streamer drawables come from the view model by name, separately from the issue
            // tint bound above.
            bindingSet.Bind(leftStreamerImage)
                    .For("ImageSrc")
                    .To(vm => vm.LeftStreamerImage);

            bindingSet.Bind(rightStreamerImage)
                .For("ImageSrc")
                .To(vm => vm.RightStreamerImage);

            // Each label's color follows its own side's issue, so one side can show an issue color
            // while the other does not.
            bindingSet.Bind(hearingInstrumentLabel)
                .For("TextColor")
                .To(vm => vm.LeftDoubleStreamerConnectionIssue)
                .WithConversion<ConnectivityColorIssueValueConverter>();

            bindingSet.Bind(hearingInstrumentLabel2)
                .For("TextColor")
                .To(vm => vm.RightDoubleStreamerConnectionIssue)
                .WithConversion<ConnectivityColorIssueValueConverter>();

            // The label texts are bound to the default TextView target, which is its text.
            bindingSet.Bind(hearingInstrumentLabel)
            .To(vm => vm.LeftStreamerLabel);

            bindingSet.Bind(hearingInstrumentLabel2)
            .To(vm => vm.RightStreamerLabel);

            // The two-streamer connection images use their own converter, which takes no side
            // parameter.
            bindingSet.Bind(leftConnectionImageDoubleStreamers)
                .For("ImageSrc")
                .To(vm => vm.LeftDoubleStreamerConnectionIssue)
                .WithConversion<DoubleConnectionDrawableNameValueConverter>();

            bindingSet.Bind(rightConnectionImageDoubleStreamers)
                .For("ImageSrc")
                .To(vm => vm.RightDoubleStreamerConnectionIssue)
                .WithConversion<DoubleConnectionDrawableNameValueConverter>();

            // The low-battery icons open the plain battery dialogs, not the rechargeable-battery
            // dialogs bound to the capsule images.
            bindingSet.Bind(rechargeLeftBattery)
                .For("Click")
                .To(vm => vm.ShowLeftBatteryDialogCommand);

            bindingSet.Bind(rechargeRightrBattery)
                .For("Click")
                .To(vm => vm.ShowRightBatteryDialogCommand);

            // Bind() with no view targets the fragment itself. Setting ShowBluetoothSettings to
            // true in the view model runs this fragment's setter and opens the settings screen.
            bindingSet.Bind().For(t => t.ShowBluetoothSettings).To(vm => vm.ShowBluetoothSettings);
            // Each count the view model pushes runs ReflectStreamersVisibility through the
            // NumberOfStreamers setter.
            bindingSet.Bind().For(t => t.NumberOfStreamers).To(vm => vm.NumberOfStreamers);

            // Apply comes after every field above is assigned, so a NumberOfStreamers value pushed
            // now finds both stub roots set.
            bindingSet.Apply();
        }

        /// <summary>
        /// Subscribes to the view model for the visible lifetime of the fragment, then redraws once
        /// so the screen does not wait for the next event.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            // The early return leaves no handlers attached. OnStop's null check covers the same
            // case, and removing a handler that was never added does nothing.
            if (ViewModel == null) // when we tap in other screen (like products) of the CV, OnStart method is called bu ViewModel is null
                return;

            ViewModel.ConnectivityUpdated += ViewModel_ConnectivityUpdated;
            ViewModel.DemoModeUpdated += ViewModel_DemoModeUpdated;

            // Redrawing right after subscribing covers changes that happened while the fragment
            // was stopped and unsubscribed.
            ViewModel_ConnectivityUpdated(null, null);
        }

        /// <summary>
        /// Removes the handlers added in OnStart before the base stop. The view model then stops
        /// holding delegates into this fragment and no longer redraws a stopped view.
        /// </summary>
        public override void OnStop()
        {
            if (ViewModel != null)
            {
                ViewModel.ConnectivityUpdated -= ViewModel_ConnectivityUpdated;
                ViewModel.DemoModeUpdated -= ViewModel_DemoModeUpdated;
            }

            base.OnStop();
        }

        /// <summary>
        /// Binding target for the view model's streamer count. The callback passed to SetProperty
        /// re-applies the stub visibility.
        /// </summary>
        public int NumberOfStreamers { get => numberOfStreamers; set => this.SetProperty(ref numberOfStreamers, value, _ =>
        {
            ReflectStreamersVisibility();
        }); }

        /// <summary>
        /// Starts at -1 until the binding supplies a count. ReflectStreamersVisibility treats -1
        /// like any value other than 1 or 2 and hides both stub views.
        /// </summary>
        private int numberOfStreamers = -1;

        /// <summary>
        /// Binding target that acts on writes only. A true value opens the Bluetooth settings and
        /// false does nothing, while the getter always reports true.
        /// </summary>
        public bool ShowBluetoothSettings
        {
            get => true;
            set
            {
                if (value)
                    OpenBluetoothSettings();
            }
        }

        /// <summary>
        /// Run by the Turn on Bluetooth button built in ShowHiConnection. If the adapter is off, it
        /// asks the system to enable it through the current activity.
        /// </summary>
        private void TurnOnBluetooth()
        {
            // Request code passed to StartActivityForResult. No result handling depends on it in
            // this class.
            int REQUEST_ENABLE_BT = 0;

            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                Intent enableBtIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                // The request is started from the activity that MAUI's Platform reports as
                // current, not from the fragment.
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivityForResult(enableBtIntent, REQUEST_ENABLE_BT);
            }
            // The adapter state is read again instead of using else. When the enable request was
            // just launched and the adapter still reports off, no snackbar appears. The message
            // shows when Bluetooth is already on at the time of the tap.
            if (BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                StringsIds waitingForConnection = new StringsIds("ConnectivityWaitingForConnectionMessage");
                // The snackbar stays 6000 ms and is styled with the fragment view's bottom padding
                // and the string's UI test id.
                var waitingForConnectionSnackbar = GNSnackbarBuilder.SetupStyle(
                                Snackbar.Make(View, waitingForConnection.Text, 6000), View.PaddingBottom, waitingForConnection.UITestID);
                waitingForConnectionSnackbar.Show();
            }
        }

        /// <summary>
        /// Opens the system Bluetooth settings activity directly by its component name, or the
        /// generic Bluetooth settings action when a device has no such activity. The NewTask flag
        /// starts it in its own task.
        /// </summary>
        private void OpenBluetoothSettings()
        {
            Intent intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            ComponentName cName = new ComponentName("com.android.settings", "com.android.settings.bluetooth.BluetoothSettings");
            intent.SetComponent(cName);
            intent.SetFlags(ActivityFlags.NewTask);
            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Intent fallback = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
                fallback.SetFlags(ActivityFlags.NewTask);
                StartActivity(fallback);
            }
        }

        /// <summary>
        /// Picks which one of the three status boxes is visible, then fills each hearing-instrument
        /// side. A side in use gets its status text, color, divider and alert button; a side not in
        /// use has all its views hidden. It returns early when either the view model or the view is
        /// missing.
        /// </summary>
        private void ShowHiConnection(View view)
        {
            if (ViewModel == null || view == null)
            {
                return;
            }

            // Demo mode skips the Bluetooth-off box even when Bluetooth is disabled. Exactly one
            // of the three boxes is left visible in every branch.
            if (!ViewModel.BlueToothEnabled && !ViewModel.IsInDemoMode)
            {
                view.FindViewById(Resource.Id.connectivityTurnOnBluetoothBox).Visibility = ViewStates.Visible;
                view.FindViewById(Resource.Id.connectivityMissingHaBox).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityConnectedAidsBox).Visibility = ViewStates.Gone;

                bluetoothImg = view.FindViewById<ImageView>(Resource.Id.connectivityBluetoothOffIconImage);
                TintHelper.TintImage(bluetoothImg, false);

                ButtonControl btn = view.FindViewById<ButtonControl>(Resource.Id.connectivityTurnOnBluetoothButton);

                // A fresh button view model is built on every redraw. Its command is attached
                // afterwards as Click, not through the factory's command argument.
                var buttonViewModel = ButtonViewModelFactory.CreateButton(string.Empty,
                                                new StringsIds("BluetoothEnableButtonText"),
                                                command: null,
                                                colorStyle: ColorStyles.Secondary);

                buttonViewModel.ShowBorder = true;
                buttonViewModel.Click = new MvxCommand(TurnOnBluetooth);
                btn.DataContext = buttonViewModel;
                // The body text is set here in code, not through a binding.
                view.FindViewById<TextView>(Resource.Id.connectivityTurnOnBluetoothBody).Text = global::Resources.Strings.ErrorBluetoothConnectionBody;
            }
            else if (ViewModel.NoPairedHearingAids)
            {
                view.FindViewById(Resource.Id.connectivityTurnOnBluetoothBox).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityMissingHaBox).Visibility = ViewStates.Visible;
                view.FindViewById(Resource.Id.connectivityConnectedAidsBox).Visibility = ViewStates.Gone;
            }
            else
            {
                view.FindViewById(Resource.Id.connectivityTurnOnBluetoothBox).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityMissingHaBox).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityConnectedAidsBox).Visibility = ViewStates.Visible;
            }

            // An in-use side always shows its capsule image and low-battery icon here.
            // ShowBatteryStatus runs next and decides the icon's final visibility.
            if (ViewModel.HiLeft.InUse)
            {
                view.FindViewById(Resource.Id.connectivityHiLeft).Visibility = ViewStates.Visible;
                // INIT RECHARGEABLE BATTERIES
                view.FindViewById(Resource.Id.connectivityRechargeCapsuleImageLeft).Visibility = ViewStates.Visible;
                // Battery text and status text swap on LeftSideChargingVisible. While charging
                // shows, only the status text is visible; otherwise only the battery text.
                view.FindViewById(Resource.Id.connectivityRightBatteryLeft).Visibility = ViewModel.LeftSideChargingVisible ? ViewStates.Gone : ViewStates.Visible;
                view.FindViewById(Resource.Id.connectivityStatusTextViewLeft).Visibility = ViewModel.LeftSideChargingVisible ? ViewStates.Visible : ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityRechargeBatteryLeft).Visibility = ViewStates.Visible;

                bool streamingHasError = ViewModel.LeftConnectionIssue;
                bool rechargeableIsCharing = ViewModel.LeftSideIsCharging;

                // A connection issue wins over charging. With LeftConnectionIssue true and
                // LeftSideIsCharging true, the failure color is used. With neither, the plain text
                // color is used.
                Android.Graphics.Color color = (streamingHasError ? ViewModel.DeviceFailureTintColor : rechargeableIsCharing ? ViewModel.DeviceSuccessTintColor : ViewModel.TextFontColor).ToDroidColor(1);

                TextView rightBatteryText = view.FindViewById<TextView>(Resource.Id.connectivityRightBatteryLeft);
                TextView statusText = view.FindViewById<TextView>(Resource.Id.connectivityStatusTextViewLeft);
                // The status text is set to the configured font at Light weight on every redraw.
                FontStyle fontStyle = new FontStyle { Name = global::Resources.CommonConfig.FontName, Weight = "Light" };
                statusText.Typeface = TypefaceHelper.GetTypeface(fontStyle);

                // Both texts get the same left-side title. Only their visibility, set above,
                // differs.
                rightBatteryText.Text = statusText.Text = global::Resources.Strings.ConnectivityLeftHITitle;
                statusText.SetTextColor(color);

                ImageView leftBatteryImage = view.FindViewById<ImageView>(Resource.Id.connectivityBatteryImageDivider);
                // The enabled divider is used whenever there is an issue or the side is charging.
                // It gets the same color as the status text.
                leftBatteryImage.SetImageResource(streamingHasError || rechargeableIsCharing ? Resource.Drawable.Divider_enabled_vertical : Resource.Drawable.Divider_disabled_vertical);
                leftBatteryImage.TintImage(color);

                // The alert button shows only for a connection issue. Charging alone does not show
                // it.
                alertButtonHiLeft.Visibility = streamingHasError ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                // A side not in use hides its container and every battery-related view that the
                // in-use branch shows.
                view.FindViewById(Resource.Id.connectivityHiLeft).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityRechargeCapsuleImageLeft).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityRightBatteryLeft).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityStatusTextViewLeft).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityRechargeBatteryLeft).Visibility = ViewStates.Gone;
            }

            if (ViewModel.HiRight.InUse)
            {
                view.FindViewById(Resource.Id.connectivityHiRight).Visibility = ViewStates.Visible;

                // INIT RECHARGEABLE BATTERIES
                view.FindViewById(Resource.Id.connectivityRechargeCapsuleImageRight).Visibility = ViewStates.Visible;
                // Same rule as the left side: RightSideChargingVisible chooses between the battery
                // text and the status text.
                view.FindViewById(Resource.Id.connectivityRightBatteryRight).Visibility = ViewModel.RightSideChargingVisible ? ViewStates.Gone : ViewStates.Visible;
                view.FindViewById(Resource.Id.connectivityStatusTextViewRight).Visibility = ViewModel.RightSideChargingVisible ? ViewStates.Visible : ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityRechargeBatteryRight).Visibility = ViewStates.Visible;

                bool streamingHasError = ViewModel.RightConnectionIssue;
                bool rechargeableIsCharing = ViewModel.RightSideIsCharging;

                // Same precedence as on the left: failure color, then success color while
                // charging, then the plain text color.
                Android.Graphics.Color color = (streamingHasError ? ViewModel.DeviceFailureTintColor : rechargeableIsCharing ? ViewModel.DeviceSuccessTintColor : ViewModel.TextFontColor).ToDroidColor(1);

                TextView rightBatteryText = view.FindViewById<TextView>(Resource.Id.connectivityRightBatteryRight);
                TextView statusText = view.FindViewById<TextView>(Resource.Id.connectivityStatusTextViewRight);
                FontStyle fontStyle = new FontStyle { Name = global::Resources.CommonConfig.FontName, Weight = "Light" };
                statusText.Typeface = TypefaceHelper.GetTypeface(fontStyle);

                rightBatteryText.Text = statusText.Text = global::Resources.Strings.ConnectivityRightHITitle;
                statusText.SetTextColor(color);

                ImageView rightBatteryImage = view.FindViewById<ImageView>(Resource.Id.connectivityBatteryImageDivider2);
                // The right side uses the mirrored divider drawables, with the same
                // enabled/disabled rule as the left.
                rightBatteryImage.SetImageResource(streamingHasError || rechargeableIsCharing ? Resource.Drawable.Divider_enabled_vertical_right : Resource.Drawable.Divider_disabled_vertical_right);
                rightBatteryImage.TintImage(color);

                alertButtonHiRight.Visibility = streamingHasError ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                // Mirrors the left branch for a right side that is not in use.
                view.FindViewById(Resource.Id.connectivityHiRight).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityRechargeCapsuleImageRight).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityRightBatteryRight).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityStatusTextViewRight).Visibility = ViewStates.Gone;
                view.FindViewById(Resource.Id.connectivityRechargeBatteryRight).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// 2 shows only the two-streamer layout and 1 only the single-streamer layout. Any other
        /// count, including the initial -1, hides both.
        /// </summary>
        void ReflectStreamersVisibility()
        {
            if (NumberOfStreamers == 2)
            {
                singleStreamerView.Visibility = ViewStates.Gone;
                doubleStreamersView.Visibility = ViewStates.Visible;
            }
            else if (NumberOfStreamers == 1)
            {
                singleStreamerView.Visibility = ViewStates.Visible;
                doubleStreamersView.Visibility = ViewStates.Gone;
            }
            else // No-streamer case
            {
                singleStreamerView.Visibility = ViewStates.Gone;
                doubleStreamersView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runs after ShowHiConnection, so its visibility settings for the low-battery icons are
        /// the final ones. It relies on its caller having checked the view model, and leaves sides
        /// that are not in use as ShowHiConnection set them.
        /// </summary>
        private void ShowBatteryStatus(View view)
        {
            if (ViewModel.HiLeft.InUse)
            {
                ImageView leftBattery = view.FindViewById<ImageView>(Resource.Id.connectivityRechargeBatteryLeft);

                // The low-battery state is suppressed while the side has a connection issue. In
                // that case the icon is untinted and hidden.
                bool shouldShowLowBattery = ViewModel.ShouldTintBatteriesDueToLevel(ViewModel.LeftBatteryLevel) && !ViewModel.LeftConnectionIssue;
                bool showCharging = ViewModel.LeftSideChargingVisible;
                bool receiverError = ViewModel.LeftReceiverDetectionErrorVisible;

                TintHelper.TintImage(leftBattery, shouldShowLowBattery);
                // Example: low level, no issue, not charging and no receiver error shows the icon.
                // The same case with a receiver error hides it.
                leftBattery.Visibility = shouldShowLowBattery && !showCharging && !receiverError ? ViewStates.Visible : ViewStates.Gone;
                // The wriggle condition leaves out the receiver-error flag. With a low level, no
                // charging and a receiver error, the animation starts on an icon that was just
                // hidden.
                if (shouldShowLowBattery && !showCharging)
                    WriggleView(leftBattery);
            }

            if (ViewModel.HiRight.InUse)
            {
                ImageView rightBattery = view.FindViewById<ImageView>(Resource.Id.connectivityRechargeBatteryRight);

                // Same rule as the left side, using RightBatteryLevel and RightConnectionIssue.
                bool shouldShowLowBattery = ViewModel.ShouldTintBatteriesDueToLevel(ViewModel.RightBatteryLevel) && !ViewModel.RightConnectionIssue;
                bool showCharging = ViewModel.RightSideChargingVisible;
                bool receiverError = ViewModel.RightReceiverDetectionErrorVisible;

                TintHelper.TintImage(rightBattery, shouldShowLowBattery);
                rightBattery.Visibility = shouldShowLowBattery && !showCharging && !receiverError ? ViewStates.Visible : ViewStates.Gone;
                if (!showCharging && shouldShowLowBattery)
                    WriggleView(rightBattery);
            }

        }

        /// <summary>
        /// Shakes the icon around its center. Rotation is 15 times the sine-shaped interpolator
        /// value, so it swings between -15 and +15 degrees. Each 550 ms run makes two full swings,
        /// and RepeatCount 3 adds three more runs: four runs, about 2200 ms, eight swings.
        /// </summary>
        private void WriggleView(ImageView bat)
        {
            // A missing view is skipped, so a failed lookup does not stop the rest of the redraw.
            if (bat != null)
            {
                CycleInterpolator cycleInterpolator = new CycleInterpolator(2);
                RotateAnimation rot = new RotateAnimation(0, 15, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
                rot.Duration = 550;
                rot.Interpolator = cycleInterpolator;
                rot.RepeatCount = 3;
                bat.StartAnimation(rot);
            }
        }

        /// <summary>
        /// Demo mode changes which status box ShowHiConnection shows, so the full redraw is reused.
        /// </summary>
        private void ViewModel_DemoModeUpdated(object sender, EventArgs e)
        {
            ViewModel_ConnectivityUpdated(null, null);
        }

        /// <summary>
        /// The single redraw entry point for lifecycle callbacks and view-model events. It passes
        /// Fragment.View, which is null before OnCreateView returns.
        /// </summary>
        private void ViewModel_ConnectivityUpdated(object sender, EventArgs e)
        {
            if (ViewModel == null) // when we tap in other screen (like loudness) of the CV, OnStart method is called bu ViewModel is null
                return;

            // ShowHiConnection runs first because it sets the low-battery icons visible for in-use
            // sides, and ShowBatteryStatus then overrides that.
            ShowHiConnection(View);
            ShowBatteryStatus(View);
        }
    }

}
