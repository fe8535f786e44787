/*
 * A text badge drawn on a layered background loaded from a drawable resource, and always measured
 * as a square. Binding sets the text, font, text colour, the fill colour of the first layer and an
 * icon in the second layer, looked up by resource name.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Constants;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.UpdatesAndRequests;
using MvvmCross.Binding.BindingContext;
using static Android.Views.View;
using static Android.Widget.TextView;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/GNBadge")]
    public class GNBadge : LabelBase<GNBadge, BadgeViewModel>
    {
        /// <summary>
        /// Layered drawable that is also set as the view's Background, so replacing or recolouring
        /// its layers changes what the badge shows.
        /// </summary>
        LayerDrawable layerDrawable;
        public GNBadge(Context context) : base(context) { Initialize(); }
        public GNBadge(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public GNBadge(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        void Initialize()
        {
            // A fresh oval GradientDrawable replaces the resource's first layer, so
            // FirstLayerDrawable can recolour it with SetColor. The cast on the next line throws
            // if the resource is not a layer list.
            var secondLayerDrawable = new GradientDrawable();
            secondLayerDrawable.SetShape(ShapeType.Oval);

            Background = layerDrawable = (LayerDrawable)AndroidX.Core.Content.ContextCompat.GetDrawable(Context, Resource.Drawable.generic_bezeled_circle_large);
            layerDrawable.SetDrawableByLayerId(Resource.Id.firstLayerDrawable, secondLayerDrawable);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<GNBadge, BadgeViewModel> set)
        {
            set.Bind().For(x => x.Text).To(vm => vm.Text.Text.Text);
            set.Bind().For(v => v.BindTestIdentifier()).To(vm => vm.Text.Text.UITestID);
            set.Bind().For("FontStyle").To(vm => vm.Text.FontStyle);
            set.Bind().For("TextColor").To(vm => vm.Text.CurrentColor);
            set.Bind().For(nameof(FirstLayerDrawable)).To(vm => vm.BackgroundColor);
            set.Bind().For(nameof(SecondLayerDrawable)).To(vm => vm.Icon);
        }
        /// <summary>
        /// A write-only binding target: the getter always returns Transparent. The setter recolours
        /// the first layer, and does nothing if that layer is not a GradientDrawable.
        /// </summary>
        public Color FirstLayerDrawable
        {
            get => Color.Transparent;
            set
            {
                var firstLayer = layerDrawable.FindDrawableByLayerId(Resource.Id.firstLayerDrawable) as GradientDrawable;
                firstLayer?.SetColor(value);
            }
        }

        /// <summary>
        /// A write-only binding target that takes a drawable resource name. An unknown name, or a
        /// lookup that returns null, puts an empty ColorDrawable in the second layer, which clears
        /// the icon.
        /// </summary>
        public string SecondLayerDrawable
        {
            get => null;
            set => layerDrawable.SetDrawableByLayerId(Resource.Id.secondLayerDrawable, Context.GetDrawableByResourceName(value) ?? new ColorDrawable());
        }

        /// <summary>
        /// Squares the badge on its larger side: if the base measure gives 40 × 24, the result is
        /// 40 × 40, so the oval background stays round.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            var d = System.Math.Max(MeasuredHeight, MeasuredWidth);
            SetMeasuredDimension(d, d);
        }
    }
}
