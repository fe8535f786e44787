/*
 * Shows one fit photo, either the current fit or the reference fit, cropped to fill a rounded
 * card, with a caption bar across the top. The Items setter moves the PropertyChanged subscription
 * from the old matching item to the new one. The image is drawn once that item has loaded and the
 * card has a height. The matching item is the first one whose IsReference equals (FitType ==
 * FitType.Reference). If the item loads before the card is laid out, OnSizeChanged draws the image
 * instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers.Graphics;
using AndroidX.CardView.Widget;
using Gandalf.FitPic.ViewModels;
using FrameLayout = Android.Widget.FrameLayout;
using Handler = Android.OS.Handler;
using View = Android.Views.View;
using Size = System.Drawing.Size;
using AndroidX.ConstraintLayout.Helper.Widget;
using AndroidX.ConstraintLayout.Widget;
using Android.OS;
using Android.App;

namespace Gandalf.Droid.Areas.FitPic.ComparisonReference.Comparison
{
    // https://developer.android.com/training/constraint-layout/constraint-set
    public sealed class FitPicComparisonCardView : CardView
    {
        /// <summary>
        /// Decides which item is shown (a reference item for Reference, otherwise a non-reference
        /// item) and the caption's text and colour.
        /// </summary>
        public FitType FitType { get; }

        /// <summary>
        /// Used as the crop width in place of the card's own Width, while the crop height is the
        /// laid-out Height.
        /// </summary>
        private readonly int _maxWidth;

        private IEnumerable<ItemModel> _items;
        /// <summary>
        /// The old item must be unsubscribed while _items still holds it. Otherwise a replaced item
        /// would keep redrawing this card when it loads.
        /// </summary>
        public IEnumerable<ItemModel> Items {
            set {
                StopObservingOnItemsDataLoaded();
                _items = value;
                ObserveOnItemsDataLoaded();
            }
            get { return _items; }
        }
        private ImageView _imageView;

        public FitPicComparisonCardView (Context context, FitType fitType, int maxWidth) : base(context)
        {
            FitType = fitType;
            _maxWidth = maxWidth;

            Id = GenerateViewId();
            // The card starts at zero size, so Height stays 0 until a parent sizes it. SetImage
            // skips work until then.
            LayoutParameters = new FrameLayout.LayoutParams(0, 0);
            Elevation = 50f;
            Radius = 60f;

            CreateControls(context);
        }

        private void CreateControls (Context context)
        {
            _imageView = new ImageView(context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
            };
            // CenterCrop fills the whole card and trims whatever overflows.
            _imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
            AddView(_imageView);

            // Added after the image view, so the caption is drawn on top of the photo.
            var textView = new TextView(context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, Context.GetPxValue(30)),
                Gravity = GravityFlags.Center,
                Text = FitType == FitType.Current
                    ? global::Resources.Strings.FitPicComparisonCurrentFit
                    : global::Resources.Strings.FitPicComparisonReferenceFit,
            };

            // An eight-digit hex colour is read as alpha then RGB, so both caption backgrounds are
            // partly see-through over the photo.
            textView.SetBackgroundColor(Color.ParseColor(FitType == FitType.Current
                ? "#650f0f0f"
                : "#80219855"));
            textView.SetTextColor(Color.White);

            AddView(textView);
        }

        private void StopObservingOnItemsDataLoaded()
        {   
            // Uses the same predicate as ObserveOnItemsDataLoaded, so the handler is removed from
            // the same item it was added to.
            var itemToSetImageFrom = _items?.FirstOrDefault(x => x.IsReference == (FitType == FitType.Reference));
            if (itemToSetImageFrom != null)
                itemToSetImageFrom.PropertyChanged -= ItemToSetImageFromOnPropertyChanged;
        }

        private void ItemToSetImageFromOnPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            var itemToSetImageFrom = sender as ItemModel;
            // Other property changes, and a HasBeenLoaded that turns false, are ignored.
            if (e.PropertyName == nameof(ItemModel.HasBeenLoaded) && itemToSetImageFrom?.HasBeenLoaded == true)
            {
                SetImage(itemToSetImageFrom);
            }
        }

        private void ObserveOnItemsDataLoaded()
        {
            var itemToSetImageFrom = _items?.FirstOrDefault(x => x.IsReference == (FitType == FitType.Reference));
            if (itemToSetImageFrom != null)
            {
                itemToSetImageFrom.PropertyChanged += ItemToSetImageFromOnPropertyChanged;
                // An item that finished loading before the subscription will raise no event, so
                // its image is set right away.
                if (itemToSetImageFrom.HasBeenLoaded)
                    SetImage(itemToSetImageFrom);
            }
        }

        private void SetImage (ItemModel itemModel)
        {
            // Does nothing before layout. If the item loads while the height is still zero, the
            // image is set again from OnSizeChanged once the card has been laid out.
            if (Height > 0)
            {
                var size = new Size(_maxWidth, Height);
                // The crop runs on the calling thread. Only SetImageBitmap is posted, so the
                // ImageView is updated on the UI thread.
                var bitmap = DroidGraphicsHelper.GetCroppedImage(itemModel.FitInfo, size);

                _imageView.Post(() => {
                    _imageView.SetImageBitmap(bitmap);
                });
            }
        }

        protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Runs only when the height goes from zero to positive. Later resizes do not crop the
            // image again.
            if (h > 0 && oldh <= 0)
            {
                var itemToSetImageFrom = _items?.FirstOrDefault(x => x.IsReference == (FitType == FitType.Reference));
                if (itemToSetImageFrom?.HasBeenLoaded == true)
                    SetImage(itemToSetImageFrom);
            }
        }
    }
}
