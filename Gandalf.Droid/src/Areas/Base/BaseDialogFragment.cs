/*
 * Builds a configurable MvvmCross dialog fragment in code: OnCreateDialog sets up a borderless,
 * non-cancelable window, then OnCreateView inflates a layout, fills its ConstraintLayout with
 * title, optional message, custom area, divider and button row, binds them to the view model, and
 * positions them with one ConstraintSet. The control factories store each view in a protected
 * field, and Bind and the constraint methods read those fields, so they only work after the
 * controls are created. OnStart and OnResume then adjust dimming and size the window as a
 * percentage of the screen. Subclasses override the virtual factories and hooks to change parts of
 * the dialog.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Base;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Areas.Base
{
    /// <summary>
    /// TFragment must be the concrete subclass itself, because OnCreateView casts this to TFragment
    /// to create the binding set; any other type argument makes that cast yield null.
    /// </summary>
    public abstract class BaseDialogFragment<TFragment, TViewModel> : MvxDialogFragment<TViewModel>
    where TFragment : BaseDialogFragment<TFragment, TViewModel>
    where TViewModel : BaseDialogViewModel
    {
        protected ConstraintLayout _container;
        protected LabelControl _titleLabel;
        protected LabelControl _messageLabel;
        protected ButtonControl _primaryButton;
        protected ButtonControl _secondaryButton;
        protected ButtonControl _tertiaryButton;
        protected LinearLayout _buttonsContainer;
        protected ConstraintLayout _dialogContainer;
        protected ConstraintLayout _customContainer;
        protected View _horizontalDivider;
        /// <summary>
        /// Kept from OnCreateDialog so OnResume can resize the window; it is null until the
        /// framework has created the dialog.
        /// </summary>
        protected Dialog _dialog;
        /// <summary>
        /// Backing field for BackgroundColor; it only records the last value assigned.
        /// </summary>
        Color _backgroundColor;

        public BaseDialogFragment ()
        {
        }

        /// <summary>
        /// Constructor the Xamarin.Android runtime uses to wrap an existing Java-side instance.
        /// </summary>
        public BaseDialogFragment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView (inflater, container, savedInstanceState);

            // Inflated with a null root, so the layout's root is not attached here; the framework
            // adds the returned view.
            var view = this.BindingInflate (ResourceLayoutId, null);

            // Every later step adds to and constrains this container, so a layout without the
            // expected ConstraintLayout id fails here instead of later.
            _container = view.FindViewById<ConstraintLayout> (ResourceContainerId) ?? throw new ArgumentException ("Please check that you have FrameLayout in your base view.");

            // CreateControls is an iterator, so no control exists and no field is assigned until
            // AddSubviews enumerates the sequence; Bind and SetupConstraints below read those
            // fields and must stay after this line.
            var dialogControls = CreateControls (Context);
            _container.AddSubviews (dialogControls);

            // Bindings are applied before constraints; both need only the field references, not
            // the final layout.
            var set = (this as TFragment).CreateBindingSet<TFragment, TViewModel> ();
            Bind (set);
            set.Apply ();

            var constraintSet = new ConstraintSet ();
            // Cloning after the controls were added copies their generated ids and current
            // parameters, so the connections SetupConstraints adds replace rather than drop them
            // when applied.
            constraintSet.Clone (_container);
            SetupConstraints (constraintSet);
            constraintSet.ApplyTo (_container);

            return view;
        }

        public override Dialog OnCreateDialog (Bundle savedInstanceState)
        {
            _dialog = base.OnCreateDialog (savedInstanceState);
            _dialog.Window.Attributes.WindowAnimations = Resource.Style.LeftDialogAnimation;
            _dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));
            _dialog.RequestWindowFeature (1);
            // Together with Cancelable = false, neither a tap outside nor the back key dismisses
            // the dialog; only actions of the view model can close it.
            _dialog.SetCanceledOnTouchOutside (false);
            Cancelable = false;

            return _dialog;
        }

        public override void OnStart ()
        {
            base.OnStart ();
            // AddBackground is set by the binding applied in OnCreateView, which runs before
            // OnStart, so the bound value is already present here.
            if (!AddBackground) {
                RemoveDimAroundDialog ();
            }
        }

        public override void OnResume ()
        {
            base.OnResume ();

            if (_dialog != null) {
                var screenHeight = Resources.DisplayMetrics.HeightPixels;
                var screenWidth = Resources.DisplayMetrics.WidthPixels;
                // Multiplying before dividing keeps integer division from losing the percentage: a
                // 1080 px wide screen at 90 percent gives 1080 * 90 / 100 = 972 px, whereas 90 /
                // 100 alone would be 0. The percentages are truncated to int first, and the height
                // is set to exactly that share of the screen.
                _dialog.Window.SetLayout (screenWidth * (int)ViewModel.DialogWidthPercent / 100, screenHeight * (int)ViewModel.DialogMaxHeightPercent / 100);
            }
        }

        /// <summary>
        /// Layout resource id which will be inflated later
        /// </summary>
        protected virtual int ResourceLayoutId => Resource.Layout.DialogLayout;
        /// <summary>
        /// ConstraintLayout resource id which should be part of ResourceLayoutId layout
        /// </summary>
        protected virtual int ResourceContainerId => Resource.Id.DialogContainer;
        public Color BackgroundColor {
            get => _backgroundColor;
            // Applies the color to _container immediately, so it may only be set after
            // OnCreateView has assigned _container; earlier it throws a NullReferenceException.
            set => _container.SetBackgroundColor (_backgroundColor = value);
        }

        /// <summary>
        /// Bound from the view model in Bind; false makes OnStart remove the dim behind the dialog.
        /// </summary>
        public bool AddBackground { get; set; }

        protected virtual IEnumerable<View> CreateControls (Context context)
        {
            // The yield order is only the child order in the container; the on-screen positions
            // come from SetupConstraints.
            yield return CreateTitleControl (context);

            // Must agree with the check in SetupConstraints: when the message is hidden,
            // _messageLabel stays null and its constraints are skipped.
            if (ViewModel.MessageVisible) {
                yield return CreateMessageControl (context);
            }
            yield return CreateCustomControl (context);
            yield return CreateHorizontalDividerControl (context);
            yield return CreateButtonViewControl (context);
        }

        /// <summary>
        /// A width of 0 acts as match-constraints inside the ConstraintLayout, so the start and end
        /// connections in SetupTitleConstraints decide the label's width.
        /// </summary>
        protected virtual View CreateTitleControl (Context context)
        => _titleLabel = new LabelControl (context) {
            Id = View.GenerateViewId (),
            LayoutParameters = new ViewGroup.LayoutParams (0, ViewGroup.LayoutParams.WrapContent),
            TextAlignment = TextAlignment.Center,
        };

        protected virtual View CreateMessageControl (Context context)
        => _messageLabel = new LabelControl (context) {
            Id = View.GenerateViewId (),
            LayoutParameters = new ViewGroup.LayoutParams (0, ViewGroup.LayoutParams.WrapContent),
            TextAlignment = TextAlignment.Center,
        };

        /// <summary>
        /// Also 0 wide so its start and end constraints stretch it across the dialog; its content
        /// comes from AddCustomContainerControlContent.
        /// </summary>
        protected virtual View CreateCustomControl (Context context)
        {
            _customContainer = new ConstraintLayout (context) {
                Id = View.GenerateViewId (),
                LayoutParameters = new ViewGroup.LayoutParams (0, ViewGroup.LayoutParams.WrapContent)
            };

            AddCustomContainerControlContent (context);
            return _customContainer;
        }

        /// <summary>
        /// Override this method to create custom control content and to add to the _customContainer
        /// </summary>
        /// <param name="context"></param>
        protected virtual void AddCustomContainerControlContent (Context context)
        {
        }

        /// <summary>
        /// _buttonsContainer is assigned before any button is created, which the secondary and
        /// tertiary factories rely on when they set its divider drawable.
        /// </summary>
        protected virtual View CreateButtonViewControl (Context context)
        {
            _buttonsContainer = new LinearLayout (context) {
                Id = View.GenerateViewId (),
                LayoutParameters = new ViewGroup.LayoutParams (0, ViewGroup.LayoutParams.WrapContent),
                Orientation = ViewModel.VerticalButtonAlignment ? Orientation.Vertical : Orientation.Horizontal,
                ShowDividers = ShowDividers.Middle
            };

            // Vertical stacks primary, secondary, tertiary from top to bottom; horizontal adds
            // them in reverse, so the primary button ends up last, at the end side of the row.
            if (ViewModel.VerticalButtonAlignment) {
                // The primary button is always created; whether it shows is decided by the
                // PrimaryActionVisible binding. With only the primary button no divider drawable
                // is set, so ShowDividers.Middle draws nothing.
                _buttonsContainer.AddView (CreatePrimaryButtonControl (context));

                if (ViewModel.SecondaryActionVisible) {
                    _buttonsContainer.AddView (CreateSecondaryButtonControl (context));
                }

                if (ViewModel.TertiaryActionVisible) {
                    _buttonsContainer.AddView (CreateTertiaryButtonControl (context));
                }
            } else {
                if (ViewModel.TertiaryActionVisible) {
                    _buttonsContainer.AddView (CreateTertiaryButtonControl (context));
                }

                if (ViewModel.SecondaryActionVisible) {
                    _buttonsContainer.AddView (CreateSecondaryButtonControl (context));
                }

                _buttonsContainer.AddView (CreatePrimaryButtonControl (context));
            }


            return _buttonsContainer;
        }

        /// <summary>
        /// Size 0 along the row's axis with weight 1 makes the buttons share the space equally, for
        /// example three horizontal buttons each take a third of the width.
        /// </summary>
        protected virtual View CreatePrimaryButtonControl (Context context) 
        => _primaryButton = new ButtonControl (context) {
            Id = View.GenerateViewId (),
            LayoutParameters = ViewModel.VerticalButtonAlignment ? new LinearLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, 0, 1) : new LinearLayout.LayoutParams (0, ViewGroup.LayoutParams.MatchParent, 1),
        };

        protected virtual View CreateSecondaryButtonControl (Context context)
        {
            _secondaryButton = new ButtonControl (context) {
                Id = View.GenerateViewId (),
                LayoutParameters = ViewModel.VerticalButtonAlignment ? new LinearLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, 0, 1) : new LinearLayout.LayoutParams (0, ViewGroup.LayoutParams.MatchParent, 1),
            };

            // Setting the divider here means a gap is drawn only once a second button exists; each
            // call builds a new drawable.
            _buttonsContainer.SetDividerDrawable (CreateDividerDrawable ());

            return _secondaryButton;
        }

        protected virtual View CreateTertiaryButtonControl (Context context)
        {
            _tertiaryButton = new ButtonControl (context) {
                Id = View.GenerateViewId (),
                LayoutParameters = ViewModel.VerticalButtonAlignment ? new LinearLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, 0, 1) : new LinearLayout.LayoutParams (0, ViewGroup.LayoutParams.MatchParent, 1),
            };

            _buttonsContainer.SetDividerDrawable (CreateDividerDrawable ());

            return _tertiaryButton;
        }

        protected virtual View CreateHorizontalDividerControl (Context context)
        => _horizontalDivider = new View (context) {
            Id = View.GenerateViewId (),
            LayoutParameters = new ViewGroup.LayoutParams (0, 0),
            Background = CreateDividerDrawable ()
        };

        protected virtual void Bind (MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            // The null checks let this method run when a control was never created, such as the
            // hidden message label or controls an override leaves out.
            if (_titleLabel != null) {
                set.Bind (_titleLabel).To (vm => vm.Title);
            }

            if (_messageLabel != null) {
                set.Bind (_messageLabel).To (vm => vm.Message);
                // Visibility follows Message.Visible after creation, while MessageVisible only
                // decides whether the label is created at all.
                set.Bind (_messageLabel).For (v => v.BindVisible ()).To (vm => vm.Message.Visible);
            }

            if (_primaryButton != null) {
                set.Bind (_primaryButton).To (vm => vm.PrimaryAction);
                set.Bind (_primaryButton).For (v => v.Enabled).To (vm => vm.PrimaryAction.Enabled);
                // Each button gets three bindings: its action, its enabled state from that action,
                // and its visibility converted from a bool by VisibilityValueConverter.
                set.Bind (_primaryButton).For (v => v.Visibility).To (vm => vm.PrimaryActionVisible).WithConversion<VisibilityValueConverter> ();
            }

            if (_secondaryButton != null) {
                set.Bind (_secondaryButton).To (vm => vm.SecondaryAction);
                set.Bind (_secondaryButton).For (v => v.Enabled).To (vm => vm.SecondaryAction.Enabled);
                set.Bind (_secondaryButton).For (v => v.Visibility).To (vm => vm.SecondaryActionVisible).WithConversion<VisibilityValueConverter> ();
            }

            if (_tertiaryButton != null) {
                set.Bind (_tertiaryButton).To (vm => vm.TertiaryAction);
                set.Bind (_tertiaryButton).For (v => v.Enabled).To (vm => vm.TertiaryAction.Enabled);
                set.Bind (_tertiaryButton).For (v => v.Visibility).To (vm => vm.TertiaryActionVisible).WithConversion<VisibilityValueConverter> ();
            }
            // Binds onto the fragment itself, feeding the AddBackground property that OnStart
            // reads.
            set.Bind (this).For (v => v.AddBackground).To (vm => vm.AddBackground);
        }

        /// <summary>
        /// Override to setup specific constraints to specified controls
        /// </summary>
        /// <param name="constraintSet"></param>
        protected virtual void SetupConstraints (ConstraintSet constraintSet)
        {
            // Title at the top, message below it, buttons pinned to the bottom, the divider just
            // above the buttons, and the custom area filling between the text and the divider.
            SetupTitleConstraints (constraintSet);

            if (ViewModel.MessageVisible) {
                SetupMessageConstraints (constraintSet);
            }

            SetupHorizontalDividerConstraints (constraintSet);
            SetupCustomConstraints (constraintSet);
            SetupButtonContainerConstraints (constraintSet);
        }

        /// <summary>
        /// Override if you want to add you own title control constraints
        /// </summary>
        /// <param name="constraintSet"></param>
        protected virtual void SetupTitleConstraints (ConstraintSet constraintSet)
        {
            // ApplyDimension converts dp to pixels with the screen density, for example 16 dp at
            // density 2.0 gives 32 px; the cast truncates any fraction.
            int topMargin = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, ViewModel.TitleTopMargin, Resources.DisplayMetrics);
            int sideMargin = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, ViewModel.TitleLeftMargin, Resources.DisplayMetrics);

            constraintSet.Connect (_titleLabel.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top, topMargin);
            constraintSet.Connect (_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, sideMargin);
            // The same TitleLeftMargin value pads both start and end, so the title is inset
            // symmetrically.
            constraintSet.Connect (_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, sideMargin);
        }

        /// <summary>
        /// Override if you want to add you own message control constraints
        /// </summary>
        /// <param name="constraintSet"></param>
        protected virtual void SetupMessageConstraints (ConstraintSet constraintSet)
        {
            // The side margin also comes from TitleLeftMargin, keeping the message aligned with
            // the title.
            int topMargin = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, ViewModel.MessageTopMargin, Resources.DisplayMetrics);
            int sideMargin = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, ViewModel.TitleLeftMargin, Resources.DisplayMetrics);

            constraintSet.Connect (_messageLabel.Id, ConstraintSet.Top, _titleLabel.Id, ConstraintSet.Bottom, topMargin);
            constraintSet.Connect (_messageLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, sideMargin);
            constraintSet.Connect (_messageLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, sideMargin);
        }

        protected virtual void SetupCustomConstraints(ConstraintSet constraintSet)
        {
            int bottomMargin = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, ViewModel.CustomBottomMargin, Resources.DisplayMetrics);

            constraintSet.Connect(_customContainer.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_customContainer.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // The anchor has to match the MessageVisible check, because _messageLabel is null when
            // the message was not created.
            constraintSet.Connect(_customContainer.Id, ConstraintSet.Top, ViewModel.MessageVisible ? _messageLabel.Id : _titleLabel.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_customContainer.Id, ConstraintSet.Bottom, _horizontalDivider.Id, ConstraintSet.Top, bottomMargin);

            // Runs inside the outer constraint pass, before the container's set is applied, and
            // only changes the children of _customContainer.
            ApplyCustomConstraintsToCustomControl();
        }

        /// <summary>
        /// A separate ConstraintSet is needed because the outer set describes only the direct
        /// children of _container, not the views inside _customContainer.
        /// </summary>
        protected virtual void ApplyCustomConstraintsToCustomControl()
        {
            var constraintSet = new ConstraintSet();
            constraintSet.Clone (_customContainer);

            SetupCustomControlConstraints(constraintSet);

            constraintSet.ApplyTo (_customContainer);
        }

        /// <summary>
        /// Empty hook: by default the custom container's children keep their own constraints.
        /// </summary>
        protected virtual void SetupCustomControlConstraints(ConstraintSet constraintSet)
        {
        }

        protected virtual void SetupButtonContainerConstraints (ConstraintSet constraintSet)
        {
            int height = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, ViewModel.ButtonsHeight, Resources.DisplayMetrics);

            // Only the bottom is connected, so the button row sits on the dialog's bottom edge
            // with a fixed height converted from ButtonsHeight in dp.
            constraintSet.Connect (_buttonsContainer.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
            constraintSet.Connect (_buttonsContainer.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect (_buttonsContainer.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainHeight (_buttonsContainer.Id, height);
        }

        /// <summary>
        /// Override if you want to add you own horizontal divider constraints
        /// </summary>
        /// <param name="constraintSet"></param>
        protected virtual void SetupHorizontalDividerConstraints (ConstraintSet constraintSet)
        {
            int thickness = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, ViewModel.DividerThickness, Resources.DisplayMetrics);

            constraintSet.Connect (_horizontalDivider.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect (_horizontalDivider.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // The divider has no top connection; it hangs from the button row's top edge, and the
            // custom area connects its bottom to the divider.
            constraintSet.Connect (_horizontalDivider.Id, ConstraintSet.Bottom, _buttonsContainer.Id, ConstraintSet.Top);
            constraintSet.ConstrainHeight (_horizontalDivider.Id, thickness);
        }

        /// <summary>
        /// Used both as the horizontal divider's background and as the gap drawable between
        /// buttons; SetSize gives it an intrinsic size, which the button row uses as the divider's
        /// width or height.
        /// </summary>
        protected virtual Drawable CreateDividerDrawable () 
        {
            GradientDrawable drawable = new GradientDrawable ();
            drawable.SetShape (ShapeType.Rectangle);
            drawable.SetColor (ViewModel.DividerBackgroundColor.ToDroidColor().ToArgb());
            // Both dimensions use the thickness, so the drawable fits between buttons in either
            // orientation.
            drawable.SetSize (Context.GetPxValue (ViewModel.DividerThickness), Context.GetPxValue (ViewModel.DividerThickness));

            return drawable;
        }

        protected virtual void RemoveDimAroundDialog ()
        {
            // Reads the window through the framework's Dialog property rather than the _dialog
            // field.
            var window = Dialog.Window;
            var windowParameters = window.Attributes;
            windowParameters.DimAmount = 0;
            windowParameters.Flags |= WindowManagerFlags.DimBehind;
            // The window parameters are assigned back because changing the copy read from
            // Attributes does not by itself update the window.
            window.Attributes = windowParameters;
        }
    }
}
