// Stand-in for AndroidX: androidx.constraintlayout (ConstraintLayout and its LayoutParams, ConstraintSet, Guideline, helpers); constraints are kept on the children's LayoutParams.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    [Register("androidx/constraintlayout/widget/ConstraintLayout")]
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        /// <summary>The constraints of one child.</summary>
        [Register("androidx/constraintlayout/widget/ConstraintLayout$LayoutParams")]
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public const int ParentId = 0;
            public const int Unset = -1;
            public const int Horizontal = 0;
            public const int Vertical = 1;
            public const int Left = 1, Right = 2, Top = 3, Bottom = 4, Baseline = 5, Start = 6, End = 7;
            public const int MatchConstraint = 0;
            public const int MatchConstraintWrap = 1;
            public const int MatchConstraintSpread = 0;
            public const int MatchConstraintPercent = 2;
            public const int ChainSpread = 0, ChainSpreadInside = 1, ChainPacked = 2;

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (attrs != null)
                {
                    ReadConstraints(attrs);
                }
            }

            const string AppNamespace = "http://schemas.android.com/apk/res-auto";

            /// <summary>Takes the app:layout_constraint* attributes of the layout XML.</summary>
            void ReadConstraints(IAttributeSet attrs)
            {
                int Anchor(string name, int current)
                {
                    var value = attrs.GetAttributeValue(AppNamespace, name);
                    if (value == null)
                    {
                        return current;
                    }
                    return value == "parent" ? ParentId : attrs.GetAttributeResourceValue(AppNamespace, name, current);
                }

                float Number(string name, float current) => attrs.GetAttributeValue(AppNamespace, name) == null ? current : attrs.GetAttributeFloatValue(AppNamespace, name, current);

                LeftToLeft = Anchor("layout_constraintLeft_toLeftOf", LeftToLeft);
                LeftToRight = Anchor("layout_constraintLeft_toRightOf", LeftToRight);
                RightToLeft = Anchor("layout_constraintRight_toLeftOf", RightToLeft);
                RightToRight = Anchor("layout_constraintRight_toRightOf", RightToRight);
                TopToTop = Anchor("layout_constraintTop_toTopOf", TopToTop);
                TopToBottom = Anchor("layout_constraintTop_toBottomOf", TopToBottom);
                BottomToTop = Anchor("layout_constraintBottom_toTopOf", BottomToTop);
                BottomToBottom = Anchor("layout_constraintBottom_toBottomOf", BottomToBottom);
                BaselineToBaseline = Anchor("layout_constraintBaseline_toBaselineOf", BaselineToBaseline);
                StartToStart = Anchor("layout_constraintStart_toStartOf", StartToStart);
                StartToEnd = Anchor("layout_constraintStart_toEndOf", StartToEnd);
                EndToStart = Anchor("layout_constraintEnd_toStartOf", EndToStart);
                EndToEnd = Anchor("layout_constraintEnd_toEndOf", EndToEnd);
                HorizontalBias = Number("layout_constraintHorizontal_bias", HorizontalBias);
                VerticalBias = Number("layout_constraintVertical_bias", VerticalBias);
                MatchConstraintPercentWidth = Number("layout_constraintWidth_percent", MatchConstraintPercentWidth);
                MatchConstraintPercentHeight = Number("layout_constraintHeight_percent", MatchConstraintPercentHeight);
                GuidePercent = Number("layout_constraintGuide_percent", GuidePercent);
                DimensionRatio = attrs.GetAttributeValue(AppNamespace, "layout_constraintDimensionRatio") ?? DimensionRatio;
                var orientation = attrs.GetAttributeValue("http://schemas.android.com/apk/res/android", "orientation");
                if (orientation != null)
                {
                    Orientation = orientation == "vertical" ? Vertical : Horizontal;
                }
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams other)
                {
                    other.CopyConstraintsTo(this);
                }
            }

            public int LeftToLeft { get; set; } = Unset;
            public int LeftToRight { get; set; } = Unset;
            public int RightToLeft { get; set; } = Unset;
            public int RightToRight { get; set; } = Unset;
            public int TopToTop { get; set; } = Unset;
            public int TopToBottom { get; set; } = Unset;
            public int BottomToTop { get; set; } = Unset;
            public int BottomToBottom { get; set; } = Unset;
            public int BaselineToBaseline { get; set; } = Unset;
            public int StartToStart { get; set; } = Unset;
            public int StartToEnd { get; set; } = Unset;
            public int EndToStart { get; set; } = Unset;
            public int EndToEnd { get; set; } = Unset;
            public float HorizontalBias { get; set; } = 0.5f;
            public float VerticalBias { get; set; } = 0.5f;
            public string DimensionRatio { get; set; }
            public float VerticalWeight { get; set; } = Unset;
            public int VerticalChainStyle { get; set; } = ChainSpread;
            public int MatchConstraintDefaultWidth { get; set; } = MatchConstraintSpread;
            public int MatchConstraintDefaultHeight { get; set; } = MatchConstraintSpread;
            public float MatchConstraintPercentWidth { get; set; } = 1f;
            public float MatchConstraintPercentHeight { get; set; } = 1f;
            public int MatchConstraintMaxWidth { get; set; }
            public int GuideBegin { get; set; } = Unset;
            public int GuideEnd { get; set; } = Unset;
            public float GuidePercent { get; set; } = Unset;
            public int Orientation { get; set; } = Unset;

            internal void CopyConstraintsTo(LayoutParams to)
            {
                foreach (var property in typeof(LayoutParams).GetProperties())
                {
                    if (property.DeclaringType == typeof(LayoutParams) && property.CanWrite)
                    {
                        property.SetValue(to, property.GetValue(this));
                    }
                }
            }
        }
    }

    /// <summary>A set of constraints, read from a layout's children and written back to them.</summary>
    [Register("androidx/constraintlayout/widget/ConstraintSet")]
    public partial class ConstraintSet : Java.Lang.Object
    {
        public const int ParentId = 0;
        public const int Unset = -1;
        public const int Left = 1, Right = 2, Top = 3, Bottom = 4, Baseline = 5, Start = 6, End = 7;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int MatchConstraint = 0;
        public const int WrapContent = -2;
        public const int MatchConstraintWrap = 1;
        public const int MatchConstraintSpread = 0;
        public const int MatchConstraintPercent = 2;
        public const int ChainSpread = 0, ChainSpreadInside = 1, ChainPacked = 2;

        sealed class Constraint
        {
            public ConstraintLayout.LayoutParams Layout = new ConstraintLayout.LayoutParams(WrapContent, WrapContent);
            public float? TranslationZ;
            public float? Elevation;
            public float? Alpha;
            public int? Visibility;
        }

        readonly Dictionary<int, Constraint> constraints = new Dictionary<int, Constraint>();

        Constraint Get(int viewId)
        {
            if (!constraints.TryGetValue(viewId, out var constraint))
            {
                constraints[viewId] = constraint = new Constraint();
            }
            return constraint;
        }

        /// <summary>Copies the constraints of every child of the layout.</summary>
        public void Clone(ConstraintLayout constraintLayout)
        {
            constraints.Clear();
            for (var i = 0; i < constraintLayout.ChildCount; i++)
            {
                var view = constraintLayout.GetChildAt(i);
                var id = view.Id;
                if (id == View.NoId)
                {
                    throw new Java.Lang.RuntimeException("All children of ConstraintLayout must have ids to use ConstraintSet");
                }
                var constraint = Get(id);
                var source = view.LayoutParameters;
                var copy = source is ConstraintLayout.LayoutParams lp ? new ConstraintLayout.LayoutParams(lp) :
                    source != null ? new ConstraintLayout.LayoutParams(source) : new ConstraintLayout.LayoutParams(WrapContent, WrapContent);
                constraint.Layout = copy;
                constraint.Visibility = (int)view.Visibility;
                constraint.Alpha = view.Alpha;
                constraint.Elevation = view.Elevation;
                constraint.TranslationZ = view.TranslationZ;
            }
        }

        /// <summary>Copies the constraints of the children of a ConstraintLayout layout file.</summary>
        public void Clone(Context context, int constraintLayoutId) => Clone((ConstraintLayout)LayoutInflater.From(context).Inflate(constraintLayoutId, null));

        public void Clone(ConstraintSet set)
        {
            constraints.Clear();
            foreach (var pair in set.constraints)
            {
                constraints[pair.Key] = new Constraint
                {
                    Layout = new ConstraintLayout.LayoutParams(pair.Value.Layout),
                    TranslationZ = pair.Value.TranslationZ,
                    Elevation = pair.Value.Elevation,
                    Alpha = pair.Value.Alpha,
                    Visibility = pair.Value.Visibility,
                };
            }
        }

        /// <summary>Writes the constraints onto the layout's children that have them.</summary>
        public void ApplyTo(ConstraintLayout constraintLayout)
        {
            for (var i = 0; i < constraintLayout.ChildCount; i++)
            {
                var view = constraintLayout.GetChildAt(i);
                if (!constraints.TryGetValue(view.Id, out var constraint))
                {
                    continue;
                }
                view.LayoutParameters = new ConstraintLayout.LayoutParams(constraint.Layout);
                if (constraint.Visibility.HasValue)
                {
                    view.Visibility = (ViewStates)constraint.Visibility.Value;
                }
                if (constraint.Alpha.HasValue)
                {
                    view.Alpha = constraint.Alpha.Value;
                }
                if (constraint.Elevation.HasValue)
                {
                    view.Elevation = constraint.Elevation.Value;
                }
                if (constraint.TranslationZ.HasValue)
                {
                    view.TranslationZ = constraint.TranslationZ.Value;
                }
            }
            constraintLayout.RequestLayout();
        }

        public void Connect(int startId, int startSide, int endId, int endSide) => Connect(startId, startSide, endId, endSide, 0);

        /// <summary>Ties one side of a view to a side of another view (or of the parent), with a margin.</summary>
        public void Connect(int startId, int startSide, int endId, int endSide, int margin)
        {
            var lp = Get(startId).Layout;
            switch (startSide)
            {
                case Left:
                    if (endSide == Left) { lp.LeftToLeft = endId; lp.LeftToRight = Unset; }
                    else if (endSide == Right) { lp.LeftToRight = endId; lp.LeftToLeft = Unset; }
                    else throw BadSides(startSide, endSide);
                    lp.LeftMargin = margin;
                    break;
                case Right:
                    if (endSide == Left) { lp.RightToLeft = endId; lp.RightToRight = Unset; }
                    else if (endSide == Right) { lp.RightToRight = endId; lp.RightToLeft = Unset; }
                    else throw BadSides(startSide, endSide);
                    lp.RightMargin = margin;
                    break;
                case Top:
                    if (endSide == Top) { lp.TopToTop = endId; lp.TopToBottom = Unset; lp.BaselineToBaseline = Unset; }
                    else if (endSide == Bottom) { lp.TopToBottom = endId; lp.TopToTop = Unset; lp.BaselineToBaseline = Unset; }
                    else throw BadSides(startSide, endSide);
                    lp.TopMargin = margin;
                    break;
                case Bottom:
                    if (endSide == Bottom) { lp.BottomToBottom = endId; lp.BottomToTop = Unset; lp.BaselineToBaseline = Unset; }
                    else if (endSide == Top) { lp.BottomToTop = endId; lp.BottomToBottom = Unset; lp.BaselineToBaseline = Unset; }
                    else throw BadSides(startSide, endSide);
                    lp.BottomMargin = margin;
                    break;
                case Baseline:
                    if (endSide != Baseline) throw BadSides(startSide, endSide);
                    lp.BaselineToBaseline = endId;
                    lp.BottomToBottom = lp.BottomToTop = lp.TopToTop = lp.TopToBottom = Unset;
                    break;
                case Start:
                    if (endSide == Start) { lp.StartToStart = endId; lp.StartToEnd = Unset; }
                    else if (endSide == End) { lp.StartToEnd = endId; lp.StartToStart = Unset; }
                    else throw BadSides(startSide, endSide);
                    lp.MarginStart = margin;
                    break;
                case End:
                    if (endSide == End) { lp.EndToEnd = endId; lp.EndToStart = Unset; }
                    else if (endSide == Start) { lp.EndToStart = endId; lp.EndToEnd = Unset; }
                    else throw BadSides(startSide, endSide);
                    lp.MarginEnd = margin;
                    break;
                default:
                    throw BadSides(startSide, endSide);
            }
        }

        static Java.Lang.IllegalArgumentException BadSides(int startSide, int endSide) =>
            new Java.Lang.IllegalArgumentException("Cannot connect side " + startSide + " to side " + endSide);

        public void Clear(int viewId) => constraints.Remove(viewId);

        public void Clear(int viewId, int anchor)
        {
            if (!constraints.TryGetValue(viewId, out var constraint))
            {
                return;
            }
            var lp = constraint.Layout;
            switch (anchor)
            {
                case Left: lp.LeftToLeft = lp.LeftToRight = Unset; lp.LeftMargin = 0; break;
                case Right: lp.RightToLeft = lp.RightToRight = Unset; lp.RightMargin = 0; break;
                case Top: lp.TopToTop = lp.TopToBottom = Unset; lp.TopMargin = 0; break;
                case Bottom: lp.BottomToTop = lp.BottomToBottom = Unset; lp.BottomMargin = 0; break;
                case Baseline: lp.BaselineToBaseline = Unset; break;
                case Start: lp.StartToStart = lp.StartToEnd = Unset; lp.MarginStart = 0; break;
                case End: lp.EndToStart = lp.EndToEnd = Unset; lp.MarginEnd = 0; break;
                default: throw new Java.Lang.IllegalArgumentException("unknown constraint");
            }
        }

        public void ConstrainWidth(int viewId, int width) => Get(viewId).Layout.Width = width;
        public void ConstrainMaxWidth(int viewId, int width) => Get(viewId).Layout.MatchConstraintMaxWidth = width;
        public void ConstrainHeight(int viewId, int height) => Get(viewId).Layout.Height = height;

        public void ConstrainPercentWidth(int viewId, float percent)
        {
            var lp = Get(viewId).Layout;
            lp.MatchConstraintPercentWidth = percent;
            lp.MatchConstraintDefaultWidth = MatchConstraintPercent;
        }

        public void ConstrainPercentHeight(int viewId, float percent)
        {
            var lp = Get(viewId).Layout;
            lp.MatchConstraintPercentHeight = percent;
            lp.MatchConstraintDefaultHeight = MatchConstraintPercent;
        }

        public void SetHorizontalBias(int viewId, float bias) => Get(viewId).Layout.HorizontalBias = bias;
        public void SetVerticalBias(int viewId, float bias) => Get(viewId).Layout.VerticalBias = bias;
        public void SetDimensionRatio(int viewId, string ratio) => Get(viewId).Layout.DimensionRatio = ratio;
        public void SetVerticalWeight(int viewId, float weight) => Get(viewId).Layout.VerticalWeight = weight;
        public void SetVerticalChainStyle(int viewId, int chainStyle) => Get(viewId).Layout.VerticalChainStyle = chainStyle;
        public void SetTranslationZ(int viewId, float translationZ) => Get(viewId).TranslationZ = translationZ;

        public void SetGuidelinePercent(int guidelineId, float ratio)
        {
            var lp = Get(guidelineId).Layout;
            lp.GuidePercent = ratio;
            lp.GuideBegin = Unset;
            lp.GuideEnd = Unset;
        }
    }

    /// <summary>An invisible line that other views are constrained to.</summary>
    [Register("androidx/constraintlayout/widget/Guideline")]
    public class Guideline : View
    {
        public Guideline(Context context) : base(context) { Visibility = ViewStates.Gone; }
        public Guideline(Context context, IAttributeSet attrs) : base(context, attrs) { Visibility = ViewStates.Gone; }
        protected Guideline(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        ConstraintLayout.LayoutParams Params
        {
            get
            {
                if (LayoutParameters is ConstraintLayout.LayoutParams lp)
                {
                    return lp;
                }
                var created = LayoutParameters != null ? new ConstraintLayout.LayoutParams(LayoutParameters) : new ConstraintLayout.LayoutParams(0, 0);
                LayoutParameters = created;
                return created;
            }
        }

        public void SetGuidelinePercent(float ratio)
        {
            var lp = Params;
            lp.GuidePercent = ratio;
            lp.GuideBegin = ConstraintLayout.LayoutParams.Unset;
            lp.GuideEnd = ConstraintLayout.LayoutParams.Unset;
            LayoutParameters = lp;
        }
    }

    /// <summary>Base of the helpers that refer to other views by id.</summary>
    [Register("androidx/constraintlayout/widget/ConstraintHelper")]
    public abstract class ConstraintHelper : View
    {
        protected ConstraintHelper(Context context) : base(context) { }
        protected ConstraintHelper(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ConstraintHelper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.ConstraintLayout.Helper.Widget
{
    /// <summary>Lays the views it refers to out in a row or column that wraps.</summary>
    [Register("androidx/constraintlayout/helper/widget/Flow")]
    public class Flow : AndroidX.ConstraintLayout.Widget.ConstraintHelper
    {
        public Flow(Context context) : base(context) { }
        public Flow(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Flow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
