/*
 * Builds a list cell that shows a flat card holding one centered image, with the card's background
 * color bound from the view model. The constructor creates the card and the image and then sets
 * their layout. The binding set passed to OnPrepareControl links the color and the image name. The
 * card and image fields are protected, and RebootAnimationPageElementCell adds to that card and
 * hides that image.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Widget.Inline;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.RFU.CellViews
{
    public class CardImagePageElementCell : FrameLayoutBase<CardImagePageElementCell, CardImagePageElementViewModel>
    {
        protected ImageControl _icon;
        protected CardView _card;

        public CardImagePageElementCell(Context context)
            : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            var layoutParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            LayoutParameters = layoutParams;
            // Horizontal padding of 30 and vertical padding of 20, each converted by GetPxValue,
            // inset the card from the cell edges.
            this.SetPadding(Context.GetPxValue(30f), Context.GetPxValue(20f), Context.GetPxValue(30f), Context.GetPxValue(20f));


            _card = this.InitAndAdd<CardView>();
            _icon = _card.InitAndAdd<ImageControl>();

            // Zero elevation keeps the card flat, with no shadow.
            _card.Elevation = 0f;

            SetupLayouts();
        }

        private void SetupLayouts()
        {
            // The card fills the cell width. The image keeps its own size, centered with a margin
            // of 20 on every side, so the card's height is the image height plus both margins.
            _card.AddFrameLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent).AppendGravity(GravityFlags.Center);
            ((ViewGroup.MarginLayoutParams)_icon.AddFrameLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent).AppendGravity(GravityFlags.Center)).SetMargins(Context.GetPxValue(20f), Context.GetPxValue(20f), Context.GetPxValue(20f), Context.GetPxValue(20f));
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<CardImagePageElementCell, CardImagePageElementViewModel> set)
        {
            set.Bind<CardView>(_card).For("CardBackgroundColor").To(vm => vm.CardColor);

            // This binds the cell itself, not the image control, to the "ImageSrc" target, using
            // the icon name from the view model's Image.
            set.Bind().For("ImageSrc").To(vm => vm.Image.IconName);
        }
    }
}
