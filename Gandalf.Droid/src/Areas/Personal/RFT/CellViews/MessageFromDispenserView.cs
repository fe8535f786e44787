/*
 * A fixed-height cell that shows one bound text label with the message from its view model. The
 * constructor builds the label and sets its padding and the cell's own size, and OnPrepareControl
 * only connects the label's text to the view model. The label's height follows its text, while the
 * cell's height stays at DefaultHeight however long the message is.
 */
using Android.Content;
using MvvmCross.Binding.BindingContext;
using Gandalf.ViewModels.Common.Pages;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using CyveZo.Model.Utilities;

namespace Gandalf.Droid.Areas.Personal.RFT.CellViews
{
	public class MessageFromDispenserView : ScrollViewBase<MessageFromDispenserView, MessageFromDispenserPageElementViewModel>
	{
		readonly int DefaultHeight;
		readonly LabelControl Message;
		readonly int TopMargin;
		readonly int LeftRightMargin;

		public MessageFromDispenserView(Context context) : base(context)
		{
			// Values from GetPxValue are pixels, so the cell's layout height and the label's
			// padding below are already in pixel units.
			DefaultHeight = Context.GetPxValue(236);
			TopMargin = Context.GetPxValue(10);
			LeftRightMargin = Context.GetPxValue(20);
			Message = new LabelControl(Context);
			// Padding goes on the label: 20 on each side, 10 on top and none below, before
			// conversion.
			Message.SetPadding(LeftRightMargin, TopMargin, LeftRightMargin, 0);
			Message.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			AddView(Message);
			LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DefaultHeight);
		}

		protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<MessageFromDispenserView, MessageFromDispenserPageElementViewModel> set)
		{
			set.Bind(Message).To(vm => vm.Message);
		}
	}
}
