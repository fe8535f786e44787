/*
 * A rounded card for one update or request entry. It places an icon, title, status, timestamp,
 * action button and a set of delete controls in a relative layout. Bindings are deferred through
 * DelayBind until a view model exists. The bound CardDeleteState property sets which delete
 * controls are visible and requests a layout. OnMeasure then reads the stored state to narrow the
 * white cover view over the delete button or to widen the card by the delete label's width,
 * starting a delayed transition so the change is animated.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Transitions;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared;
using GNLayouts = Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.UpdatesAndRequests;
using MvvmCross.Base;
using MvvmCross.Commands;
using CyveZo.Gandalf.Droid.Shared;
using CyveZo.App.Common.LightLogger;

namespace Gandalf.Droid.Areas.Personal.RFT.CellViews
{
	public class RFTPackageView : GNLayouts.GNRelativeLayout<UpdateAndRequestPageElementViewModel>
	{
		ImageControl Icon;
		LabelControl Title;
		LabelControl StatusText;
		LabelControl TimeStamp;
		DialogButtonControl Button;
		GradientDrawable RoundBorderDrawable;
		ButtonControl _deleteButton;
		/// <summary>
		/// White cover view whose right edge is aligned with the delete button; OnMeasure changes
		/// its width to hide or reveal the button.
		/// </summary>
		View _hideDeletButton;
		View _deleteDivider;
		int _leftRightMargin;
		int _topBottomMargin;
		/// <summary>
		/// Read by OnMeasure on every pass, so it must be assigned before the layout request that
		/// follows a state change.
		/// </summary>
		UpdateAndRequestCardDeleteState _cardDeleteState;

		public RFTPackageView(Context context) : base(context)
		{
			Initialize();
		}

		void Initialize()
		{
			// The card fills its parent's width and takes its height from its content.
			this.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			_deleteButton = this.InitAndAdd<ButtonControl>(Resource.Id.id_delete_button);
			_hideDeletButton = this.InitAndAdd<View>(Resource.Id.id_delete_button_cover_view);
			_deleteDivider = this.InitAndAdd<View>(Resource.Id.id_delete_button_divider);
			_deleteDivider.SetBackgroundColor(SharedThemeManager.DarkTheme.Background.ToDroidColor());
			_hideDeletButton.SetBackgroundColor(Color.White);
			Icon = this.InitAndAdd<ImageControl>(Resource.Id.id_package_icon);
			Title = this.InitAndAdd<LabelControl>(Resource.Id.id_package_title);
			StatusText = this.InitAndAdd<LabelControl>(Resource.Id.id_status_text);
			TimeStamp = this.InitAndAdd<LabelControl>(Resource.Id.id_package_timestamp);
			Button = this.InitAndAdd<DialogButtonControl>(Resource.Id.id_package_button);
			_leftRightMargin = Context.GetPxValue(10);
			// Top and bottom spacing reuse the same pixel value as the side spacing.
			_topBottomMargin = _leftRightMargin;

			Icon.SetPadding(0, _topBottomMargin, 0, 0);
			Title.SetPadding(_leftRightMargin, _topBottomMargin, 0, 0);
			StatusText.SetPadding(_leftRightMargin, 0, 0, 0);
			TimeStamp.SetPadding(_leftRightMargin, 0, 0, Context.GetPxValue(12));

			Button.SetPadding(0, 0, _topBottomMargin, _topBottomMargin);

			RoundBorderDrawable = new GradientDrawable();
			RoundBorderDrawable.SetShape(ShapeType.Rectangle);
			Background = RoundBorderDrawable;
			// Clipping to the outline keeps children inside the rounded corners of the background
			// drawable.
			ClipToOutline = true;
			this.SetClipChildren(true);
			SetupLayouts();
			SetupBindings();
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// The first pass always runs so that MeasuredHeight, MeasuredWidth and the delete
			// label's width are known before either delete state measures again. In any other
			// state, this first result is kept.
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			if (_cardDeleteState == UpdateAndRequestCardDeleteState.DeleteButtonShowen)
			{
				ReflectShrinkLayout(widthMeasureSpec, heightMeasureSpec);
			}
			else if (_cardDeleteState == UpdateAndRequestCardDeleteState.ExpandetDeleteButtonShowen)
			{
				ReflectExpandedLayout(widthMeasureSpec, heightMeasureSpec);
			}
		}

		private void ReflectShrinkLayout(int widthMeasureSpec, int heightMeasureSpec)
		{
			// This starts a delayed transition on every measure pass in this state, so the size
			// change of the cover view is animated.
			TransitionManager.BeginDelayedTransition(this);
			var layoutParam = _hideDeletButton.LayoutParameters;
			layoutParam.Width = _deleteButton.Label.MeasuredWidth;
			// The cover sits inside the border, so its height is the card's height minus the
			// border on top and on bottom. For example, a 200 px card with a 3 px border gives 194
			// px. Without a view model, a border width of 1 is assumed.
			var borderWidth = ViewModel != null ? Context.GetPxValue(ViewModel.BorderWidth) : Context.GetPxValue(1);
			layoutParam.Height = MeasuredHeight - borderWidth * 2;
			_hideDeletButton.LayoutParameters = layoutParam;
			// The card is measured again so that the cover view's new size is taken into account.
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		private void ReflectExpandedLayout(int widthMeasureSpec, int heightMeasureSpec)
		{
			TransitionManager.BeginDelayedTransition(this);
			// The width is grown by the delete label's width and keeps the parent's measure mode.
			// For example, a 1000 px card with a 180 px label is remeasured at 1180 px.
			var newMeasureSpec = MeasureSpec.MakeMeasureSpec(MeasuredWidth + _deleteButton.Label.MeasuredWidth, MeasureSpec.GetMode(widthMeasureSpec));
			var layoutParam = _hideDeletButton.LayoutParameters;
			// A zero-width cover leaves the whole delete button uncovered in the expanded state.
			layoutParam.Width = 0;
			_hideDeletButton.LayoutParameters = layoutParam;
			base.OnMeasure(newMeasureSpec, heightMeasureSpec);
		}

		void SetupLayouts()
		{
			// The delete button spans vertically from the title's top to the action button's
			// bottom.
			_deleteButton.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent).AppendRule(LayoutRules.CenterVertical).AppendRule(LayoutRules.AlignTop, Title.Id).AppendRule(LayoutRules.AlignBottom, Button.Id);
			_hideDeletButton.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent).AppendRule(LayoutRules.CenterVertical).AppendRule(LayoutRules.AlignRight, _deleteButton.Id);
			_deleteDivider.AddRelativeLayoutParams(Context.GetPxValue(1), ViewGroup.LayoutParams.WrapContent).AppendRule(LayoutRules.AlignLeft, _hideDeletButton.Id).AppendRule(LayoutRules.AlignTop, _deleteButton.Id).AppendRule(LayoutRules.AlignBottom, _deleteButton.Id);
			// The title, status and timestamp form a text column to the right of the divider and
			// to the left of the icon.
			Title.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent).AppendRule(LayoutRules.LeftOf, Icon.Id).AppendRule(LayoutRules.RightOf, _deleteDivider.Id);
			StatusText.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent).AppendRule(LayoutRules.Below, Title.Id).AppendRule(LayoutRules.LeftOf, Icon.Id).AppendRule(LayoutRules.RightOf, _deleteDivider.Id);
			TimeStamp.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent).AppendRule(LayoutRules.Below, StatusText.Id).AppendRule(LayoutRules.RightOf, _deleteDivider.Id);
			// The icon and button share a column at the parent's end, and the icon's left and
			// right edges match the button's.
			Icon.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent).AppendRule(LayoutRules.AlignParentEnd).AppendRule(LayoutRules.AlignLeft, Button.Id).AppendRule(LayoutRules.AlignRight, Button.Id);
			Button.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent).AppendRule(LayoutRules.AlignParentEnd).AppendRule(LayoutRules.AlignBottom, TimeStamp.Id);
		}

		void SetupBindings()
		{
			// The body runs only once a data context exists, because it reads ViewModel directly.
			// The border and corner radius are read a single time here, so later changes to them
			// are not shown.
			this.DelayBind(() =>
			{
				var set = this.CreateBindingSet<RFTPackageView, UpdateAndRequestPageElementViewModel>();
				set.Bind(Icon).To(vm => vm.Icon);
				set.Bind(Title).To(vm => vm.Title);
				set.Bind(StatusText).To(vm => vm.StatusText);
				set.Bind(TimeStamp).To(vm => vm.TimestampText);
				set.Bind(Button).To(vm => vm.Action);
				set.Bind(_deleteButton).To(vm => vm.DeleteButton);
				// This target binds to the view itself, so every CardDeleteState change in the
				// view model goes through the property setter below.
				set.Bind().For(v => v.CardDeleteState).To(vm => vm.CardDeleteState);
				RoundBorderDrawable.SetStroke(Context.GetPxValue(ViewModel.BorderWidth), ViewModel.ActiveBorderColor.ToDroidColor());
				RoundBorderDrawable.SetCornerRadius(Context.GetPxValue(ViewModel.CornerRadius));
				set.Apply();
				Title.SetSingleLine(true);
				Title.Ellipsize = TextUtils.TruncateAt.End;
				StatusText.SetSingleLine(true);
				StatusText.Ellipsize = TextUtils.TruncateAt.End;

				// The icon's right padding is doubled on both of its sides, and the label gets
				// twice that on its right. For example, an original right padding of 8 gives the
				// icon 16 on each side and the label 32.
				var padding = _deleteButton.Icon.PaddingRight * 2;
				_deleteButton.Icon.SetPadding(padding, _deleteButton.Icon.PaddingTop, padding, _deleteButton.Icon.PaddingBottom);
				_deleteButton.Label.SetPadding(0, _deleteButton.Label.PaddingTop, padding * 2, _deleteButton.Label.PaddingBottom);

			});
		}

		void UpdateDeletButtonState(UpdateAndRequestCardDeleteState newCardDeleteState)
		{
			// The Closed state only hides the three delete views. Values not matched by any branch
			// change nothing.
			if (newCardDeleteState == UpdateAndRequestCardDeleteState.Closed)
			{
				_deleteButton.Visibility = ViewStates.Gone;
				_deleteDivider.Visibility = ViewStates.Gone;
				_hideDeletButton.Visibility = ViewStates.Gone;
			}
			else if (newCardDeleteState == UpdateAndRequestCardDeleteState.DeleteButtonShowen)
			{
				_deleteButton.Visibility = ViewStates.Visible;
				_deleteDivider.Visibility = ViewStates.Visible;
				_hideDeletButton.Visibility = ViewStates.Visible;
				// The layout request makes OnMeasure run again with the new state, which resizes
				// the cover view.
				RequestLayout();
			}
			else if (newCardDeleteState == UpdateAndRequestCardDeleteState.ExpandetDeleteButtonShowen)
			{
				_deleteButton.Visibility = ViewStates.Visible;
				_deleteDivider.Visibility = ViewStates.Visible;
				_hideDeletButton.Visibility = ViewStates.Visible;
				RequestLayout();
			}
		}

		public UpdateAndRequestCardDeleteState CardDeleteState
		{
			get => _cardDeleteState;
			set
			{
				// The field is stored before the update so that the layout triggered inside sees
				// the new value.
				_cardDeleteState = value;
				UpdateDeletButtonState(_cardDeleteState);
			}
		}
	}
}
