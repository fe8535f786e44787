/*
 * Lays out a titled row of gain items over a dashed center line in a relative layout bound to a
 * GainViewModel. The title sits at the left. A HorizontalEqualLayout to its right builds one item
 * per entry of Gains from the favorite_gaininfoitem template. A view 50 tall spans the same
 * horizontal extent behind the items. The line's color arrives through DashedLineColor, which
 * restyles a shared GradientDrawable used as that view's background.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using MvvmCross.Binding.BindingContext;
using Gandalf.ViewModels.Favorites;
using Gandalf.Droid.Shared.ViewControls;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Android.Runtime.Register("gandalf.droid.areas.home.favorite.FavoriteGainView")]
    public class FavoriteGainView : GNRelativeLayout
    {
        private LabelControl _title;
        private HorizontalEqualLayout _gainSlidersLayout;
        private View _dashedLineView;
        private Color _dashedLineColor;
        private readonly GradientDrawable DashedLineDrawable = new GradientDrawable();

        public FavoriteGainView(Context context) : base(context)
        {
            Initialize();
        }

        public FavoriteGainView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        private void Initialize()
        {
            _title = this.InitAndAdd<LabelControl>();
            // Ids are assigned before LayoutViews runs because its rules position siblings by
            // these ids.
            _title.Id = Resource.Id.label1;

            DashedLineDrawable.SetShape(ShapeType.Line);
            // This view is added before the item layout, so it is drawn beneath the sliders.
            _dashedLineView = this.InitAndAdd<View>();
            _dashedLineView.SetLayerType(Android.Views.LayerType.Software, null);

            _gainSlidersLayout = new HorizontalEqualLayout(Context);
            _gainSlidersLayout.Id = Resource.Id.gainSliders;
            _gainSlidersLayout.ItemTemplateId = Resource.Layout.favorite_gaininfoitem;
            AddView(_gainSlidersLayout);

            LayoutViews();
            Bind();
        }

        private void LayoutViews()
        {
            var tlp = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            _title.LayoutParameters = tlp;

            var fillLp = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            fillLp.AddRule(LayoutRules.RightOf, _title.Id);
            fillLp.LeftMargin = Context.GetPxValue(50);
            _gainSlidersLayout.LayoutParameters = fillLp;

            // Centering it vertically in the parent and stretching it to the item layout's left
            // and right edges makes the line run under the sliders only.
            var dividerLp = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, Context.GetPxValue(50));
            dividerLp.AddRule(LayoutRules.CenterInParent);
            dividerLp.AddRule(LayoutRules.AlignLeft, _gainSlidersLayout.Id);
            dividerLp.AddRule(LayoutRules.AlignRight, _gainSlidersLayout.Id);

            _dashedLineView.LayoutParameters = dividerLp;
        }

        private void Bind()
        {
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FavoriteGainView, GainViewModel>();

                set.Bind(_title).To(vm => vm.TitleLabel);
                set.Bind(_gainSlidersLayout).For(v => v.ItemsSource).To(vm => vm.Gains);
                set.Bind().For(v => v.DashedLineColor).To(vm => vm.CenterLineColor);

                set.Apply();
            });
        }

        private void UpdateDashedLineColor(Color newColor)
        {
            // Sets a stroke width of 1, a dash of 1 and a gap of 3, all through GetPxValue. The
            // same drawable is reused and reassigned as the background on each call.
            DashedLineDrawable.SetStroke(Context.GetPxValue(1), newColor, Context.GetPxValue(1), Context.GetPxValue(3));
            _dashedLineView.Background = DashedLineDrawable;
        }

        public Color DashedLineColor
        {
            get => _dashedLineColor;
            // UpdateDashedLineColor is reached only through this callback, and until then the line
            // view has no background.
            set => this.SetProperty(ref _dashedLineColor, value, UpdateDashedLineColor);
        }
    }
}
