/*
 * Supplies the rows of the audio streams list: each row is a StreamerBarDroidControl, reused when
 * the recycled view already is one and otherwise created with a new id. Each row is then bound to
 * its item's data context.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Home.AudioStreamOverAir
{
	public class AudioStreamAdapter : BindingContextOwnerAdapter
	{
		public AudioStreamAdapter(Context context, IMvxAndroidBindingContext bindingContext) 
			: base(context, bindingContext)
		{
		}

		protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
		{
			var view = convertView as StreamerBarDroidControl;
			if (view == null)
			{
				view = new StreamerBarDroidControl(Context);

				view.Id = View.GenerateViewId();
				// Rows fill the width with a fixed height of 57 converted by GetPxValue, the same
				// per-row figure AudioStreamsDroidView multiplies by when sizing the list.
				view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, Context.GetPxValue(57f));
			}

			BindBindableView(dataContext, view);
			return view;
		}
	}
}
