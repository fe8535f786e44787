/*
 * Binds one help card to a HelpItemViewModel: title and body text, an image by icon name, a video
 * by name, the background colors of the text box and the image/video box, and the card's own
 * border color. Child views are looked up, and bindings set, only once inflation finishes. The
 * border is a GradientDrawable rectangle created by every constructor and reassigned as the
 * background, with a new stroke, each time BorderColor changes.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using AndroidX.CardView.Widget;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Help;

namespace Gandalf.Droid.Areas.Personal.Learning
{
    [Android.Runtime.Register("gandalf.droid.areas.personal.learning.LearningCardView")]
    public class LearningCardView : GNCardView<HelpItemViewModel>
    {
        #region Instance Variables

        LinearLayout textBox;
        LinearLayout imageVideoBox;

        LabelControl title;
        LabelControl message;
        ImageControl image;
        VideoViewTexture video;
        Color borderColor;
        GradientDrawable borderDrawable;
        #endregion

        #region Constructors
        /// <summary>
        /// Every constructor calls Initialize, so borderDrawable exists before any binding can set
        /// BorderColor, however the view is created.
        /// </summary>
        public LearningCardView(Context context) : base(context) 
        {
            Initialize();
        }

        public LearningCardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {           
            Initialize();
        }

        public LearningCardView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        private void Initialize()
        {
            borderDrawable = new GradientDrawable();
            borderDrawable.SetShape(ShapeType.Rectangle);
        }

        

        /// <summary>
        /// Children exist only after the XML has been inflated into this view, so the lookups and
        /// binding setup wait until here rather than running in a constructor.
        /// </summary>
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            title = FindViewById<LabelControl>(Resource.Id.title);
            message = FindViewById<LabelControl>(Resource.Id.description);
            image = FindViewById<ImageControl>(Resource.Id.image_view);
            video = FindViewById<VideoViewTexture>(Resource.Id.video_view);
            textBox = FindViewById<LinearLayout>(Resource.Id.textBox);
            imageVideoBox = FindViewById<LinearLayout>(Resource.Id.imageVideoBox);

            SetupBindings();
        }

        private void SetupBindings()
        {
            var set = this.CreateBindingSet<LearningCardView, HelpItemViewModel>();
            set.Bind(title).To(vm => vm.Title);
            set.Bind(message).To(vm => vm.Body);
            set.Bind(image).For("ImageSrc").To(vm => vm.HelpImage.IconName);
            set.Bind(textBox).For("BackgroundColor").To(vm => vm.TextBoxBackgroundColor);
            set.Bind(imageVideoBox).For("BackgroundColor").To(vm => vm.InnerViewBackgroundColor);            
            // Binding to the card's own BorderColor property routes the view model color through
            // the setter below.
            set.Bind(this).For(t => t.BorderColor).To(vm => vm.InnerViewBorderColor);
            set.Bind(video).For(v => v.BindVideoSource()).To(vm => vm.HelpVideo.VideoName);
            set.Apply();
        }


        /// <summary>
        /// The same drawable is reused for every color, keeping the rectangle shape set in
        /// Initialize. The stroke width is Context.GetPxValue(1.0f), and assigning Background makes
        /// the new stroke visible.
        /// </summary>
        private void SetBorderColor(Color newBorderColor)
        {
            borderDrawable.SetStroke(Context.GetPxValue(1.0f), newBorderColor);
            Background = borderDrawable;

        }

        public Color BorderColor
        {
            get => borderColor;

            // SetProperty receives SetBorderColor as the callback that repaints the border.
            set => this.SetProperty(ref borderColor, value, SetBorderColor);
        }
    }
}
