// Stand-in for FFImageLoading: the Android image views (ImageViewAsync, and FFImageLoading.Cross's MvxCachedImageView that loads what ImagePath names).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using FFImageLoading.Work;

namespace FFImageLoading.Views
{
    public class ImageViewAsync : ImageView
    {
        public ImageViewAsync(Context context) : base(context) { }
        public ImageViewAsync(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageViewAsync(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace FFImageLoading.Cross
{
    public class MvxCachedImageView : FFImageLoading.Views.ImageViewAsync
    {
        string imagePath;

        public MvxCachedImageView(Context context) : base(context) { }
        public MvxCachedImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MvxCachedImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The last load started, kept with how it ended.</summary>
        public TaskParameter LoadTask { get; private set; }

        /// <summary>Setting it loads the image it names; null or empty clears the view.</summary>
        public string ImagePath
        {
            get => imagePath;
            set
            {
                imagePath = value;
                if (string.IsNullOrEmpty(value))
                {
                    LoadTask = null;
                    SetImageDrawable(null);
                    return;
                }
                LoadTask = ImageService.Instance.Load(value);
                LoadTask.Into(this);
            }
        }
    }
}
