/*
 * A notification bubble made of a rounded dialog, inflated from a layout, plus an arrow image
 * centred horizontally above it. OnPrepareControl binds the title, message, a single button and
 * colours from HomeNotificationViewModel. OnMeasure adds the arrow's height to the frame's height,
 * and OnLayout moves the dialog down below the arrow, so the two together form the bubble.
 */
using System.Collections.ObjectModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Color = Android.Graphics.Color;
using static Gandalf.Droid.Extensions.GNLayoutParams;

namespace Gandalf.Droid.Areas.Home.Notification
{
    public class NotificationView : FrameLayoutBase<NotificationView, HomeNotificationViewModel>
    {
        View _dialog;
        LabelControl _title, _message;
        HorizontalEqualLayout _buttonsContainer;
        ImageView _topArrow;
        
        public NotificationView(Context context) : base(context)
        {
            Initialize();
        }

        public NotificationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public NotificationView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // BindingInflate lets bindings declared inside the layout XML apply to the inflated
            // dialog.
            _dialog = this.BindingInflate(Resource.Layout.notification_view, null);
            AddView(_dialog);
            _dialog.AddFrameLayoutParams(MatchParent, WrapContent);

            _title = FindViewById<LabelControl>(Resource.Id.modalViewTitle);
            _message = FindViewById<LabelControl>(Resource.Id.modalViewSubtitle);
            _buttonsContainer = FindViewById<HorizontalEqualLayout>(Resource.Id.modalViewButtonsContainer);
            
            // This dialog shows no button image.
            FindViewById<ImageView>(Resource.Id.modalViewButtonImage).Visibility = ViewStates.Gone;
            _buttonsContainer.ItemTemplateId = Resource.Layout.button;

            // Added after the dialog so that, at equal elevation, it is drawn above it.
            _topArrow = this.InitAndAdd<ImageView>();
            _topArrow.AddFrameLayoutParams(WrapContent, WrapContent).AppendGravity(GravityFlags.CenterHorizontal);
            _topArrow.SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.arrow_notification));

            _dialog.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.notification_rounded_rect);
            // Clipping to the outline keeps children inside the rounded background.
            _dialog.ClipToOutline = true;
            // Both views get 12dp of elevation so their shadows match.
            _topArrow.Elevation = _dialog.Elevation = Context.GetPxValue(12);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<NotificationView, HomeNotificationViewModel> set)
        {
            set.Bind(_title).To(vm => vm.TitleLabel);
            set.Bind(_message).To(vm => vm.MessageLabel);
            set.Bind().For(v => v.ButtonViewModel).To(vm => vm.ButtonModel); 
            set.Bind().For(v => v.DialogBackgroundColor).To(vm => vm.BackgroundColor);
            set.Bind(_buttonsContainer).For("BackgroundColor").To(vm => vm.ButtonBackgroundColor);
            // Tinted once from the current view model colour; unlike the dialog, it does not
            // follow later changes to BackgroundColor.
            _topArrow.SetColorFilter(ViewModel.BackgroundColor.ToDroidColor(), PorterDuff.Mode.SrcAtop);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // The base frame height covers the tallest child, and adding the arrow's height makes
            // room for the dialog beneath it: a dialog of 200 and an arrow of 24 give 224.
            var totalHeight = MeasuredHeight + _topArrow.MeasuredHeight;
            SetMeasuredDimension(MeasuredWidth, totalHeight);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Replaces the base placement: the dialog spans from the arrow's bottom to the
            // measured height, for example from 24 to 224.
            _dialog.Layout(0, _topArrow.Bottom, MeasuredWidth, MeasuredHeight);
        }

        public Android.Graphics.Color DialogBackgroundColor
        {
            get => Android.Graphics.Color.Blue;
            // SrcAtop keeps the rounded shape and recolours it; the getter returns a fixed colour
            // and only the setter matters to the binding.
            set => _dialog.Background.SetColorFilter(value, PorterDuff.Mode.SrcAtop);
        }

        public ButtonViewModel ButtonViewModel
        {
            get => null;
            // Each value replaces the container's items with a one-element collection, so one
            // button is shown per set.
            set => _buttonsContainer.ItemsSource = new ObservableCollection<ButtonViewModel> { value };
        }
        
    }
}
