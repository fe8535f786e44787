/*
 * Drives the "Override HI Info" page. On it, left and right device type, firmware and private
 * label id are entered and then reset, read or applied through TestPage7ViewModel commands. Two
 * segment buttons change SelectedSegment. The ViewModel enables or disables each edit box through
 * two-way Enabled bindings, while UpdateUi recolours the boxes and buttons to match the segment
 * and reruns on every ViewModel property change. Another button opens the system folder picker;
 * the result handler reads text files from the chosen folder and stores them as update or restore
 * test firmware through IPersistenceManager.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.DocumentFile.Provider;
using AndroidX.Fragment.App;
using Gandalf.Droid.Areas.TestPage;
using Gandalf.ViewModels;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters.Attributes;
using Persistence;
using CyveZo.Attributes.Hearing;
using System;
using System.ComponentModel;
using System.IO;
using AndroidApp = Android.App.Application;

namespace Gandalf.Droid.Areas.TestPage
{
    [Register("gandalf.droid.areas.testpage.TestPage7Fragment")]
    public class TestPage7Fragment : MvxFragment<TestPage7ViewModel>
    {
        /// <summary>
        /// Kept as fields because UpdateUi recolours them after creation.
        /// </summary>
        private Button _segment0Button;
        private Button _segment1Button;

        /// <summary>
        /// Kept so UpdateUi can recolour them and so they can be read after creation; their Enabled
        /// state comes from bindings.
        /// </summary>
        private EditText _leftDeviceName;
        private EditText _leftFirmware;
        private EditText _leftPrivateLabelId;
        private EditText _rightDeviceName;
        private EditText _rightFirmware;
        private EditText _rightPrivateLabelId;

        /// <summary>
        /// Request code that ties the picker started in ReadTestRFUFiles_Clicked to its result in
        /// OnActivityResult.
        /// </summary>
        const int _readFirmwareId = 1;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.fragment_test_page_7, null);

            var _titleLabel = view.FindViewById<TextView>(Resource.Id.toolbar_title);
            _titleLabel.Text = "Override HI Info";

            _segment0Button = view.FindViewById<Button>(Resource.Id.segment_0_button);
            _segment1Button = view.FindViewById<Button>(Resource.Id.segment_1_button);
            // These plain handlers run alongside the Click bindings to OnSelectSegment0 and
            // OnSelectSegment1 below. A tap therefore both executes the command and goes through
            // SegmentSelected.
            _segment0Button.Click += _segment0Button_Click;
            _segment1Button.Click += _segment1Button_Click;

            var _resetValuesButton = view.FindViewById<Button>(Resource.Id.reset_values_button);
            var _readHiButton = view.FindViewById<Button>(Resource.Id.read_hi_button);
            var _applyButton = view.FindViewById<Button>(Resource.Id.apply_button);
            var _readFromFile = view.FindViewById<Button>(Resource.Id.read_files_button);
            _readFromFile.Click += ReadTestRFUFiles_Clicked;

            _leftDeviceName     = view.FindViewById<EditText>(Resource.Id.left_new_device_type_value);
            _leftFirmware       = view.FindViewById<EditText>(Resource.Id.left_new_firmware_value);
            _leftPrivateLabelId = view.FindViewById<EditText>(Resource.Id.left_new_private_label_id_value);
            _rightDeviceName    = view.FindViewById<EditText>(Resource.Id.right_new_device_type_value);
            _rightFirmware      = view.FindViewById<EditText>(Resource.Id.right_new_firmware_value);
            _rightPrivateLabelId = view.FindViewById<EditText>(Resource.Id.right_new_private_label_id_value);

            var set = this.CreateBindingSet<TestPage7Fragment, TestPage7ViewModel>();

            set.Bind(_resetValuesButton).For("Click").To(vm => vm.OnResetValuesAction);
            set.Bind(_readHiButton).For("Click").To(vm => vm.OnReadHiAction);
            set.Bind(_applyButton).For("Click").To(vm => vm.OnApplyAction);

            set.Bind(_segment0Button).For("Click").To(vm => vm.OnSelectSegment0);
            set.Bind(_segment1Button).For("Click").To(vm => vm.OnSelectSegment1);

            // TwoWay on Enabled lets the ViewModel switch each box on or off and copies any change
            // on the view back.
            set.Bind(_leftDeviceName).For(t => t.Enabled).To(vm => vm.LeftDeviceNameEnabled).TwoWay();
            set.Bind(_leftFirmware).For(t => t.Enabled).To(vm => vm.LeftFirmwareEnabled).TwoWay();
            set.Bind(_leftPrivateLabelId).For(t => t.Enabled).To(vm => vm.LeftPrivateLabelIdEnabled).TwoWay();
            set.Bind(_rightDeviceName).For(t => t.Enabled).To(vm => vm.RightDeviceNameEnabled).TwoWay();
            set.Bind(_rightFirmware).For(t => t.Enabled).To(vm => vm.RightFirmwareEnabled).TwoWay();
            set.Bind(_rightPrivateLabelId).For(t => t.Enabled).To(vm => vm.RightPrivateLabelIdEnabled).TwoWay();

            set.Apply();

            // Subscribed after the fields are assigned because UpdateUi dereferences them. Any
            // property change, whatever its name, repaints the page.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            // Every edit in any of the six boxes notifies the ViewModel through
            // TextFieldValueChanged.
            _leftDeviceName.AfterTextChanged += OnAfterTextChanged;
            _leftFirmware.AfterTextChanged += OnAfterTextChanged;
            _leftPrivateLabelId.AfterTextChanged += OnAfterTextChanged;
            _rightDeviceName.AfterTextChanged += OnAfterTextChanged;
            _rightFirmware.AfterTextChanged += OnAfterTextChanged;
            _rightPrivateLabelId.AfterTextChanged += OnAfterTextChanged;

            // Paints the starting colours from the current SelectedSegment, since no property
            // change need arrive before the page shows.
            UpdateUi();

            return view;
        }

        private void ReadTestRFUFiles_Clicked(object sender, EventArgs e)
        {
            // Passed to the picker as its starting-location hint.
            var initialFolderPath = "/sdcard/rfu";

            Intent folderPickerIntent = new (Intent.ActionOpenDocumentTree);
            folderPickerIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
            folderPickerIntent.PutExtra(DocumentsContract.ExtraInitialUri, initialFolderPath);
            StartActivityForResult(folderPickerIntent, _readFirmwareId);
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only the folder-picker request is handled; other request codes do nothing beyond the
            // base call.
            switch (requestCode)
            {
                case _readFirmwareId:
                    // No data or URI means no folder came back, as when the picker is cancelled,
                    // and nothing is stored.
                    if (data?.Data == null)
                    {
                        break;
                    }
                    var persistService = Mvx.IoCProvider.GetSingleton<IPersistenceManager>();
                    Android.Net.Uri uri = data.Data;
                    var documentTree = DocumentFile.FromTreeUri(AndroidApp.Context, uri);
                    // Only direct children of the chosen folder are listed; subfolders are not
                    // entered.
                    DocumentFile[] subfiles = documentTree.ListFiles();
                    foreach (var file in subfiles)
                    {
                        Stream stream = Context.ContentResolver?.OpenInputStream(file.Uri);
                        var reader = new StreamReader(stream);

                        // Names are matched case-sensitively by substring. "update" is checked
                        // first, so a name containing both words counts as update, and a file
                        // matching neither is opened but not read. Each match passes its full text
                        // under its key, so several matching files mean one SetTestFirmwareData
                        // call each.
                        if(file.Name.Contains("update"))
                        {
                            var rfu = reader.ReadToEnd();
                            persistService.SetTestFirmwareData("update_firmware", rfu);
                        }
                        else if (file.Name.Contains("restore"))
                        {
                            var rfu = reader.ReadToEnd();
                            persistService.SetTestFirmwareData("restore_firmware", rfu);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reruns UpdateUi on every property change, so the colours follow SelectedSegment however
        /// it changes.
        /// </summary>
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateUi();
        }

        private void _segment1Button_Click(object sender, System.EventArgs e)
        {
            SegmentSelected(1);
        }

        private void _segment0Button_Click(object sender, System.EventArgs e)
        {
            SegmentSelected(0);
        }

        /// <summary>
        /// Tapping the segment already selected does nothing. Otherwise the ViewModel is told, with
        /// false as the second argument, and the colours refresh at once.
        /// </summary>
        private void SegmentSelected(int selected)
        {
            if (selected == ViewModel.SelectedSegment)
            {
                return;
            }
            ViewModel.SelectSegment(selected, false);
            UpdateUi();
        }

        void UpdateUi()
        {
            // With segment 0 the edit boxes are transparent, button 0 gray and button 1 dark gray.
            // With segment 1 the boxes turn gray and the button colours swap. Any other value
            // leaves both buttons dark gray and the boxes gray.
            var segment0Color = ViewModel.SelectedSegment == 0 ? Color.Transparent : Color.Gray;
            var btn0Color = ViewModel.SelectedSegment == 0 ? Color.Gray : Color.DarkGray;
            var btn1Color = ViewModel.SelectedSegment == 1 ? Color.Gray : Color.DarkGray;

            _leftDeviceName.SetBackgroundColor(segment0Color);
            _leftFirmware.SetBackgroundColor(segment0Color);
            _leftPrivateLabelId.SetBackgroundColor(segment0Color);
            _rightDeviceName.SetBackgroundColor(segment0Color);
            _rightFirmware.SetBackgroundColor(segment0Color);
            _rightPrivateLabelId.SetBackgroundColor(segment0Color);

            _segment0Button.SetBackgroundColor(btn0Color);
            _segment1Button.SetBackgroundColor(btn1Color);
        }

        /// <summary>
        /// Fires on any text change in the six boxes, including changes made in code.
        /// </summary>
        private void OnAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            ViewModel.TextFieldValueChanged();
        }
    }
}
