/*
 * Builds a vertical layout that holds one horizontal row of amplitude buttons, one per item in the
 * bound Buttons collection. The row is torn down and rebuilt whenever the collection instance is
 * replaced, its contents change, or ColumnCount changes. Collection changes arrive through a weak
 * subscription that is swapped each time a new collection is assigned. Each button gets an equal
 * share of the row's width and its own item view model as DataContext.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.ViewModels.FineTuning;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.WeakSubscription;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
	[Register("TSGAmplitudeModulation")]
	public class TSGAmplitudeModulation : LinearLayoutBase<TSGAmplitudeModulation, TSGAmplitudeViewModel>
	{
		// Constructors
		public TSGAmplitudeModulation (Context context) : base (context) => Initialize ();
		public TSGAmplitudeModulation (Context context, IAttributeSet attrs) : base (context, attrs) => Initialize ();
		public TSGAmplitudeModulation (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) => Initialize ();

		void Initialize()
		{
			Orientation = Orientation.Vertical;
			// Lets children draw outside this layout's bounds; the inner row turns off clipping in
			// the same way.
			SetClipChildren (false);
		}

		protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<TSGAmplitudeModulation, TSGAmplitudeViewModel> set)
		{
			set.Bind (this).For (v => v.Buttons).To (m => m.Buttons);
		}

		private ObservableCollection<TSGAmplitudeButtonViewModel> buttons;
		private MvxNotifyCollectionChangedEventSubscription weakButtonCollectionListener;
		private int columnCount = 4;

		public ObservableCollection<TSGAmplitudeButtonViewModel> Buttons
		{
			get { return buttons; }
			set
			{
				if (buttons != value)
				{
					// The old subscription is disposed first, so the previous collection's changes
					// no longer trigger rebuilds. A null value leaves no subscription and clears
					// the children.
					if (weakButtonCollectionListener != null)
					{
						weakButtonCollectionListener.Dispose();
						weakButtonCollectionListener = null;
					}

					buttons = value;
					if (buttons != null)
					{
						weakButtonCollectionListener = buttons.WeakSubscribe(ButtonCollectionChanged);
					}

					CreateButtons();
				}
			}
		}

		public int ColumnCount
		{
			get { return columnCount; }
			set
			{
				// Values below 3 are raised to 3, so setting 2 stores 3. A value that ends up
				// unchanged does not rebuild.
				value = Math.Max (3, value);
				if (columnCount != value) {
					columnCount = value;
					CreateButtons ();
				}
			}
		}

		/// <summary>
		/// Every kind of change (add, remove, replace or reset) causes a full rebuild rather than
		/// an update to a single child.
		/// </summary>
		void  ButtonCollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			CreateButtons ();
		}

		private void  CreateButtons ()
		{
			// Old rows are removed before building, so rows do not stack up; a null or empty
			// collection leaves the layout empty.
			RemoveAllViews();
			if (buttons != null && buttons.Count > 0) {
				CreateAndPlaceButtons ();
			}
		}

		private void  CreateAndPlaceButtons ()
		{
			var tsgList = new LinearLayout(Context);
			tsgList.SetClipChildren (false);
			tsgList.Orientation = Orientation.Horizontal;

			var buttonTab = new TSGButton[Buttons.Count];
			for (int i = 0; i < Buttons.Count; i++) {
				buttonTab[i] = new TSGAmplitudeButton (Context);
				// A width of 0 with weight 1 splits the row evenly: four items each get a quarter
				// of the width, minus 4-unit margins on every side.
				var tsgLayout = new LinearLayout.LayoutParams (0, ViewGroup.LayoutParams.WrapContent);
				tsgLayout.Weight = 1;
				var margin = Context.GetPxValue (4);
				tsgLayout.SetMargins (margin, margin, margin, margin);
				tsgList.AddView (buttonTab [i], tsgLayout);
				buttonTab [i].DataContext = Buttons [i];
			}

			AddView (tsgList, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
		}
	}
}
