/*
 * Supplies a list control with one SmartButtonItemView per item. Each button is inflated fresh,
 * given a Left, Center or Right placement from its position, and then given its item as data
 * context. Every data-set notification, including the parameterless one, is passed to the base
 * adapter and then re-raised through this adapter's own DataSetChanged event with its change
 * arguments.
 */
using System.Collections.Specialized;
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Home;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Gandalf.Droid.Areas.Home.Cards.SmartButtons
{
    public class SmartButtonsAdapter : MvxAdapter
    {
        public SmartButtonsAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }

        protected SmartButtonsAdapter(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// `new` hides the base event. Only subscribers that reach it through this type receive
        /// these arguments.
        /// </summary>
        public new event System.EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;
        public override void NotifyDataSetChanged()
        {
            // The parameterless form is turned into a Reset, so DataSetChanged fires for it too.
            NotifyDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            base.NotifyDataSetChanged(e);
            DataSetChanged?.Invoke(this, e);
        }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
            return GetBindableView(convertView, GetRawItem(position), ItemTemplateId, position);
		}

        protected View GetBindableView(View convertView, object dataContext, int templateId, int position)
        {
            return CreateView(convertView, dataContext, templateId, position);
        }

		/// <summary>
		/// convertView is not used, so every call inflates a new view. Placement is set before the
		/// data context and before the view's first layout, which is when its background bitmaps
		/// are built.
		/// </summary>
		private View CreateView(View convertView, object dataContext, int templateId, int position)
		{
			var view = BindingContext.LayoutInflaterHolder.LayoutInflater.Inflate(templateId, null) as SmartButtonItemView;
            SetSmartButtonPlacement(view, position);
			view.DataContext = dataContext;
			return view;
		}

		private void SetSmartButtonPlacement(SmartButtonItemView smartButton, int position)
        {
            // Position 0 wins even when the list has one item, so a single button is Left. Three
            // items give Left, Center and Right.
            if (position == 0)
            {
                smartButton.PlacementEnum = SmartButtonItemView.Placement.Left;
                return;
            }

            if (position + 1 == ItemsSource.Count())
            {
                smartButton.PlacementEnum = SmartButtonItemView.Placement.Right;
                return;
            }

            smartButton.PlacementEnum = SmartButtonItemView.Placement.Center;
        }
    }
}
