/*
 * Supplies ViewPager pages, one rounded ImageView per ItemModel, and fills each with a cropped
 * bitmap once its item reports it has loaded. InstantiateItem subscribes to each item's
 * PropertyChanged and stores an unsubscribe action keyed by the view. DestroyItem runs that action
 * and removes the entry, so a page's handler lives only while its view is attached. The page key
 * handed to the pager is the view itself.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers.Graphics;
using Gandalf.FitPic.ViewModels;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Gandalf.Droid.Areas.FitPic.Resources;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace Gandalf.Droid.Areas.FitPic.ComparisonReference.Base
{
    public class ItemPagerAdapter : PagerAdapter
    {
        readonly Context _context;
        readonly IEnumerable<ItemModel> _items;
        readonly Size _imageViewSize;
        readonly Dictionary<View, System.Action> _detachHandlers = new Dictionary<View, System.Action>();

        /// <summary>
        /// Count() enumerates _items on every call, and InstantiateItem copies the sequence with
        /// ToArray for each page, so positions only line up if the sequence yields the same items
        /// in the same order each time.
        /// </summary>
        public override int Count => _items.Count();

        public ItemPagerAdapter(Context context, IEnumerable<ItemModel> items, Size imageViewSize)
        {
            _context = context;
            _items = items;
            _imageViewSize = imageViewSize;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // A position outside 0 to Count minus 1 throws IndexOutOfRangeException.
            var item = _items.ToArray()[position];
            var imageView = new ImageView(_context);
            // Reacts to any property change and crops again whenever HasBeenLoaded is true, so
            // later changes on an item that has already loaded refresh the image.
            System.ComponentModel.PropertyChangedEventHandler handler = (sender, _) =>
            {
                if ((sender as ItemModel).HasBeenLoaded)
                    SetImageBitmap(imageView, item);
            };
            item.PropertyChanged += handler;
            // Keyed by the ImageView because DestroyItem receives only the view; without this
            // entry the item would keep a reference to a removed view and keep updating it.
            _detachHandlers[imageView] = () => item.PropertyChanged -= handler;

            // An item that finished loading before its page was built may raise no further change,
            // so its image is set right away.
            if (item.HasBeenLoaded)
                SetImageBitmap(imageView, item);

            imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
            // Clips the image to the view's outline, which comes from the rounded background set
            // below, so the image gets rounded corners.
            imageView.ClipToOutline = true;

            var cornersSize = _context.GetPxValue(20f);

            // A light grey (224, 224, 224) rounded background that shows until the bitmap is set.
            imageView.Background =
                AndroidDrawables.RoundedDrawable((int)System.Drawing.Color.FromArgb(224, 224, 224).ToNativeColor(), cornersSize);

            (container.JavaCast<AndroidX.ViewPager.Widget.ViewPager>())?.AddView(imageView);

            return imageView;
        }

        /// <summary>
        /// Crops the item's FitInfo to the size given in the constructor, so every page uses the
        /// same target size.
        /// </summary>
        void SetImageBitmap(ImageView imageView, ItemModel itemModel)
        {
            var bitmap = DroidGraphicsHelper.GetCroppedImage(itemModel.FitInfo, _imageViewSize);
            imageView.SetImageBitmap(bitmap);
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
            // Views with no stored handler are still removed from the pager below.
            if (obj is View view && _detachHandlers.TryGetValue(view, out var detach))
            {
                detach();
                _detachHandlers.Remove(view);
            }
            (container.JavaCast<AndroidX.ViewPager.Widget.ViewPager>())?.RemoveView(obj as View);
        }

        /// <summary>
        /// Matches because InstantiateItem returns the ImageView itself as the page object.
        /// </summary>
        public override bool IsViewFromObject(View view, Java.Lang.Object obj) => view == obj;
    }
}
