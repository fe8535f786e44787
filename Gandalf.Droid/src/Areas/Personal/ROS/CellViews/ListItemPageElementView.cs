/*
 * Lays out one bulleted list row horizontally: a fixed-size bullet label followed by the message
 * label, both bound to a ListItemPageElementViewModel. The row has ROS side padding and 8 dp
 * vertical padding. Bindings are declared with DelayBind, so they are applied once a DataContext
 * arrives.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class ListItemPageElementView : GNLinearLayout
    {
        LabelControl _bullet;
        LabelControl _message;

        public ListItemPageElementView(Context context) : base(context)
        {
            Initialize();
        }

        void Initialize()
	    {
            Orientation = Orientation.Horizontal;
		    this.AddLinearLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            var vertPadding = Context.GetPxValue(8);
            var sidePadding = this.GetROSLeftRightPadding();
            this.SetPadding(sidePadding, vertPadding, sidePadding, vertPadding);
            // The bullet is added before the message, which places it first in the horizontal row.
            _bullet = this.InitAndAdd<LabelControl>(LayoutParams.MatchParent);
            _message = this.InitAndAdd<LabelControl>(LayoutParams.MatchParent);
		    SetupLayouts();
		    SetupBindings();
	    }

	    void SetupLayouts()
	    {
            // The bullet gets a fixed 20 by 21 dp box, while the message wraps its content and
            // sits 8 dp after the bullet.
            _bullet.AddLinearLayoutParams(Context.GetPxValue(20), Context.GetPxValue(21));
            _message.AddLinearLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
                    .AppendMargins(Context.GetPxValue(8), 0, 0, 0);
	    }

	    void SetupBindings()
	    {
		    this.DelayBind(() =>
		    {
			    var set = this.CreateBindingSet<ListItemPageElementView, ListItemPageElementViewModel>();
                // No For is given, so each label is bound on its default target property.
                set.Bind(_bullet).To(vm => vm.Bullet);
                set.Bind(_message).To(vm => vm.Text);
                set.Apply();
                // Gravity is set inside the deferred action after Apply, centering the bullet
                // horizontally within its 20 dp box.
                _bullet.Gravity = GravityFlags.CenterHorizontal;
            });
	    }
    }
}
