/*
 * Shows a modal popup with a message, an indeterminate spinner and, when the view model asks for
 * one, a divider and a button. OnCreateDialog makes the window transparent and non-cancelable.
 * OnCreateView inflates the layout, builds the controls in code and adds them to the
 * ConstraintLayout container, then binds them and applies constraints. OnResume sizes the window
 * as percentages of the screen. The Create methods store each control in a field, and Bind and
 * SetupConstraints check these fields to decide what to bind and constrain, so overrides must keep
 * setting them.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Gandalf.Classes;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.ViewModels.Common;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using System;
using System.Collections.Generic;
using GandalfTypes = Gandalf;

namespace Gandalf.Droid.Shared.Dialogs
{
    public class SpinnerPopupFragment : MvxDialogFragment<SpinnerPopupViewModel>
    {
        /// <summary>
        /// Found in the inflated layout. BackgroundColor writes to it, so that setter works only
        /// after OnCreateView.
        /// </summary>
        protected ConstraintLayout _container;
        protected LabelControl _messageLabel;
        protected ProgressBar _spinner;
        protected Dialog _dialog;
        protected ButtonControl _button;
        protected View _horizontalDivider;
        private Android.Graphics.Color _backgroundColor;

        protected virtual int ResourceLayoutId => Resource.Layout.spinner_popup;
        protected virtual int ResourceContainerId => Resource.Id.spinner_popup_container;

        public Android.Graphics.Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                _container.SetBackgroundColor(_backgroundColor);
            }
        }

        public bool AddBackground { get; set; }

        public SpinnerPopupFragment() {}
        /// <summary>
        /// Constructor used by the Xamarin/.NET Android runtime to wrap an existing Java instance.
        /// </summary>
        public SpinnerPopupFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var rootView = this.BindingInflate(ResourceLayoutId, null);
            // A layout without the container ID fails at once with ArgumentException.
            _container = rootView.FindViewById<ConstraintLayout>(ResourceContainerId)
                ?? throw new ArgumentException($"Please check that you have {nameof(FrameLayout)} in your base view.");
              
            // CreateControls is a lazy iterator. AddSubviews enumerates it, and that is when the
            // Create methods run and fill the fields, so Bind must come after this line.
            var controls = CreateControls(Context);
            _container.AddSubviews(controls);
            var set = this.CreateBindingSet<SpinnerPopupFragment, SpinnerPopupViewModel>();
            Bind(set);
            set.Apply();

            // The set is cloned after the children are added so it covers their generated IDs.
            // ApplyTo then replaces their layout with these constraints.
            var set1 = new ConstraintSet();
            set1.Clone(_container);
            SetupConstraints(set1);
            set1.ApplyTo(_container);

            return rootView;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            _dialog = base.OnCreateDialog(savedInstanceState);
            _dialog.Window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
            _dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
            _dialog.RequestWindowFeature(1);
            // Neither an outside touch nor back dismisses the dialog, so only code can close it.
            _dialog.SetCanceledOnTouchOutside(false);
            Cancelable = false;

            return _dialog;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Sizes the window from screen pixels. For example, a width of 1080 with
            // DialogWidthPercent 80 gives 1080 * 80 / 100 = 864 px. Each percent is cast to int
            // before multiplying, so any fraction is dropped. The height is fixed at the
            // max-height share.
            if (_dialog != null)
            {
                var height = Resources.DisplayMetrics.HeightPixels;
                var width = Resources.DisplayMetrics.WidthPixels;
                _dialog.Window.SetLayout((width * (int)ViewModel.DialogWidthPercent / 100),
                    (height * (int)ViewModel.DialogMaxHeightPercent / 100));
            }
        }

        protected virtual IEnumerable<View> CreateControls(Context context)
        {
            yield return CreateMessageControl(context);
            yield return CreateSpinnerControl(context);
            // ButtonVisible is read once, at creation. If it turns true later, no button or
            // divider exists; bindings can only hide or show a button that was created.
            if (ViewModel.ButtonVisible)
            {
                yield return CreateHorizontalDividerControl(context);
                yield return CreateButtonControl(context);
            }
        }

        protected virtual View CreateMessageControl(Context context)
        {
            return _messageLabel = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent),
                TextAlignment = TextAlignment.Center
            };
        }

        View CreateSpinnerControl(Context context)
        {
            // Converts dp sizes to pixels. For example, 40 dp at density 2.625 gives 105 px, with
            // the fraction truncated by the int cast.
            var height = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip,
                ViewModel.SpinnerHeight, Resources.DisplayMetrics);
            var width = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip,
                ViewModel.SpinnerWidth, Resources.DisplayMetrics);
            
            return _spinner = new ProgressBar(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(width, height),
                Indeterminate = true,
            };
        }

        protected virtual View CreateButtonControl(Context context)
        {
            _button = new ButtonControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, 1),
            };
            return _button;
        }

        protected virtual View CreateHorizontalDividerControl(Context context)
        {
            return _horizontalDivider = new View(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
                Background = CreateDividerDrawable(),
            };
        }

        protected virtual Android.Graphics.Drawables.Drawable CreateDividerDrawable()
        {
            var shapeDrawable = new Android.Graphics.Drawables.GradientDrawable();
            shapeDrawable.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
            shapeDrawable.SetColor(ViewModel.DividerBackgroundColor.ToDroidColor().ToArgb());
            // The drawable's intrinsic size is the thickness converted by GetPxValue, in both
            // directions.
            shapeDrawable.SetSize(Context.GetPxValue(ViewModel.DividerThickness), Context.GetPxValue(ViewModel.DividerThickness));
            return shapeDrawable;
        }

        protected virtual void Bind(MvxFluentBindingDescriptionSet<SpinnerPopupFragment, SpinnerPopupViewModel> set)
        {
            // The null checks let subclasses that skip a control still bind. The spinner is bound
            // unconditionally, so _spinner must exist.
            if (_messageLabel != null)
            {
                set.Bind(_messageLabel).To(vm => vm.Message);
            }

            if (_button != null)
            {
                set.Bind(_button).To(vm => vm.Button);
                set.Bind(_button).For(v => v.Enabled).To(vm => vm.Button.Enabled);
                // Only the button's visibility follows ButtonVisible. The divider stays visible
                // when the button is hidden.
                set.Bind(_button).For(v => v.Visibility).To(vm => vm.ButtonVisible).WithConversion<VisibilityValueConverter>();
            }
            
            set.Bind(_spinner).For(v => v.BindIndeterminateTint()).To(vm => vm.SpinnerColor).WithConversion<DroidColorFromColorValueConverter>();
        }

        protected virtual void SetupConstraints(ConstraintSet constraintSet)
        {
            SetupSpinnerConstraints(constraintSet);
            SetupMessageConstraints(constraintSet);
            // Divider and button constraints are added only when the button was actually created.
            if (_button != null)
            {
                SetupHorizontalDividerConstraints(constraintSet);
                SetupButtonConstraints(constraintSet);
            }
        }

        protected virtual void SetupSpinnerConstraints(ConstraintSet constraintSet)
        {
            var topMargin = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, (float)ViewModel.SpinnerTopMargin, Resources.DisplayMetrics);
            // Pinned below the parent's top by SpinnerTopMargin dp. Connecting both sides centres
            // it horizontally.
            constraintSet.Connect(_spinner.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top, topMargin);

            constraintSet.Connect(_spinner.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_spinner.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
        }

        protected virtual void SetupMessageConstraints(ConstraintSet constraintSet)
        {
            var topMargin = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, (float)ViewModel.MessageTopMargin, Resources.DisplayMetrics);
            constraintSet.Connect(_messageLabel.Id, ConstraintSet.Top, _spinner.Id, ConstraintSet.Bottom, topMargin);
            var bottomMargin = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, (float)ViewModel.MessageBottomMargin, Resources.DisplayMetrics);
            // With the button, the message's bottom aligns with the divider's bottom, offset by
            // MessageBottomMargin. This reads ButtonVisible again, so it must still match its
            // value at control creation, when _horizontalDivider was set.
            constraintSet.Connect(_messageLabel.Id, ConstraintSet.Bottom, ViewModel.ButtonVisible ? _horizontalDivider.Id : 0, ConstraintSet.Bottom, bottomMargin);

            var sideMargin = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, (float)ViewModel.MessageSideMargin, Resources.DisplayMetrics);
            constraintSet.Connect(_messageLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, sideMargin);
            constraintSet.Connect(_messageLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, sideMargin);
        }

        protected virtual void SetupButtonConstraints(ConstraintSet constraintSet)
        {
            // The button spans the full width at the parent's bottom, with a height of
            // ButtonsHeight dp.
            var buttonHeight = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.ButtonsHeight, Resources.DisplayMetrics);
            constraintSet.Connect(_button.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
            constraintSet.Connect(_button.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_button.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainHeight(_button.Id, buttonHeight);
        }

        protected virtual void SetupHorizontalDividerConstraints(ConstraintSet constraintSet)
        {
            var dividerHeight = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.DividerThickness, Resources.DisplayMetrics);
            constraintSet.Connect(_horizontalDivider.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_horizontalDivider.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // Keeps the divider directly on top of the button, so the message above ends at the
            // divider.
            constraintSet.Connect(_horizontalDivider.Id, ConstraintSet.Bottom, _button.Id, ConstraintSet.Top);
            constraintSet.ConstrainHeight(_horizontalDivider.Id, dividerHeight);
        }

    }
}
