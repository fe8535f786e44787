/*
 * A ready-check card: a title on top, then three indicator rows for Bluetooth, HiBattery and
 * mobile battery, stacked one after another by its own measure and layout code. Every child is
 * measured at the container's exact width, and the card's height is the sum of the children's
 * heights. OnPrepareControl binds the title, its background colour, and each row's text and image
 * to the view model's ReadyCheck object, then calls Refresh on it.
 */
using Android.Content;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;
using CyveZo.Gandalf.Droid.Shared;

namespace Gandalf.Droid.Areas.Personal.RFT.CellViews
{
	public class ReadyCheckView : ViewGroupBase<ReadyCheckView, ReadyCheckPageElementViewModel>
	{
		readonly LabelControl Title;
		readonly IndicatorLabelControl BluetoothCheck;
		readonly IndicatorLabelControl HiBatteryCheck;
		readonly IndicatorLabelControl MobileBatteryCheck;

		public ReadyCheckView(Context context) : base(context)
		{
			// Side padding comes from a style dimension resource, and the vertical padding of 14
			// is converted to pixels.
			int paddingSide = Resources.GetDimensionPixelSize(Resource.Dimension.gn_styleguide_spacingx3);
			int paddingVertical = Context.GetPxValue(14);

			// The indicator rows are created with no attribute set and added to the view only
			// after the title, which is added through InitAndAdd.
			BluetoothCheck = new IndicatorLabelControl(Context, null);

			HiBatteryCheck = new IndicatorLabelControl(Context, null);
			MobileBatteryCheck = new IndicatorLabelControl(Context, null);
			Title = this.InitAndAdd<LabelControl>(ViewGroup.LayoutParams.MatchParent);
			Title.SetPadding(paddingSide, paddingVertical, paddingSide, paddingVertical);

			AddView(BluetoothCheck);
			AddView(HiBatteryCheck);
			AddView(MobileBatteryCheck);

			// Each row is forced to initialise only after it has been added as a child.
			BluetoothCheck.ForceInitializeOfControl();
			HiBatteryCheck.ForceInitializeOfControl();
			MobileBatteryCheck.ForceInitializeOfControl();
		}

		protected override void OnMeasure(MeasureSpecContainer measureSpecContainer)
		{
			base.OnMeasure(measureSpecContainer);
			// An exact width with an unspecified height lets each row take its natural height at
			// the full card width.
			BluetoothCheck.Measure(MeasureSpec.MakeMeasureSpec(measureSpecContainer.Width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(measureSpecContainer.Height, MeasureSpecMode.Unspecified));
			HiBatteryCheck.Measure(MeasureSpec.MakeMeasureSpec(measureSpecContainer.Width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(measureSpecContainer.Height, MeasureSpecMode.Unspecified));
			MobileBatteryCheck.Measure(MeasureSpec.MakeMeasureSpec(measureSpecContainer.Width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(measureSpecContainer.Height, MeasureSpecMode.Unspecified));

			Title.Measure(MeasureSpec.MakeMeasureSpec(measureSpecContainer.Width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(measureSpecContainer.Height, MeasureSpecMode.Unspecified));

			// For example, a 60 px title with three 48 px rows gives a 204 px card.
			var totalHeight = BluetoothCheck.MeasuredHeight + HiBatteryCheck.MeasuredHeight + MobileBatteryCheck.MeasuredHeight + Title.MeasuredHeight;
			SetMeasuredDimension(measureSpecContainer.Width, totalHeight);
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// Children are placed in this view's own coordinates, so l, t, r and b are not used.
			// Each row's top is the bottom of the view above it.
			Title.Layout(0, 0, MeasuredWidth, Title.MeasuredHeight);
			BluetoothCheck.Layout(0, Title.Bottom, BluetoothCheck.MeasuredWidth, BluetoothCheck.MeasuredHeight + Title.Bottom);
			HiBatteryCheck.Layout(0, BluetoothCheck.Bottom, HiBatteryCheck.MeasuredWidth, BluetoothCheck.Bottom + HiBatteryCheck.MeasuredHeight);
			MobileBatteryCheck.Layout(0, HiBatteryCheck.Bottom, MobileBatteryCheck.MeasuredWidth, HiBatteryCheck.Bottom + MobileBatteryCheck.MeasuredHeight);
		}

		protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<ReadyCheckView, ReadyCheckPageElementViewModel> set)
		{
			set.Bind(Title).To(vm => vm.ReadyCheck.Title);
			// The colour is bound to the title's BackgroundColor property by name, not to its
			// text.
			set.Bind(Title).For("BackgroundColor").To(vm => vm.ReadyCheck.TitleBackgroundColor);

			set.Bind(BluetoothCheck.Title).To(vm => vm.ReadyCheck.BluetoothCheck.Text);
			set.Bind(BluetoothCheck.Image).To(vm => vm.ReadyCheck.BluetoothCheck.RadioButtonImageModel);

			set.Bind(HiBatteryCheck.Title).To(vm => vm.ReadyCheck.HIBatteryCheck.Text);
			set.Bind(HiBatteryCheck.Image).To(vm => vm.ReadyCheck.HIBatteryCheck.RadioButtonImageModel);

			set.Bind(MobileBatteryCheck.Title).To(vm => vm.ReadyCheck.MobileBatteryCheck.Text);
			set.Bind(MobileBatteryCheck.Image).To(vm => vm.ReadyCheck.MobileBatteryCheck.RadioButtonImageModel);

			// This needs both ViewModel and ReadyCheck to be set when the bindings are prepared.
			ViewModel.ReadyCheck.Refresh();
		}
	}
}
