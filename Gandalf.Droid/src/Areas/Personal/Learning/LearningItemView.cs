/*
 * List item view for one help group. Every constructor paints the light-theme background. After
 * inflation, if a data context is already present, the item binds its image control to the group's
 * icon and its label to the group's header.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Gandalf.Core;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Help;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.Learning
{
    [Register("LearningItemView")]
    public class LearningItemView : GNRelativeLayout<HelpGroupsViewModel>
    {
        /// <summary>
        /// All three constructors call Init, so the background is set whether the view is created
        /// from code or from XML.
        /// </summary>
        public LearningItemView(Context context) : base(context) { Init(context); }
        public LearningItemView(Context context, IAttributeSet attrs) : base(context, attrs) { Init(context); }
        public LearningItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Init(context); }

        void Init(Context context)
        {
            this.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            // Bindings are created only if a data context exists when inflation finishes;
            // otherwise the item stays unbound.
            if (this.DataContext != null)
            {
                var imageControl = this.FindViewById<ImageControl>(Resource.Id.ImageIconForScreen);
                var labelControl = this.FindViewById<LabelControl>(Resource.Id.LabelForSceenItem);
                var labelControlView = this.FindViewById<LearningItemView>(Resource.Id.viewContainer);

                var set = this.CreateBindingSet<LearningItemView, HelpGroupsViewModel>();

                // The image and label controls are bound directly, without For, so their default
                // binding target receives the whole icon and header objects.
                set.Bind(imageControl)
                    .To(s => s.HelpIconImage);

                set.Bind(labelControl)
                    .To(s => s.Header);

                set.Apply();
            }
        }
    }
}
