/*
 * Pager adapter that applies the first items source at once and defers later ones to the main
 * looper. When several sources arrive before the posted work runs, only the newest is applied.
 * After a deferred update it sets the parent pager's SelectedCard to TmpSlectedIndex when the two
 * differ. GetView first tries to rebind a pooled MvxListItemView from RecycledView and otherwise
 * falls back to the base adapter.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using Android.OS;
using Android.Util;
using MvvmCross.WeakSubscription;
using System.Collections.Specialized;
using System;
using System.Collections;
using System.Collections.Generic;
using Java.Lang;
using Action = System.Action;
using random = Java.Util.Random;
using Java.Lang.Reflect;
using Gandalf.Droid.Shared.GNBindableLayouts.ViewPager;

namespace Gandalf.Droid.Areas.Home.Cards
{
    public class CardsAdapter : MvxBindablePagerAdapter
    {
        /// <summary>
        /// dataSetChanged and toSet are shared with the posted callbacks: toSet holds the latest
        /// value, and the flag marks that it still needs applying.
        /// </summary>
        private bool dataSetChanged;
        private Handler handler;
        private IEnumerable toSet;
        private readonly List<MvxListItemView> RecycledView;

        public CardsAdapter(Context context) : this(context, new MvxAndroidBindingContext(context, new MvvmCross.Platforms.Android.Views.MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)))) { }

        private bool isFirstTime = true;
        public CardsAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            this.RecycledView = new List<MvxListItemView>();
        }

        protected override void SetItemsSource(IEnumerable value)
        {
            this.toSet = value;
            // Only the very first call takes this synchronous path; every later call goes through
            // the handler.
            if (isFirstTime)
            {
                isFirstTime = false;
                UpdateItemsSourceAndNotify(value);
                return;
            }

            if (handler == null)
                handler = new Handler(Looper.MainLooper);

            dataSetChanged = true;
            // Example: setting A then B before the queue runs posts twice. The first callback
            // applies B, read from toSet rather than the captured value, and clears the flag, so
            // the second callback does nothing.
            handler.Post(() =>
            {
                if (dataSetChanged)
                {
                    value = this.toSet;
                    UpdateItemsSourceAndNotify(value);
                    // Restores the pager selection after NotifyDataSetChanged; this is skipped
                    // when the parent is not a CardsViewPager.
                    var cardsPager = _parent as CardsViewPager;
                    if (cardsPager != null)
                    {
                        if (cardsPager.SelectedCard != cardsPager.TmpSlectedIndex)
                        {
                            cardsPager.SelectedCard = cardsPager.TmpSlectedIndex;
                        }
                    }
                }
                dataSetChanged = false;
            });

        }

        void UpdateItemsSourceAndNotify(IEnumerable value)
        {
            // The same reference means no resubscription and no notification, even if the
            // collection's contents changed.
            if (_itemsSource == value)
            {
                return;
            }

            if (_subscription != null)
            {
                _subscription.Dispose();
                _subscription = null;
            }
            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged newObservable)
            {
                // The subscription is weak, so the collection does not keep the adapter alive. The
                // previous subscription was disposed above, so the old collection stops raising
                // events into this adapter.
                _subscription = newObservable.WeakSubscribe(OnItemsSourceCollectionChanged);
            }
            NotifyDataSetChanged();
        }

        protected override View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            var _viewtoReturn = RecycledView.FirstOrDefault();
            if (_viewtoReturn?.Content.Parent != null)
            {
                // Someone has pushed the content in to the recycled bucket when it has been re-used.
                // We can't re-use that content, so don't assign it, dispose of this old reference (which
                // should already be removed from the container) and make a new view.
                _viewtoReturn = null;
                foreach (var mvxListItemView in this.RecycledView)
                {
                    mvxListItemView.Dispose();
                }
                this.RecycledView.Clear();
            }

            // A usable pooled view is taken off the pool, rebound to the item at this position,
            // and its content returned instead of a new inflation.
            if (_viewtoReturn != null)
            {
                var item = GetRawItem(position);
                this.RecycledView.RemoveAt(0);
                BindBindableView(item, _viewtoReturn);
                return _viewtoReturn.Content;
            }

            return base.GetView(position, convertView, parent, templateId);
        }
        /// <summary>
        /// Removes the page view from the container without calling the base implementation.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            var view = (View)objectValue;
            container.RemoveView(view);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.RecycledView != null)
            {
                // Iterates a copy of the pool while disposing each pooled view.
                foreach (var _recycleditem in this.RecycledView.ToList())
                {
                    _recycleditem.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
