/*
 * Builds a cancelable full-screen dialog showing an encouragement card, where every visible value
 * comes from NudgingMotivationalDialogViewModel through MvvmCross bindings. OnCreateDialog
 * supplies the translucent, animated window. OnCreateView then inflates the layout with binding
 * support, finds the title, message, image, card and button row, styles the button row and binds
 * them all. Unlike the hint dialog, no code here moves or sizes the card after layout.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Nudging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using System;
using Gandalf.Common.Theming;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Areas.Personal.Nudging
{
    /// <summary>
    /// Encouragement dialog with an image, a title, a message and bound buttons on a card over a
    /// dark background.
    /// </summary>
    [Register("gandalf.droid.areas.personal.nudging.NudgingMotivationDialogFragment")]
    public class NudgingMotivationDialogFragment : MvxDialogFragment<NudgingMotivationalDialogViewModel>
    {
        private LabelControl title;
        private LabelControl message;
        private ImageControl imagectrl;
        private CardView dlg;
        private HorizontalEqualLayout buttonsContainer;

        /// <summary>
        /// The parameterless constructor creates the fragment from managed code. The constructor
        /// below lets the Android runtime wrap an existing Java instance.
        /// </summary>
        public NudgingMotivationDialogFragment()
        {
        }

        public NudgingMotivationDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Same translucent, animated window as the hint dialog.
            var theme = Android.Resource.Style.ThemeTranslucent;

            return new Dialog(Activity, theme) { Window = { Attributes = { WindowAnimations = Resource.Style.DialogAnimation } } };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The binding context is ensured before BindingInflate, so the inflated views bind
            // against this fragment's view model.
            this.EnsureBindingContextIsSet();

            var view = this.BindingInflate(Resource.Layout.MotivationDialog, container);

            // Removes the title bar from the dialog window, and Cancelable lets the back key
            // dismiss the dialog.
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Cancelable = true;

            var _outerDialog= view.FindViewById<View>(Resource.Id.lyt_parent);
            // The full-screen parent takes the dark theme background behind the card.
            _outerDialog.SetBackgroundColor(SharedThemeManager.DarkTheme.Background.ToDroidColor());

            title = view.FindViewById<LabelControl>(Resource.Id.dialog_title);
            message = view.FindViewById<LabelControl>(Resource.Id.dialog_message);
            imagectrl = view.FindViewById<ImageControl>(Resource.Id.nudging_image);
            dlg = view.FindViewById<CardView>(Resource.Id.container);
            buttonsContainer = view.FindViewById<HorizontalEqualLayout>(Resource.Id.dialogButtonsContainer);

            // Dividers between buttons use the light theme colour. Each button item is inflated
            // from the same template the hint dialog uses.
            buttonsContainer.ShowDividers = true;
            buttonsContainer.DividerColor = SharedThemeManager.LightTheme.Divider.ToDroidColor();
            buttonsContainer.ItemTemplateId = Resource.Layout.LCNudgingDialogButtonsItem;

            var set = this.CreateBindingSet<NudgingMotivationDialogFragment, NudgingMotivationalDialogViewModel>();

            set.Bind(title).To(vm => vm.TitleViewModel);
            set.Bind(message).To(vm => vm.MessageViewModel);
            // ImageSrc is bound by its string name, so renaming that property on ImageControl
            // breaks this binding only at run time.
            set.Bind(imagectrl).For("ImageSrc").To(vm => vm.NudgingImage);

            // Colours are bound by property name here, not set through setters on the fragment as
            // the hint dialog does.
            set.Bind(buttonsContainer).For("BackgroundColor").To(vm => vm.ButtonBackgroundColor);
            set.Bind(dlg).For("CardBackgroundColor").To(vm => vm.BackgroundColor);
            // Each element of Buttons becomes one item in the row, built from the template set
            // above.
            set.Bind(buttonsContainer).For(t => t.ItemsSource).To(vm => vm.Buttons);

            // None of the bindings described above take effect until Apply runs.
            set.Apply();
            return view;
        }
    }
}
