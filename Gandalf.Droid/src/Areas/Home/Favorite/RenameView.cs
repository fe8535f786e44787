/*
 * Edits a favorite's name inside an inflated card that holds icons, a text field, a clear-text
 * icon and an error label. After inflation, the child views are looked up and bound straight away
 * if a data context exists; otherwise binding waits until one arrives. The name binds two-way to
 * FavoriteViewModel.Name, and every text change is also sent to EditTextChangeCommand. Tapping the
 * clear icon runs ClearTextCommand through its binding and also asks the keyboard to show for the
 * text field.
 */
namespace Gandalf.Droid.Areas.Home.Favorite
{
    using AndroidX.CardView.Widget;
    using Android.Content;
    using Android.Runtime;
    using Android.Text;
    using Android.Util;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;
    using FFImageLoading.Extensions;
    using Gandalf.Droid.Extensions;
    using Gandalf.Droid.Shared.GNBindableLayouts;
    using Gandalf.Droid.Shared.ViewControls;
    using Gandalf.ViewModels.Favorites;
    using MvvmCross.Binding.BindingContext;
    using CyveZo.App.Common.Themes;
    using System;
    using InputMethodManager = Android.Views.InputMethods.InputMethodManager;

    [Register("RenameView")]
    public class RenameView : GNRelativeLayout<SectionRenameViewModel>
    {
        private CardView _cardRenameContainer;
        private ImageControl _baseIcon;
        private EditText _editText;
        private ImageControl _centerIcon;
        private ImageControl _clearTextIcon;
        private LabelControl _errorLabel;
        private InputMethodManager imm;

        public RenameView(Context context) : base(context) { Initialize(); }
        public RenameView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public RenameView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        private void Initialize()
        {

            // Lets the layout itself take focus, including from touch.
            Focusable = true;
            FocusableInTouchMode = true;
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            _cardRenameContainer = FindViewById<CardView>(Resource.Id.cardRenameContainer);
            _baseIcon = FindViewById<ImageControl>(Resource.Id.baseIcon);
            _centerIcon = FindViewById<ImageControl>(Resource.Id.centerIcon);
            _editText = FindViewById<EditText>(Resource.Id.featureNameEditText);
            _clearTextIcon = FindViewById<ImageControl>(Resource.Id.clearEditTextIcon);
            _errorLabel = FindViewById<LabelControl>(Resource.Id.errorLabelControl);

            // The data context may already be set when inflation finishes; the direct call covers
            // that case, and DelayBind covers a context set later.
            if (DataContext != null)
            {
                BindView();
            }
            else
            {
                this.DelayBind(BindView);
            }
        }

        private void BindView()
        {
            // Without a data context there is nothing to bind to.
            if (DataContext == null)
                return;

            var set = this.CreateBindingSet<RenameView, SectionRenameViewModel>();

            set
                .Bind(_cardRenameContainer)
                .For("CardBackgroundColor")
                .To(vm => vm.CardViewBackgroundColor);

            set
                .Bind(_baseIcon)
                .To(vm => vm.BaseIcon);

            set
                .Bind(_centerIcon)
                .To(vm => vm.CenterIcon);

            // 'For' call must be before 'To' call.
            set
                .Bind(_editText)
                .For(et => et.Text)
                .To(vm => vm.FavoriteViewModel.Name).TwoWay();

            // The text colour follows the base icon's normal colour.
            set
                .Bind(_editText)
                .For("TextColor")
                .To(vm => vm.BaseIcon.NormalColor);

            set
                .Bind(_clearTextIcon)
                .To(vm => vm.ClearTextIcon);

            // The clear icon has two click paths: this command binding and OnClearTextClick,
            // subscribed below.
            set
                .Bind(_clearTextIcon)
                .For("Click")
                .To(vm => vm.ClearTextCommand);

            set
                .Bind(_errorLabel)
                .To(vm => vm.ErrorLabel);

            set.Apply();

            _baseIcon.Visibility = ViewStates.Visible;

            // Sends the current text on each change, and does nothing while no view model is set.
            _editText.AfterTextChanged += (sender, e) =>
            {
                if (ViewModel != null)
                    ViewModel.EditTextChangeCommand.Execute(_editText.Text);
            };

            _editText.SetTextStyle(SharedThemeManager.LightTheme.FontStyles.CardTitle1EditActive);

            _clearTextIcon.Click += OnClearTextClick;
        }

        /// <summary>
        /// Fetches the input method service on first use and caches it, then asks it to show the
        /// keyboard for the text field.
        /// </summary>
        private void OnClearTextClick(object sender, EventArgs e)
        {
            if (imm == null)
                imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);

            imm.ShowSoftInput(_editText, ShowFlags.Implicit);
            _editText.FocusableInTouchMode = true;
        }

        /// <summary>
        /// On explicit disposal, detaches the click handler added in BindView.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _clearTextIcon.Click -= OnClearTextClick;
            }
            base.Dispose(disposing);
        }
    }
}
