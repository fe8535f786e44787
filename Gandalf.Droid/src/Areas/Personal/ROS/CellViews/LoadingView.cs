/*
 * Shows a loading state as a vertical stack: a full-width label with the bound message, and below
 * it an indeterminate progress spinner. The label's text, test identifier and font style come from
 * a LoadingViewModel through bindings declared with DelayBind, so they are applied once a
 * DataContext is set. The spinner has no bindings.
 */
using Android.Content;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.Common.Pages;
using Android.Widget;
using Android.Views;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
	public class LoadingView : GNLinearLayout
	{
		/// <summary>
		/// Declared as TextView but created as a LabelControl; the binding set targets it through
		/// this field.
		/// </summary>
		readonly TextView Label;
		readonly GNIndeterminateProgress Spinner;

		public LoadingView(Context context) : base(context)
		{
			Orientation = Orientation.Vertical;
			this.AddLinearLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
			var leftRightPadding = this.GetROSLeftRightPadding();
			var topBottomPadding = Context.GetPxValue(4);
			this.SetPadding(leftRightPadding, topBottomPadding, leftRightPadding, topBottomPadding);
			Label = this.InitAndAdd<LabelControl>(LayoutParams.MatchParent);
			Spinner = this.InitAndAdd<GNIndeterminateProgress>(LayoutParams.MatchParent);
			SetupLayouts();
			SetupBindings();
		}

		void SetupLayouts()
		{
			Label.AddLinearLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
			// WrapContent together with Center gravity centers the spinner, and the 8 dp top
			// margin separates it from the label.
			Spinner.AddLinearLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
				   .AppendGravity(GravityFlags.Center)
				   .AppendMargins(0, Context.GetPxValue(8), 0, 0);
		}

		void SetupBindings()
		{
			this.DelayBind(() =>
			{
				var set = this.CreateBindingSet<LoadingView, LoadingViewModel>();
				set.Bind(Label).To(vm => vm.Message.Text);
				set.Bind(Label)
				   .For(v => v.BindTestIdentifier()).To(vm => vm.Message.UITestID);
				set.Bind(Label)
				   .For("FontStyle").To(vm => vm.MessageStyle);
				set.Apply();
			});
		}
	}
}
