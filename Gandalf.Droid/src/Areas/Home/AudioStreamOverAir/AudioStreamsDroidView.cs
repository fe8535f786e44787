/*
 * Builds the audio streams panel in code: a main streamer bar pinned to the bottom, a header bar
 * above it with two clickable labels and a search indicator, and a streamer list that fills the
 * gap between the header bar and the main bar. CreateControls makes the views, SetupConstraints
 * records the starting ConstraintSet and SetupBindings wires the views to AudioStreamsViewModel.
 * Changes to the streamer count, header visibility or list open state reach the write-only
 * StreamerListChanged property. That property edits the stored set and calls the supplied
 * transition callback, while ApplyCurrentLayout is what pushes the set onto the view. Relayout
 * waits for the first global layout pass, since it reads the measured heights of the main bar, the
 * header bar and the bottom menu space.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Extensions;
using Gandalf.ViewModels.Home.AudioStreamOverAir;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.ResourceHelpers;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using System;
using System.Collections.Generic;

namespace Gandalf.Droid.Areas.Home.AudioStreamOverAir
{
	public class AudioStreamsDroidView :
		ConstraintLayout,
		ICustomConstraintLayout<AudioStreamsDroidView, AudioStreamsViewModel>,
		ICustomDroidView<AudioStreamsDroidView, AudioStreamsViewModel>,
		IMvxBindingContextOwner,
		IMvxDataConsumer,
		ViewTreeObserver.IOnGlobalLayoutListener
	{
		/// <summary>
		/// Write-only hook for bindings: the bound value is thrown away and any write just re-runs
		/// AnimateStreamerList, so each of the three view-model properties bound to it in
		/// SetupBindings triggers a relayout.
		/// </summary>
		public bool StreamerListChanged { set => AnimateStreamerList(); }

		public IMvxBindingContext BindingContext { get; set; }

		/// <summary>
		/// Reads and writes both go through BindingContext, so BindingContext has to be set before
		/// DataContext is touched.
		/// </summary>
		public object DataContext
		{
			get => BindingContext.DataContext;
			set => BindingContext.DataContext = value;
		}

		AudioStreamsViewModel ViewModel => CustomDroidViewExtensions.ViewModel<AudioStreamsDroidView, AudioStreamsViewModel>(this);

		/// <summary>
		/// Outside view whose measured height lifts the main bar when it is shown and is subtracted
		/// from the room left for the list.
		/// </summary>
		readonly View _bottomMenuSpace;
		/// <summary>
		/// Called after every constraint edit in AnimateStreamerList, before anything is applied to
		/// the view.
		/// </summary>
		readonly Action _beginAnimationTransition;

		View _background;
		View _headerBar;
		StreamerBarDroidControl _mainBar;
		LabelControl _headerLeftLabel;
		LabelControl _headerRightLabel;
		MvxListView _streamerList;
		/// <summary>
		/// The set passed to SetupConstraints, kept and edited in place by AnimateStreamerList;
		/// ApplyCurrentLayout applies it to this layout.
		/// </summary>
		ConstraintSet _currentConstraintSet;
		GNActivityIndicator _searchActivityIndicator;
		/// <summary>
		/// Set only by OnGlobalLayout; until then AnimateStreamerList returns at once, because the
		/// heights it reads are not measured yet.
		/// </summary>
		bool _globalLayoutReady;


		public AudioStreamsDroidView(
			Context context,
			View bottomMenuSpace,
			Action beginAnimationTransition)
			: base(context)
		{
			_bottomMenuSpace = bottomMenuSpace;
			_beginAnimationTransition = beginAnimationTransition;

			this.InitializeCustomView();
		}

		/// <summary>
		/// Without this call OnGlobalLayout never runs, _globalLayoutReady stays false and no
		/// relayout ever happens.
		/// </summary>
		public void Initialize()
		{
			ViewTreeObserver.AddOnGlobalLayoutListener(this);
		}

		public void OnGlobalLayout()
		{
			// Removing the listener first makes this run once; otherwise every later layout pass
			// would restart the transition.
			ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
			_globalLayoutReady = true;

			AnimateStreamerList();
		}

		public IEnumerable<View> CreateControls(Context context)
		{
			var result = new List<View>();

			result.Add(_background = new View(context)
			{
				Id = View.GenerateViewId(),
				LayoutParameters = new ViewGroup.LayoutParams(0, 0),
				Background = new ColorDrawable(AudioStreamsUxHelper.BackgroundLight.ToAndroidColor())
			});

			// The adapter gets its own binding context built here, separate from this view's
			// BindingContext, and binds each row through AudioStreamAdapter.
			var adapter = new AudioStreamAdapter(Context,
			   new MvxAndroidBindingContext(Context,
			   new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)), null));

			// The WrapContent height is overridden by SetupConstraints, which sets the list height
			// to 0 so that it stretches between the header bar and the main bar.
			result.Add(_streamerList = new MvxListView(context, null, adapter)
			{
				Id = View.GenerateViewId(),
				LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent),
				Divider = CreateDividerDrawable()
			});

			result.Add(_headerBar = new View(context)
			{
				Id = View.GenerateViewId(),
				LayoutParameters = new ViewGroup.LayoutParams(0, 0),
				Background = new ColorDrawable(AudioStreamsUxHelper.BackgroundDark.ToAndroidColor())
			});

			result.Add(_headerLeftLabel = new LabelControl(context)
			{
				Id = View.GenerateViewId(),
				LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent),
				Ellipsize = TextUtils.TruncateAt.End
			});
			// One line with an end ellipsis keeps long text inside the fixed 37-unit header
			// height.
			_headerLeftLabel.SetSingleLine(true);

			result.Add(_headerRightLabel = new LabelControl(context)
			{
				Id = View.GenerateViewId(),
				Ellipsize = TextUtils.TruncateAt.End,
				LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
			});
			_headerRightLabel.SetSingleLine(true);

			// Only layout parameters are set here; width 0 lets the left and right parent
			// constraints stretch the bar across the panel.
			_mainBar = StreamerPlayBarDroidControl.CreateDefault(context);
			_mainBar.LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
			result.Add(_mainBar);

			result.Add(_searchActivityIndicator = new GNActivityIndicator(context)
			{
				Id = View.GenerateViewId(),
				LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
			});

			return result;
		}

		public void SetupConstraints(ConstraintSet set)
		{
			// The background's top follows the header bar's top, so the light backdrop moves with
			// the header bar and always reaches the parent's bottom.
			set.Connect(_background.Id, ConstraintSet.Top, _headerBar.Id, ConstraintSet.Top);
			set.Connect(_background.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			set.Connect(_background.Id, ConstraintSet.Left, ConstraintSet.ParentId, ConstraintSet.Left);
			set.Connect(_background.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right);

			set.Connect(_mainBar.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			set.Connect(_mainBar.Id, ConstraintSet.Left, ConstraintSet.ParentId, ConstraintSet.Left);
			set.Connect(_mainBar.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right);

			// Starting state: the header bar sits directly on the main bar with a fixed height of
			// 37; AnimateStreamerList later moves it by rewriting these anchors.
			set.Connect(_headerBar.Id, ConstraintSet.Bottom, _mainBar.Id, ConstraintSet.Top,
				Context.GetPxValue(0f));
			set.Connect(_headerBar.Id, ConstraintSet.Left, ConstraintSet.ParentId, ConstraintSet.Left);
			set.Connect(_headerBar.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right);
			set.ConstrainHeight(_headerBar.Id, Context.GetPxValue(37f));

			// Left label, indicator and right label link to each other from left to right, forming
			// a horizontal chain inside the header bar with 20-unit side insets and a 7-unit gap
			// before the indicator.
			set.Connect(_headerLeftLabel.Id, ConstraintSet.Top, _headerBar.Id, ConstraintSet.Top,
				Context.GetPxValue(9f));
			set.Connect(_headerLeftLabel.Id, ConstraintSet.Bottom, _headerBar.Id, ConstraintSet.Bottom,
				Context.GetPxValue(9f));
			set.Connect(_headerLeftLabel.Id, ConstraintSet.Left, _headerBar.Id, ConstraintSet.Left,
				Context.GetPxValue(20f));
			set.Connect(_headerLeftLabel.Id, ConstraintSet.Right, _searchActivityIndicator.Id, ConstraintSet.Left);

			set.Connect(_searchActivityIndicator.Id, ConstraintSet.Top, _headerBar.Id, ConstraintSet.Top);
			set.Connect(_searchActivityIndicator.Id, ConstraintSet.Bottom, _headerBar.Id, ConstraintSet.Bottom);
			set.Connect(_searchActivityIndicator.Id, ConstraintSet.Left, _headerLeftLabel.Id, ConstraintSet.Right,
				Context.GetPxValue(7f));
			set.Connect(_searchActivityIndicator.Id, ConstraintSet.Right, _headerRightLabel.Id, ConstraintSet.Left);

			set.Connect(_headerRightLabel.Id, ConstraintSet.Top, _headerBar.Id, ConstraintSet.Top,
				Context.GetPxValue(9f));
			set.Connect(_headerRightLabel.Id, ConstraintSet.Bottom, _headerBar.Id, ConstraintSet.Bottom,
				Context.GetPxValue(9f));
			set.Connect(_headerRightLabel.Id, ConstraintSet.Left, _searchActivityIndicator.Id, ConstraintSet.Right);
			set.Connect(_headerRightLabel.Id, ConstraintSet.Right, _headerBar.Id, ConstraintSet.Right,
				Context.GetPxValue(20f));

			// With its top on the header bar's bottom, its bottom on the main bar's top and height
			// 0, the list fills whatever gap lies between them, so it opens as the header bar
			// rises.
			set.Connect(_streamerList.Id, ConstraintSet.Top, _headerBar.Id, ConstraintSet.Bottom, Context.GetPxValue(0f));
			set.Connect(_streamerList.Id, ConstraintSet.Bottom, _mainBar.Id, ConstraintSet.Top, Context.GetPxValue(0f));
			set.Connect(_streamerList.Id, ConstraintSet.Left, ConstraintSet.ParentId, ConstraintSet.Left);
			set.Connect(_streamerList.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right);
			set.ConstrainHeight(_streamerList.Id, Context.GetPxValue(0f));

			_currentConstraintSet = set;
		}

		public void SetupBindings(MvxFluentBindingDescriptionSet<AudioStreamsDroidView, AudioStreamsViewModel> set)
		{
			set.Bind(_headerLeftLabel).For("Click").To(vm => vm.HeaderBarLeftCommand);
			set.Bind(_headerRightLabel).For("Click").To(vm => vm.HeaderBarRightCommand);

			set.Bind(_headerLeftLabel).To(vm => vm.HeaderLeftLabel);
			set.Bind(_headerRightLabel).To(vm => vm.HeaderRightLabel);
			set.Bind(_mainBar).To(vm => vm.MainStreamer);
			set.Bind(_streamerList).For(v => v.ItemsSource).To(vm => vm.StreamerList);

			set.Bind().For("StreamerListChanged").To(vm => vm.StreamerCount);
			set.Bind().For("StreamerListChanged").To(vm => vm.ShowHeaderBar);
			set.Bind().For("StreamerListChanged").To(vm => vm.StreamerListOpen);

			set.Bind(_searchActivityIndicator).To(vm => vm.ActivityIndicator);
			// Show and Hide are posted to the indicator's message queue, so they run on the UI
			// thread whichever thread raises the change.
			set.BindToMethod(x => x.IsAuracastSearching, (bool isAuracastSearching) =>
			{
				_searchActivityIndicator.Post(() =>
				{
					if (isAuracastSearching)
						_searchActivityIndicator.Show();
					else
						_searchActivityIndicator.Hide();
				});
			});
		}

		void AnimateStreamerList()
		{
			if (!_globalLayoutReady)
				return;

			// The anchors that the states place differently are cleared first. Otherwise a top
			// anchor from the hidden state could stay beside a bottom anchor from another state
			// and pull the header bar both ways.
			_currentConstraintSet.Clear(_mainBar.Id, ConstraintSet.Bottom);
			_currentConstraintSet.Clear(_headerBar.Id, ConstraintSet.Top);
			_currentConstraintSet.Clear(_headerBar.Id, ConstraintSet.Bottom);

			SetupMainBarConstraints(_currentConstraintSet);
			SetupHeaderBarConstraints(_currentConstraintSet);

			// Runs after the set is edited; the new constraints reach the view only when
			// ApplyCurrentLayout is called.
			_beginAnimationTransition();
		}

		public void ApplyCurrentLayout()
		{
			_currentConstraintSet.ApplyTo(this);
		}

		void SetupMainBarConstraints(ConstraintSet set)
		{
			// When the main bar is shown, a bottom menu space 150 px tall puts a 150 px margin
			// under it so it sits above that menu; otherwise the margin is 0.
			var bottomPadding = ViewModel.ShowMainBar ? _bottomMenuSpace.Height : 0;
			set.Connect(_mainBar.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, bottomPadding);
		}

		void SetupHeaderBarConstraints(ConstraintSet set)
		{
			// Hidden: only the header bar's top is tied to the main bar's top, so the header
			// overlaps the main bar and the list between them has no room.
			if (!ViewModel.ShowHeaderBar)
			{
				set.Connect(_headerBar.Id, ConstraintSet.Top, _mainBar.Id, ConstraintSet.Top);
				return;
			}

			// Shown but closed: the header bar sits one unit above the main bar, leaving the list
			// a one-unit strip.
			if (!ViewModel.StreamerListOpen)
			{
				set.Connect(_headerBar.Id, ConstraintSet.Bottom, _mainBar.Id, ConstraintSet.Top,
					Context.GetPxValue(1f));
				return;
			}

			// Open: the margin under the header bar equals the computed list height, and that
			// margin becomes the list's height.
			set.Connect(_headerBar.Id, ConstraintSet.Bottom, _mainBar.Id, ConstraintSet.Top,
				GetStreamerListHeightInPixels());
		}

		/// <summary>
		/// Returns the smaller of the content height and the room left on screen. With 3 streamers
		/// the content is GetPxValue(171) plus GetPxValue(3). On a 2000 px screen with a 150 px
		/// menu, a 200 px main bar, a 100 px header and GetPxValue(120) = 300 px, the cap is 1250
		/// px, so the content height is used unless it is larger.
		/// </summary>
		private int GetStreamerListHeightInPixels()
		{
			// 1. Phone's screen height
			var phoneHeight = Resources.DisplayMetrics.HeightPixels;

			// 2. Height of the bottom menu space
			var bottomMenuHeight = _bottomMenuSpace.Height;

			// 3. Height of _mainBar
			var footerHeight = _mainBar.Height;

			// 4. Height of _headerBar
			var headerHeight = _headerBar.Height;

			// Streamers list's max height = Phone's screen height - Bottom - Main Bar - Header - 120 (constant gap)
			var streamerListMaxHeight = phoneHeight - bottomMenuHeight - footerHeight - headerHeight - Context.GetPxValue(120f);

			// Streamers list's normal height = Streamers list's length * Row's height
			var streamerListHeight = Context.GetPxValue(ViewModel.StreamerList.Count * 57);

			// Minimum height: 1 if there are no streamers, otherwise the streamer count
			var streamerListMinHeight = ViewModel.StreamerList.Count == 0 ? Context.GetPxValue(1f) : Context.GetPxValue(ViewModel.StreamerList.Count);

			// Absolute height of Streamers List = Streamers List Height + Streamers List Min Height
			var absoluteStreamerHeight = streamerListHeight + streamerListMinHeight;

			// If StreamerList length is still behind streamer list max height, then return the absolute length
			return absoluteStreamerHeight <= streamerListMaxHeight ? absoluteStreamerHeight : streamerListMaxHeight;
		}

		/// <summary>
		/// A rectangle one unit high in the dark header colour, drawn as the line between list
		/// rows.
		/// </summary>
		Drawable CreateDividerDrawable()
		{
			var shape = new ShapeDrawable(new RectShape());
			shape.SetIntrinsicHeight(Context.GetPxValue(1f));
			shape.Paint.Color = AudioStreamsUxHelper.BackgroundDark.ToAndroidColor();
			return shape;
		}

		/// <summary>
		/// The 0 by 0 layout parameters leave the panel's size to the layout rules of its parent.
		/// </summary>
		public static AudioStreamsDroidView CreateDefault(Context context, View bottomMenuSpace, Action beginAnimationTransition)
		{
			return new AudioStreamsDroidView(context, bottomMenuSpace, beginAnimationTransition)
			{
				Id = View.GenerateViewId(),
				LayoutParameters = new ViewGroup.LayoutParams(0, 0)
			};
		}
	}
}
