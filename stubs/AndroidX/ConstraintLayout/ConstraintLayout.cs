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

        readonly Dictionary<View, (int X, int Y)> places = new Dictionary<View, (int X, int Y)>();

        /// <summary>Each child measured, then sized and placed by its constraints across, then down (its height measured at
        /// its width); a wrap_content side of this layout takes the longest run of ties and sizes from one side to the other, its percent
        /// lengths and guidelines included.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var views = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToArray();
            int padW = PaddingLeft + PaddingRight, padH = PaddingTop + PaddingBottom;
            var x = new Axis(views, false);
            var y = new Axis(views, true);
            for (int i = 0; i < views.Length; i++)
            {
                var c = views[i];
                if (c.Visibility == ViewStates.Gone) continue;
                c.Measure(Spec(widthMeasureSpec, padW, x, i), Spec(heightMeasureSpec, padH, y, i));
                (x.Len[i], y.Len[i]) = (c.MeasuredWidth, c.MeasuredHeight);
                var ratio = Ratio(c);
                if (ratio > 0 && x.Dim(i) == MatchConstraint && (y.Dim(i) != MatchConstraint || y.Percent(i)))
                {
                    var h = y.Percent(i) ? (int)(y.Lp(i).MatchConstraintPercentHeight * (MeasureSpec.GetSize(heightMeasureSpec) - padH)) : y.Dim(i) > 0 ? y.Dim(i) : y.Len[i];
                    (x.Len[i], x.Fixed[i]) = ((int)(h * ratio), true);
                }
            }
            int width = ResolveSize(Math.Max(x.Need() + padW, MinimumWidth), widthMeasureSpec);
            x.Solve(width - padW);
            for (int i = 0; i < views.Length; i++)
            {
                var c = views[i];
                if (c.Visibility == ViewStates.Gone) continue;
                c.Measure(MeasureSpec.MakeMeasureSpec(x.Len[i], MeasureSpecMode.Exactly), Spec(heightMeasureSpec, padH, y, i));
                y.Len[i] = c.MeasuredHeight;
                var ratio = Ratio(c);
                if (ratio > 0 && y.Dim(i) == MatchConstraint && !x.Fixed[i] && !y.Percent(i))
                {
                    (y.Len[i], y.Fixed[i]) = ((int)(x.Len[i] / ratio), true);
                }
            }
            int height = ResolveSize(Math.Max(y.Need() + padH, MinimumHeight), heightMeasureSpec);
            y.Solve(height - padH);
            places.Clear();
            for (int i = 0; i < views.Length; i++)
            {
                if (views[i].Visibility == ViewStates.Gone) continue;
                views[i].Measure(MeasureSpec.MakeMeasureSpec(x.Len[i], MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(y.Len[i], MeasureSpecMode.Exactly));
                places[views[i]] = (PaddingLeft + x.Pos[i], PaddingTop + y.Pos[i]);
            }
            SetMeasuredDimension(width, height);
        }

        /// <summary>A child's first measure: its own size, the layout's (less margins) for match_parent, at most the layout's otherwise.</summary>
        static int Spec(int spec, int padding, Axis axis, int i) =>
            GetChildMeasureSpec(spec, padding + axis.Margins(i), axis.Dim(i) == MatchConstraint ? ViewGroup.LayoutParams.WrapContent : axis.Dim(i));

        /// <summary>The width to height ratio of "16:9", "W,16:9" or "1.5"; 0 with none.</summary>
        static float Ratio(View c)
        {
            var text = (c.LayoutParameters as LayoutParams)?.DimensionRatio;
            if (string.IsNullOrEmpty(text)) return 0;
            var parts = text.Substring(text.IndexOf(',') + 1).Split(':');
            float.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var w);
            float h = 1;
            if (parts.Length > 1) float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out h);
            return w > 0 && h > 0 ? w / h : 0;
        }

        const int MatchConstraint = LayoutParams.MatchConstraint;

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone) continue;
                var (x, y) = places.TryGetValue(c, out var place) ? place : (PaddingLeft, PaddingTop);
                c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
            }
        }

        /// <summary>The children's places and sizes along one axis (across or down), as ConstraintLayout solves their ties:
        /// tied on both sides, a child lies between its anchors by its bias, or spans them when 0dp; tied on one side, at that
        /// anchor; free, at the start. Children tied to each other in turn are a chain, spread, spread inside or packed.</summary>
        sealed class Axis
        {
            const int None = -1, Parent = -2;
            readonly View[] views;
            readonly bool vertical;
            readonly (int Target, bool Far, int Margin)[] starts, ends;
            readonly int[] state;
            public readonly int[] Pos, Len;
            public readonly bool[] Fixed;
            int size;

            public Axis(View[] views, bool vertical)
            {
                this.views = views;
                this.vertical = vertical;
                Pos = new int[views.Length];
                Len = new int[views.Length];
                Fixed = new bool[views.Length];
                state = new int[views.Length];
                starts = new (int, bool, int)[views.Length];
                ends = new (int, bool, int)[views.Length];
                for (int i = 0; i < views.Length; i++)
                {
                    var lp = Lp(i);
                    var m = views[i].LayoutParameters as MarginLayoutParams;
                    // Only a gone view's own margins drop to zero here; sides tied to a gone view
                    // keep their usual margin, since the layout_goneMargin settings that
                    // ConstraintLayout applies then are not supported.
                    var gone = views[i].Visibility == ViewStates.Gone;
                    if (lp == null)
                    {
                        starts[i] = ends[i] = (None, false, 0);
                    }
                    else if (vertical)
                    {
                        // A baseline tie is taken as top tied to the target's top, so text
                        // baselines are not lined up as ConstraintLayout lines them up.
                        var top = lp.TopToTop == Unset && lp.TopToBottom == Unset ? lp.BaselineToBaseline : lp.TopToTop;
                        starts[i] = Side(top, lp.TopToBottom, gone ? 0 : lp.TopMargin);
                        ends[i] = Side(lp.BottomToBottom, lp.BottomToTop, gone ? 0 : lp.BottomMargin);
                    }
                    else
                    {
                        // Start and end are read as left and right, with none of the mirroring
                        // ConstraintLayout does in right-to-left layouts.
                        var relative = lp.StartToStart != Unset || lp.StartToEnd != Unset;
                        starts[i] = Side(relative ? lp.StartToStart : lp.LeftToLeft, relative ? lp.StartToEnd : lp.LeftToRight, gone ? 0 : lp.LeftMargin);
                        relative = lp.EndToEnd != Unset || lp.EndToStart != Unset;
                        ends[i] = Side(relative ? lp.EndToEnd : lp.RightToRight, relative ? lp.EndToStart : lp.RightToLeft, gone ? 0 : lp.RightMargin);
                    }
                }
            }

            const int Unset = LayoutParams.Unset;

            /// <summary>A side tied to the same side (near) or the other side (far) of a sibling or of the layout.</summary>
            (int, bool, int) Side(int near, int far, int margin)
            {
                var id = near != Unset ? near : far;
                var target = id == Unset ? None : id == LayoutParams.ParentId ? Parent : Array.FindIndex(views, v => v.Id == id);
                return (target < 0 && target != Parent ? None : target, near == Unset, margin);
            }

            public LayoutParams Lp(int i) => views[i].LayoutParameters as LayoutParams;
            public int Dim(int i) => vertical ? views[i].LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent : views[i].LayoutParameters?.Width ?? ViewGroup.LayoutParams.WrapContent;
            public int Margins(int i) => views[i].LayoutParameters is MarginLayoutParams m ? vertical ? m.TopMargin + m.BottomMargin : m.LeftMargin + m.RightMargin : 0;
            public bool Percent(int i) => Dim(i) == MatchConstraint && Lp(i) != null && (vertical ? Lp(i).MatchConstraintDefaultHeight : Lp(i).MatchConstraintDefaultWidth) == LayoutParams.MatchConstraintPercent;
            bool Gone(int i) => views[i].Visibility == ViewStates.Gone;
            float Bias(int i) => Lp(i) == null ? 0.5f : vertical ? Lp(i).VerticalBias : Lp(i).HorizontalBias;
            bool Spans(int i) => !Fixed[i] && !Percent(i) && Dim(i) == MatchConstraint && starts[i].Target != None && ends[i].Target != None;

            /// <summary>The length the children need: the most any one takes with what ties it to the layout's two sides, where
            /// a percent length or guideline is that part of the layout's length (a run of f pixels and part p needs f / (1 - p)).</summary>
            public int Need()
            {
                int need = 0;
                for (int i = 0; i < views.Length; i++)
                {
                    if (Gone(i)) continue;
                    var (start, end, own) = (From(i, false, 0), From(i, true, 0), Length(i));
                    int run = start.Fixed + own.Fixed + end.Fixed;
                    float part = start.Part + own.Part + end.Part;
                    if (part < 1) need = Math.Max(need, (int)Math.Ceiling(run / (1 - part)));
                }
                return need;
            }

            /// <summary>A child's length: its measured one, or its part of the layout's when a percent.</summary>
            (int Fixed, float Part) Length(int i) => Percent(i) ? (0, vertical ? Lp(i).MatchConstraintPercentHeight : Lp(i).MatchConstraintPercentWidth) : (Len[i], 0);

            bool Guide(int i) => views[i] is Guideline && Lp(i) != null && Lp(i).Orientation == (vertical ? LayoutParams.Horizontal : LayoutParams.Vertical);

            /// <summary>How far a side lies from the layout's own side: pixels and a part of the layout's length.</summary>
            (int Fixed, float Part) From(int i, bool end, int depth)
            {
                var (target, far, margin) = end ? ends[i] : starts[i];
                if (target == None || depth > views.Length) return (0, 0);
                if (target == Parent) return (far ? 0 : margin, 0);
                if (Guide(target))
                {
                    var lp = Lp(target);
                    (int Fixed, float Part) at = lp.GuideBegin >= 0 ? (lp.GuideBegin, 0) : lp.GuideEnd >= 0 ? (-lp.GuideEnd, 1) : (0, lp.GuidePercent);
                    return end ? (margin - at.Fixed, 1 - at.Part) : (margin + at.Fixed, at.Part);
                }
                var (from, length) = (From(target, end, depth + 1), far ? Length(target) : (0, 0));
                return (from.Fixed + length.Fixed + margin, from.Part + length.Part);
            }

            public void Solve(int size)
            {
                this.size = size;
                for (int i = 0; i < views.Length; i++) Resolve(i);
            }

            /// <summary>Where a side's anchor lies: the layout's start or end, or the near or far side of its sibling.</summary>
            int Edge((int Target, bool Far, int Margin) side, bool end)
            {
                var atEnd = end != side.Far;
                if (side.Target == Parent) return atEnd ? size : 0;
                Resolve(side.Target);
                return atEnd ? Pos[side.Target] + Len[side.Target] : Pos[side.Target];
            }

            void Resolve(int i)
            {
                if (state[i] != 0) return;
                var chain = new List<int> { i };
                for (int p; (p = Previous(chain[0])) >= 0 && !chain.Contains(p);) chain.Insert(0, p);
                for (int n; (n = Next(chain[chain.Count - 1])) >= 0 && !chain.Contains(n);) chain.Add(n);
                foreach (var c in chain) state[c] = 1;
                if (chain.Count > 1) PlaceChain(chain); else Place(i);
                foreach (var c in chain) state[c] = 2;
            }

            int Previous(int i) => starts[i].Target >= 0 && starts[i].Far && ends[starts[i].Target].Target == i && ends[starts[i].Target].Far ? starts[i].Target : -1;
            int Next(int i) => ends[i].Target >= 0 && ends[i].Far && starts[ends[i].Target].Target == i && starts[ends[i].Target].Far ? ends[i].Target : -1;

            void Place(int i)
            {
                var lp = Lp(i);
                if (Guide(i))
                {
                    Pos[i] = lp.GuideBegin >= 0 ? lp.GuideBegin : lp.GuideEnd >= 0 ? size - lp.GuideEnd : (int)(lp.GuidePercent * size);
                    Len[i] = 0;
                    return;
                }
                var (s, e) = (starts[i], ends[i]);
                if (Gone(i))
                {
                    Len[i] = 0;
                }
                else if (Dim(i) == ViewGroup.LayoutParams.MatchParent)
                {
                    (Pos[i], Len[i]) = (s.Margin, Math.Max(0, size - s.Margin - e.Margin));
                    return;
                }
                else if (Percent(i))
                {
                    Len[i] = (int)((vertical ? lp.MatchConstraintPercentHeight : lp.MatchConstraintPercentWidth) * size);
                }
                int a = s.Target != None ? Edge(s, false) + s.Margin : 0, b = e.Target != None ? Edge(e, true) - e.Margin : size;
                if (Spans(i) && !Gone(i))
                {
                    // No maximum applies down the layout here, while ConstraintLayout also honours
                    // a maximum height.
                    var max = vertical ? 0 : lp.MatchConstraintMaxWidth;
                    Len[i] = Math.Max(0, max > 0 ? Math.Min(max, b - a) : b - a);
                    Pos[i] = a + (int)((b - a - Len[i]) * Bias(i) + 0.5f);
                }
                else if (s.Target != None && e.Target != None) Pos[i] = a + (int)((b - a - Len[i]) * Bias(i) + 0.5f);
                else Pos[i] = s.Target == None && e.Target != None ? b - Len[i] : a;
            }

            /// <summary>A chain between the head's start anchor and the tail's end anchor: 0dp members share what the others
            /// leave (by their weights); otherwise the head's style spreads the members, or packs them by the head's bias.
            /// Tied on one end only, it lies packed at that end.</summary>
            void PlaceChain(List<int> chain)
            {
                int head = chain[0], tail = chain[chain.Count - 1];
                int a = starts[head].Target != None ? Edge(starts[head], false) + starts[head].Margin : 0;
                int b = ends[tail].Target != None ? Edge(ends[tail], true) - ends[tail].Margin : size;
                int used = 0, shown = 0;
                float weights = 0;
                for (int k = 0; k < chain.Count; k++)
                {
                    var m = chain[k];
                    if (Gone(m)) { Len[m] = 0; continue; }
                    shown++;
                    if (Percent(m)) Len[m] = (int)((vertical ? Lp(m).MatchConstraintPercentHeight : Lp(m).MatchConstraintPercentWidth) * size);
                    if (Dim(m) == MatchConstraint && !Fixed[m] && !Percent(m)) weights += Weight(m); else used += Len[m];
                    if (k > 0) used += ends[chain[k - 1]].Margin + starts[m].Margin;
                }
                // A chain tied on one end only lies packed at that end, as its length is measured.
                if (ends[tail].Target == None) b = a + used;
                else if (starts[head].Target == None) a = b - used;
                int free = b - a - used, gap = 0, x = a;
                // Horizontal chains always spread here, while ConstraintLayout also takes a
                // horizontal chain style from the head.
                var style = vertical && Lp(head) != null ? Lp(head).VerticalChainStyle : LayoutParams.ChainSpread;
                if (weights > 0)
                {
                    foreach (var m in chain)
                        if (!Gone(m) && Dim(m) == MatchConstraint && !Fixed[m] && !Percent(m)) Len[m] = Math.Max(0, (int)(free * Weight(m) / weights));
                }
                else if (style == LayoutParams.ChainPacked) x = a + (int)(free * Bias(head) + 0.5f);
                else if (style == LayoutParams.ChainSpreadInside) gap = shown > 1 ? free / (shown - 1) : 0;
                else x = a + (gap = free / (shown + 1));
                for (int k = 0; k < chain.Count; k++)
                {
                    var m = chain[k];
                    if (k > 0) x += ends[chain[k - 1]].Margin + starts[m].Margin + (Gone(m) ? 0 : gap);
                    Pos[m] = x;
                    x += Len[m];
                }
            }

            /// <summary>
            /// Weights count only in vertical chains here, so 0dp members of a horizontal chain
            /// always share evenly, unlike ConstraintLayout, which also reads horizontal weights.
            /// </summary>
            float Weight(int i) => vertical && Lp(i) != null && Lp(i).VerticalWeight > 0 ? Lp(i).VerticalWeight : 1;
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
                MatchConstraintDefaultWidth = attrs.GetAttributeValue(AppNamespace, "layout_constraintWidth_percent") == null ? MatchConstraintDefaultWidth : MatchConstraintPercent;
                MatchConstraintDefaultHeight = attrs.GetAttributeValue(AppNamespace, "layout_constraintHeight_percent") == null ? MatchConstraintDefaultHeight : MatchConstraintPercent;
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
