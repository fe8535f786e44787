/*
 * Shows a checklist screen whose eight rows cover hearing-aid connection and power, the mobile
 * device, internet, microphone, camera, call permission and full-screen intent, with a header and
 * three text blocks above and below them. Every visible value comes from
 * LiveAssistanceChecklistViewModel through MvvmCross bindings, not from code in the activity.
 * OnCreate inflates the layout, looks up each view into a field and then calls SetupBindings,
 * which wires those fields to view model paths and applies them. OnResume tells the view model
 * each time the screen returns to the foreground, and permission results go to MAUI before the
 * base activity sees them.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.App;
using FFImageLoading.Cross;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Shared.DialogBuilders;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Interfaces.Helpers;
using Gandalf.Interfaces.Services.Common;
using Gandalf.Interfaces.Services.OpenTok;
using Gandalf.Tracking.InternalTracking;
using Gandalf.ViewModels.OpenTok;
using Google.Android.Material.BottomSheet;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Plugin.Visibility;
using CyveZo.Common.Extensions;
using CyveZo.Diagnostics;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace Gandalf.Droid.Areas.Personal.LiveSupport
{
    /// <summary>
    /// Locked to portrait, so rotation does not recreate the activity or rebuild its bindings.
    /// </summary>
    [Activity(Label = "LiveSupportCheckListActivity", Theme = "@style/LightTheme.LiveSupport",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class LiveSupportCheckListActivity : GNBaseActivity<LiveAssistanceChecklistViewModel>
    {
        /// <summary>
        /// Row titles, one per checklist row; each is bound to the matching item's TopLabel.
        /// </summary>
        LabelControl _hearingAidConnectionHeaderLabel;
        LabelControl _hearingAidBatteryHeaderLabel;
        LabelControl _mobileBatteryHeaderLabel;
        LabelControl _internetHeaderLabel;
        LabelControl _microphoneHeaderLabel;
        LabelControl _cameraHeaderLabel;
        LabelControl _callPermissionLabel;
        LabelControl _fullScreenIntentLabel;

        /// <summary>
        /// Row status texts, each bound to an item's BottomLabel. _mobileConnectionStatusLabel is
        /// looked up from hearing_aids_powered_status and bound to HearingAidsPoweredItem, so it is
        /// the hearing-aid power row's status despite its name.
        /// </summary>
        LabelControl _hearingAidConnectionStatusLabel;
        LabelControl _mobileConnectionStatusLabel;
        LabelControl _mobileBatteryStatusLabel;
        LabelControl _internetStatusLabel;
        LabelControl _microphoneStatusLabel;
        LabelControl _cameraStatusLabel;
        LabelControl _callPermissionStatusLabel;
        LabelControl _fullScreenIntentStatusLabel;

        /// <summary>
        /// Free text above and below the rows: the checklist title, the top body text and the
        /// bottom text.
        /// </summary>
        LabelControl _checklistHeaderLabel;
        LabelControl _checklistBodyLabel;
        LabelControl _checklistBottomText;

        /// <summary>
        /// Per-row icons; their image comes from the item's Icon.IconName.
        /// </summary>
        ImageControl _hearingAidConnectionImage;
        ImageControl _hearingAidBatteryImage;
        ImageControl _mobileBatteryImage;
        ImageControl _internetImage;
        ImageControl _microphoneImage;
        ImageControl _cameraImage;
        ImageControl _callPermissionImage;
        ImageControl _fullScreenIntentImage;

        /// <summary>
        /// Per-row check marks; unlike the row icons, these take both an image and a tint colour
        /// from the item's CheckmarkIcon.
        /// </summary>
        ImageControl _hearingAidCheckMarkImage;
        ImageControl _hearingAidBatteryCheckMarkImage;
        ImageControl _mobileBatteryCheckMarkImage;
        ImageControl _internetCheckMarkImage;
        ImageControl _microphoneCheckMarkImage;
        ImageControl _cameraCheckMarkImage;
        ImageControl _callPermissionCheckMarkImage;
        ImageControl _fullScreenIntentCheckMarkImage;

        /// <summary>
        /// Tap targets for the four rows that can launch a dialog; the hearing-aid, mobile device
        /// and internet rows have none.
        /// </summary>
        View _clickCam;
        View _clickMic;
        View _clickCallPermission;
        View _clickFullScreenIntentPermission;

        /// <summary>
        /// Page header; it gets its own view model as DataContext instead of individual property
        /// bindings.
        /// </summary>
        HeaderControl _headerControl;

        /// <summary>
        /// Container for the whole full-screen-intent row, kept so the row can be hidden as one
        /// unit.
        /// </summary>
        RelativeLayout _fullScreenIntentLayout;

        /// <summary>
        /// Builds the view once per activity instance: inflate, look up views, then bind.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must run before any FindViewById call; until the layout is inflated every lookup
            // below would return null.
            SetContentView(Resource.Layout.layout_0_7_8_Live_Support_Checklist);

            // Each lookup casts to the control type named in the call, so the layout element with
            // that ID has to be of that type or a subclass.
            _headerControl = FindViewById<HeaderControl>(Resource.Id.header_control);

            _checklistHeaderLabel = FindViewById<LabelControl>(Resource.Id.checklist_header_label);
            _checklistBodyLabel = FindViewById<LabelControl>(Resource.Id.checklist_body_label);
            _checklistBottomText = FindViewById<LabelControl>(Resource.Id.checklist_bottom_text);
        
            _hearingAidConnectionHeaderLabel = FindViewById<LabelControl>(Resource.Id.hearing_aids_connected_header);
            _hearingAidBatteryHeaderLabel = FindViewById<LabelControl>(Resource.Id.hearing_aids_powered_header);
            _mobileBatteryHeaderLabel = FindViewById<LabelControl>(Resource.Id.mobile_device_header);
            _internetHeaderLabel = FindViewById<LabelControl>(Resource.Id.internet_connection_header);
            _microphoneHeaderLabel = FindViewById<LabelControl>(Resource.Id.microphone_header);
            _cameraHeaderLabel = FindViewById<LabelControl>(Resource.Id.camera_header);
            _callPermissionLabel = FindViewById<LabelControl>(Resource.Id.call_permission_header);
            _fullScreenIntentLabel = FindViewById<LabelControl>(Resource.Id.full_screen_intent_header);
            
            _hearingAidConnectionStatusLabel = FindViewById<LabelControl>(Resource.Id.hearing_aids_connected_status);
            // The field name says mobile connection, but the ID is the hearing-aid power status
            // view.
            _mobileConnectionStatusLabel = FindViewById<LabelControl>(Resource.Id.hearing_aids_powered_status);
            _mobileBatteryStatusLabel = FindViewById<LabelControl>(Resource.Id.mobile_device_status);
            _internetStatusLabel = FindViewById<LabelControl>(Resource.Id.internet_connection_status);
            _microphoneStatusLabel = FindViewById<LabelControl>(Resource.Id.microphone_status);
            _cameraStatusLabel = FindViewById<LabelControl>(Resource.Id.camera_status);
            _callPermissionStatusLabel = FindViewById<LabelControl>(Resource.Id.call_permission_status);
            _fullScreenIntentStatusLabel = FindViewById<LabelControl>(Resource.Id.full_screen_intent_status);

            _hearingAidConnectionImage = FindViewById<ImageControl>(Resource.Id.hearing_aid_connected_image);
            _hearingAidBatteryImage = FindViewById<ImageControl>(Resource.Id.hearing_aid_battery_image);
            _mobileBatteryImage = FindViewById<ImageControl>(Resource.Id.mobile_battery_status_image);
            _internetImage = FindViewById<ImageControl>(Resource.Id.internet_image);
            _microphoneImage = FindViewById<ImageControl>(Resource.Id.microphone_image);
            _cameraImage = FindViewById<ImageControl>(Resource.Id.camera_image);
            _callPermissionImage = FindViewById<ImageControl>(Resource.Id.call_permission_image);
            _fullScreenIntentImage = FindViewById<ImageControl>(Resource.Id.full_screen_intent_image);

            _hearingAidCheckMarkImage = FindViewById<ImageControl>(Resource.Id.hearing_aid_connected_status_image);
            _hearingAidBatteryCheckMarkImage = FindViewById<ImageControl>(Resource.Id.hearing_aid_battery_checkmark_image);
            _mobileBatteryCheckMarkImage = FindViewById<ImageControl>(Resource.Id.mobile_battery_status_checkmark_image);
            _internetCheckMarkImage = FindViewById<ImageControl>(Resource.Id.internet_checkmark_image);
            _microphoneCheckMarkImage = FindViewById<ImageControl>(Resource.Id.microphone_checkmark_image);
            _cameraCheckMarkImage = FindViewById<ImageControl>(Resource.Id.camera_checkmark_image);
            _callPermissionCheckMarkImage = FindViewById<ImageControl>(Resource.Id.call_permission_checkmark_image);
            _fullScreenIntentCheckMarkImage = FindViewById<ImageControl>(Resource.Id.full_screen_intent_checkmark_image);

            _clickCam = FindViewById<View>(Resource.Id.click_cam);
            _clickMic = FindViewById<View>(Resource.Id.click_mic);
            _clickCallPermission = FindViewById<View>(Resource.Id.click_call_permission);
            _clickFullScreenIntentPermission = FindViewById<View>(Resource.Id.click_full_screen_intent_permission);
            // The row container, not just its tap target, so the visibility binding hides the
            // icon, labels and check mark together.
            _fullScreenIntentLayout = FindViewById<RelativeLayout>(Resource.Id.full_screen_intent_item);

            // Runs last because every binding reads the fields assigned above; moving it earlier
            // would bind against null views.
            SetupBindings();
        }

        /// <summary>
        /// Passes the runtime permission result on to the base activity as well as to MAUI.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Hands the result to MAUI first, so that permission requests made through the MAUI
            // Permissions API receive their answer before the base activity handles the callback.
            global::Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Runs on the first display and again whenever the activity comes back to the foreground,
        /// for example after a system permission dialog or another screen closes.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // The null-conditional call means nothing happens if the view model exposes no
            // command; when it does, it executes on every resume, so the command has to tolerate
            // running many times.
            ViewModel.DidBecomeActiveCommand?.Execute();
        }

        /// <summary>
        /// Declares every view-to-view-model link in one binding set. Nothing is connected until
        /// Apply at the end, so any new Bind call has to come before it. Target names given as
        /// strings ("Visibility", "ImageSrc", "Tint", "Click") are resolved at run time, so a
        /// misspelt one is not caught by the compiler.
        /// </summary>
        void SetupBindings()
        {

            var bindingSet = this.CreateBindingSet<LiveSupportCheckListActivity, LiveAssistanceChecklistViewModel>();

            // The header control receives HeaderViewModel as its whole data context and binds its
            // own contents from it.
            bindingSet.Bind(_headerControl).For(v => v.DataContext).To(vm => vm.HeaderViewModel);

            // MvxVisibilityValueConverter turns the boolean into a view visibility. When
            // IsFullScreenIntentCheckRequired is true the row shows; when false it is removed from
            // layout instead of leaving a blank gap.
            bindingSet.Bind(_fullScreenIntentLayout)
            .For("Visibility")
            .To(vm => vm.IsFullScreenIntentCheckRequired)
            .WithConversion<MvxVisibilityValueConverter>();

            // Binds the label's default text target to the checklist title.
            bindingSet.Bind(_checklistHeaderLabel).To(vm => vm.CheckLabel);

            // The same string is also bound to the test-identifier target, so the label's
            // identifier follows its text. Every label below repeats this pair, and the two
            // bindings have to stay on the same source path.
            bindingSet.Bind(_checklistHeaderLabel).For(v => v.BindTestIdentifier()).To(vm => vm.CheckLabel);

            bindingSet.Bind(_checklistBodyLabel).To(vm => vm.BodyTopLabel);

            bindingSet.Bind(_checklistBodyLabel).For(v => v.BindTestIdentifier()).To(vm => vm.BodyTopLabel);

            bindingSet.Bind(_checklistBottomText).To(vm => vm.BodyBottomLabel);

            bindingSet.Bind(_checklistBottomText).For(v => v.BindTestIdentifier()).To(vm => vm.BodyBottomLabel);

            // The row title binding follows a nested path: HearingAidsConnectedItem first, then
            // its TopLabel.
            bindingSet.Bind(_hearingAidConnectionHeaderLabel).To(vm => vm.HearingAidsConnectedItem.TopLabel);

            bindingSet.Bind(_hearingAidConnectionHeaderLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.HearingAidsConnectedItem.TopLabel);

            bindingSet.Bind(_hearingAidBatteryHeaderLabel).To(vm => vm.HearingAidsPoweredItem.TopLabel);

            bindingSet.Bind(_hearingAidBatteryHeaderLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.HearingAidsPoweredItem.TopLabel);

            bindingSet.Bind(_mobileBatteryHeaderLabel).To(vm => vm.MobileDeviceItem.TopLabel);

            bindingSet.Bind(_mobileBatteryHeaderLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.MobileDeviceItem.TopLabel);

            bindingSet.Bind(_internetHeaderLabel).To(vm => vm.InternetItem.TopLabel);

            bindingSet.Bind(_internetHeaderLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.InternetItem.TopLabel);

            bindingSet.Bind(_microphoneHeaderLabel).To(vm => vm.MicrophoneItem.TopLabel);

            bindingSet.Bind(_microphoneHeaderLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.MicrophoneItem.TopLabel);

            bindingSet.Bind(_cameraHeaderLabel).To(vm => vm.CameraItem.TopLabel);

            bindingSet.Bind(_cameraHeaderLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.CameraItem.TopLabel);

            // Call-permission row title; the field is named _callPermissionLabel rather than
            // following the HeaderLabel pattern of the other rows.
            bindingSet.Bind(_callPermissionLabel).To(vm => vm.CallPermissionItem.TopLabel);

            bindingSet.Bind(_callPermissionLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.CallPermissionItem.TopLabel);

            // The full-screen-intent labels stay bound even while the row is hidden by the
            // visibility binding above.
            bindingSet.Bind(_fullScreenIntentLabel).To(vm => vm.FullScreenIntentItem.TopLabel);

            bindingSet.Bind(_fullScreenIntentLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.FullScreenIntentItem.TopLabel);

            // Status texts begin here, each paired with its row title through the same item
            // object.
            bindingSet.Bind(_hearingAidConnectionStatusLabel).To(vm => vm.HearingAidsConnectedItem.BottomLabel);

            bindingSet.Bind(_hearingAidConnectionStatusLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.HearingAidsConnectedItem.BottomLabel);

            // Binds the field named for mobile connection to the hearing-aid power row's status,
            // matching the view it was looked up from in OnCreate.
            bindingSet.Bind(_mobileConnectionStatusLabel).To(vm => vm.HearingAidsPoweredItem.BottomLabel);

            bindingSet.Bind(_mobileConnectionStatusLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.HearingAidsPoweredItem.BottomLabel);

            bindingSet.Bind(_mobileBatteryStatusLabel).To(vm => vm.MobileDeviceItem.BottomLabel);

            bindingSet.Bind(_mobileBatteryStatusLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.MobileDeviceItem.BottomLabel);

            bindingSet.Bind(_internetStatusLabel).To(vm => vm.InternetItem.BottomLabel);

            bindingSet.Bind(_internetStatusLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.InternetItem.BottomLabel);

            bindingSet.Bind(_microphoneStatusLabel).To(vm => vm.MicrophoneItem.BottomLabel);

            bindingSet.Bind(_microphoneStatusLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.MicrophoneItem.BottomLabel);

            bindingSet.Bind(_cameraStatusLabel).To(vm => vm.CameraItem.BottomLabel);

            bindingSet.Bind(_cameraStatusLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.CameraItem.BottomLabel);

            bindingSet.Bind(_callPermissionStatusLabel).To(vm => vm.CallPermissionItem.BottomLabel);

            bindingSet.Bind(_callPermissionStatusLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.CallPermissionItem.BottomLabel);

            bindingSet.Bind(_fullScreenIntentStatusLabel).To(vm => vm.FullScreenIntentItem.BottomLabel);

            bindingSet.Bind(_fullScreenIntentStatusLabel).For(v => v.BindTestIdentifier())
                .To(vm => vm.FullScreenIntentItem.BottomLabel);

            // Row icons are bound through the "ImageSrc" target to an icon name string, not to a
            // drawable. Turning that name into an image happens inside the target binding, not
            // here.
            bindingSet.Bind(_hearingAidConnectionImage).For("ImageSrc")
                .To(vm => vm.HearingAidsConnectedItem.Icon.IconName);

            bindingSet.Bind(_hearingAidBatteryImage).For("ImageSrc")
                .To(vm => vm.HearingAidsPoweredItem.Icon.IconName);

            bindingSet.Bind(_mobileBatteryImage).For("ImageSrc")
                .To(vm => vm.MobileDeviceItem.Icon.IconName);

            bindingSet.Bind(_internetImage).For("ImageSrc")
                .To(vm => vm.InternetItem.Icon.IconName);

            bindingSet.Bind(_microphoneImage).For("ImageSrc")
                .To(vm => vm.MicrophoneItem.Icon.IconName);

            bindingSet.Bind(_cameraImage).For("ImageSrc")
                .To(vm => vm.CameraItem.Icon.IconName);

            bindingSet.Bind(_callPermissionImage).For("ImageSrc")
                .To(vm => vm.CallPermissionItem.Icon.IconName);

            bindingSet.Bind(_fullScreenIntentImage).For("ImageSrc")
                .To(vm => vm.FullScreenIntentItem.Icon.IconName);


            // Each check mark takes two values from the same CheckmarkIcon: the image name and the
            // colour applied as tint. The tint is bound separately, so one image can be shown in
            // different colours depending on the row's state.
            bindingSet.Bind(_hearingAidCheckMarkImage).For("ImageSrc")
                .To(vm => vm.HearingAidsConnectedItem.CheckmarkIcon.IconName);

            // Uses NormalColor only; no other colour of the icon is bound here.
            bindingSet.Bind(_hearingAidCheckMarkImage).For("Tint")
                .To(vm => vm.HearingAidsConnectedItem.CheckmarkIcon.NormalColor);

            bindingSet.Bind(_hearingAidBatteryCheckMarkImage).For("ImageSrc")
                .To(vm => vm.HearingAidsPoweredItem.CheckmarkIcon.IconName);

            bindingSet.Bind(_hearingAidBatteryCheckMarkImage).For("Tint")
                .To(vm => vm.HearingAidsPoweredItem.CheckmarkIcon.NormalColor);

            bindingSet.Bind(_mobileBatteryCheckMarkImage).For("ImageSrc")
                .To(vm => vm.MobileDeviceItem.CheckmarkIcon.IconName);

            bindingSet.Bind(_mobileBatteryCheckMarkImage).For("Tint")
                .To(vm => vm.MobileDeviceItem.CheckmarkIcon.NormalColor);

            bindingSet.Bind(_internetCheckMarkImage).For("ImageSrc")
                .To(vm => vm.InternetItem.CheckmarkIcon.IconName);

            bindingSet.Bind(_internetCheckMarkImage).For("Tint")
                .To(vm => vm.InternetItem.CheckmarkIcon.NormalColor);

            bindingSet.Bind(_microphoneCheckMarkImage).For("ImageSrc")
                .To(vm => vm.MicrophoneItem.CheckmarkIcon.IconName);

            bindingSet.Bind(_microphoneCheckMarkImage).For("Tint")
                .To(vm => vm.MicrophoneItem.CheckmarkIcon.NormalColor);

            bindingSet.Bind(_cameraCheckMarkImage).For("ImageSrc")
                .To(vm => vm.CameraItem.CheckmarkIcon.IconName);

            bindingSet.Bind(_cameraCheckMarkImage).For("Tint")
                .To(vm => vm.CameraItem.CheckmarkIcon.NormalColor);

            bindingSet.Bind(_callPermissionCheckMarkImage).For("ImageSrc")
                .To(vm => vm.CallPermissionItem.CheckmarkIcon.IconName);

            bindingSet.Bind(_callPermissionCheckMarkImage).For("Tint")
                .To(vm => vm.CallPermissionItem.CheckmarkIcon.NormalColor);

            bindingSet.Bind(_fullScreenIntentCheckMarkImage).For("ImageSrc")
                .To(vm => vm.FullScreenIntentItem.CheckmarkIcon.IconName);

            bindingSet.Bind(_fullScreenIntentCheckMarkImage).For("Tint")
                .To(vm => vm.FullScreenIntentItem.CheckmarkIcon.NormalColor);

            // Tapping a row's tap area runs that item's DialogLaunchCommand. Only these four rows
            // respond to taps, and each is bound to its own item, so a command on another item has
            // no effect on the screen.
            bindingSet.Bind(_clickCam).For("Click").To(vm => vm.CameraItem.DialogLaunchCommand);
            bindingSet.Bind(_clickMic).For("Click").To(vm => vm.MicrophoneItem.DialogLaunchCommand);
            bindingSet.Bind(_clickCallPermission).For("Click").To(vm => vm.CallPermissionItem.DialogLaunchCommand);
            // This tap target sits inside _fullScreenIntentLayout, so it disappears with the row
            // when the check is not required.
            bindingSet.Bind(_clickFullScreenIntentPermission).For("Click").To(vm => vm.FullScreenIntentItem.DialogLaunchCommand);

            // Activates every binding declared above and pushes the current view model values into
            // the views; bindings added after this call are not part of the set.
            bindingSet.Apply();
        }
    }
}
