/*
 * Shows a DialogViewModel as a title-less dialog that cannot be cancelled, with its title,
 * message, icon, background colour and buttons all supplied by bindings. OnCreateView inflates the
 * layout, styles the dividers in the button container and binds view model properties to the
 * views. The Buttons binding targets the fragment itself, and its setter rebuilds the button row.
 * OnCreateDialog sets the window animation and turns off cancelling. OnStart removes the
 * background dim and, when the view model gives a YOffset, pins the dialog to the top at that
 * offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using Orientation = Android.Widget.Orientation;

namespace Gandalf.Droid.Shared.Dialogs
{
    [Register("gandalf.droid.shared.dialogs.GNDialogFragment")]
    public class GNDialogFragment : MvxDialogFragment<DialogViewModel>
    {
        /// <summary>
        /// OnCreateView fills these fields and AddButtons uses them; one LayoutParams instance is
        /// reconfigured for each button as it is added.
        /// </summary>
        private LinearLayout _buttonsContainer;
        private LinearLayout.LayoutParams _buttonLayoutParams;

        #region Constructor

        public GNDialogFragment()
        {
        }

        public GNDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Lifecycle 

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Sets up the binding context that BindingInflate uses to bind the inflated layout to
            // this fragment's view model.
            this.EnsureBindingContextIsSet();
            var view = this.BindingInflate(Resource.Layout.FragmentDialog, container);
            var titleTextView = view.FindViewById<LabelControl>(Resource.Id.TitleTextView);
            var messageTextView = view.FindViewById<LabelControl>(Resource.Id.MessageTextView);
            _buttonsContainer = view.FindViewById<LinearLayout>(Resource.Id.ButtonsContainer);
            var divider = view.FindViewById<View>(Resource.Id.VerticalDivider);
            var imageView = view.FindViewById<ImageControl>(Resource.Id.Icon);

            // With ShowDividers.Middle, dividers appear only between buttons, never before the
            // first or after the last.
            _buttonsContainer.SetDividerDrawable(CreateDividerDrawable());
            _buttonsContainer.ShowDividers = ShowDividers.Middle;
            _buttonLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
            divider.SetBackgroundColor(SharedThemeManager.LightTheme.Divider.ToDroidColor());
            
            var bindingSet = this.CreateBindingSet<GNDialogFragment, DialogViewModel>();
            
            bindingSet.Bind(view).For(v => v.BindTestIdentifier()).To(vm => vm.DialogUITestID);
            bindingSet.Bind(titleTextView).To(vm => vm.TitleViewModel);
            // BackgroundColor is bound by property name, and the view model's colour value is
            // converted to an Android colour.
            bindingSet.Bind(view).For("BackgroundColor").To(vm => vm.BackgroundColor).WithConversion(new DroidColorFromColorValueConverter());
            bindingSet.Bind(messageTextView).To(vm => vm.MessageViewModel);
            bindingSet.Bind(imageView).To(vm => vm.Icon);
            // AddButtons sizes buttons from the orientation the container has when Buttons is set,
            // so a later orientation change does not resize buttons that already exist.
            bindingSet.Bind(_buttonsContainer).For(t => t.Orientation).To(vm => vm.Orientation)
                .WithConversion(new OrientationValueConverter());
            // Bind() with no view targets the fragment, so the view model's button list arrives
            // through the Buttons setter.
            bindingSet.Bind().For(t => t.Buttons).To(vm => vm.Buttons);

            bindingSet.Apply();

            return view;
        }

        private Drawable CreateDividerDrawable()
        {
            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetShape(ShapeType.Rectangle);
            gradientDrawable.SetColor(SharedThemeManager.LightTheme.Divider.ToDroidColor().ToArgb());
            // The drawable's size gives the divider thickness, GetPxValue(1) in both directions,
            // so the same drawable works whether buttons sit in a row or a column.
            gradientDrawable.SetSize(Context.GetPxValue(1), Context.GetPxValue(1));

            return gradientDrawable;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // Turning off both outside-touch cancel and Cancelable means neither a touch outside
            // the dialog nor the back key dismisses it.
            dialog.SetCanceledOnTouchOutside(false);
            Cancelable = false;

            return dialog;
        }

        public override void OnStart()
        {
            base.OnStart();
            RemoveDimAroundDialog();
            // The dialog is repositioned only when the view model supplies a YOffset; otherwise it
            // keeps its default placement.
            if (ViewModel?.YOffset != null)
            {
                if (ViewModel.YOffset != null)
                {
                    PositionDialogBasedOnVievModel();
                }
            }
        }

        #endregion
        

        private void RemoveDimAroundDialog()
        {
            var window = Dialog.Window;
            var layoutParameters = window.Attributes;
            // DimAmount 0 with DimBehind set leaves the content behind the dialog undarkened.
            layoutParameters.DimAmount = 0;
            layoutParameters.Flags |= WindowManagerFlags.DimBehind;
            window.Attributes = layoutParameters;
        }

        private void PositionDialogBasedOnVievModel()
        {
            Dialog.Window.SetGravity(GravityFlags.Top | GravityFlags.CenterHorizontal);
            var layoutParameters = Dialog.Window.Attributes;
            // YOffset is in dp and becomes a pixel offset from the top edge; for example, 24 dp at
            // density 2 gives 48 px.
            layoutParameters.Y = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)ViewModel.YOffset, Resources.DisplayMetrics);
            Dialog.Window.Attributes = layoutParameters;
        }

        private void AddButtons(List<DialogButtonViewModel> buttons)
        {
            // Existing buttons are removed first, so each assignment replaces the whole row.
            _buttonsContainer.RemoveAllViews();
            foreach (var buttonViewModel in buttons)
            {
                // Each ButtonControl binds to its own button view model through DataContext.
                var button = new ButtonControl(Context) { DataContext = buttonViewModel };

                // In a horizontal row each button gets width 0 and weight 1, so the buttons share
                // the width equally; in a column each button takes the full width.
                if (_buttonsContainer.Orientation == Orientation.Horizontal)
                {
                    _buttonLayoutParams.Weight = 1;
                    _buttonLayoutParams.Width = 0;
                }
                else
                {
                    _buttonLayoutParams.Weight = 0;
                    _buttonLayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
                }

                _buttonsContainer.AddView(button, _buttonLayoutParams);
            }
        }

        #region Bindable 

        public List<DialogButtonViewModel> Buttons
        {
            // Reading always returns null, and assigning null clears all buttons.
            get => null;
            set => AddButtons(value ?? Enumerable.Empty<DialogButtonViewModel>().ToList());
        }

        #endregion
    }
}
