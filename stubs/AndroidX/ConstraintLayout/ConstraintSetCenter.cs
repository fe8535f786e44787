// Stand-in for AndroidX: androidx.constraintlayout ConstraintSet centring, and the anchor/side enums the bindings give for its int constants.
namespace AndroidX.ConstraintLayout.Widget
{
    public partial class ConstraintSet
    {
        /// <summary>Centres the view horizontally on another view (or the parent), both sides tied and the bias in the middle.</summary>
        public void CenterHorizontally(int viewId, int toView)
        {
            Connect(viewId, Left, toView, Left, 0);
            Connect(viewId, Right, toView, Right, 0);
            SetHorizontalBias(viewId, 0.5f);
        }

        /// <summary>Centres the view vertically on another view (or the parent), both sides tied and the bias in the middle.</summary>
        public void CenterVertically(int viewId, int toView)
        {
            Connect(viewId, Top, toView, Top, 0);
            Connect(viewId, Bottom, toView, Bottom, 0);
            SetVerticalBias(viewId, 0.5f);
        }
    }

    /// <summary>The sides a constraint ties, as ConstraintSet's constants.</summary>
    public enum ConstraintSetAnchor
    {
        Left = ConstraintSet.Left,
        Right = ConstraintSet.Right,
        Top = ConstraintSet.Top,
        Bottom = ConstraintSet.Bottom,
        Baseline = ConstraintSet.Baseline,
        Start = ConstraintSet.Start,
        End = ConstraintSet.End,
    }

    /// <summary>The sides a constraint ties, as ConstraintSet's constants.</summary>
    public enum ConstraintType
    {
        Left = ConstraintSet.Left,
        Right = ConstraintSet.Right,
        Top = ConstraintSet.Top,
        Bottom = ConstraintSet.Bottom,
        Baseline = ConstraintSet.Baseline,
        Start = ConstraintSet.Start,
        End = ConstraintSet.End,
    }

    /// <summary>The id that stands for the parent layout in a constraint.</summary>
    public enum ParentId
    {
        Parent = ConstraintSet.ParentId,
    }

    /// <summary>The sizes a constrained dimension takes, as ConstraintSet's constants.</summary>
    public enum Dimension
    {
        Spread = ConstraintSet.MatchConstraintSpread,
        Wrap = ConstraintSet.WrapContent,
    }
}
