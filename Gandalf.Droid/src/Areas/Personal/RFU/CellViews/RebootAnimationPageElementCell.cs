/*
 * Turns the card cell into a card that plays a bound video clip instead of showing an image, sized
 * to a fixed width-to-height ratio of 5:4. The base constructor builds the card and the image
 * first. This class then adds the video to the same card, hides the image and binds the clip once
 * a data context arrives.
 */
using Android.Content;
using Android.Views;
using Gandalf.Droid.Areas.Personal.Learning;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.RFU.CellViews
{
    public class RebootAnimationPageElementCell : CardImagePageElementCell
    {
        private VideoViewTexture _video;

        public RebootAnimationPageElementCell(Context context)
            : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // This runs after the base constructor, so _card already exists when the video is
            // added to it.
            _video = _card.InitAndAdd<VideoViewTexture>();

            SetupLayouts();
            SetupBindings();
        }

        private void SetupLayouts()
        {
            _icon.Visibility = ViewStates.Gone;

            var margin = Context.GetPxValue(20f);
            // The cast succeeds only if the params set when the video was added are margin params.
            var layoutParams = (ViewGroup.MarginLayoutParams)_video.LayoutParameters;
            layoutParams.SetMargins(margin, margin, margin, margin);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Height is forced to four fifths of the offered width, using integer division. For
            // example, a width of 1001 px gives 4004 / 5 = 800 px.
            heightMeasureSpec = MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(widthMeasureSpec) * 4 / 5, MeasureSpecMode.Exactly);

            // The video is measured with the same forced specs before the frame measures its
            // children.
            _video.Measure(widthMeasureSpec, heightMeasureSpec);

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        private void SetupBindings()
        {
            // DelayBind defers creating the bindings until the cell gets a data context.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<RebootAnimationPageElementCell, RebootAnimationPageElementViewModel>();
                set.Bind<VideoViewTexture>(_video).For(v => v.BindVideoSource()).To(vm => vm.VideoClip);
                set.Apply();
            });
        }
    }
}
