/*
 * Fluent helpers that change one FontStyle setting on a LabelViewModel and return the same label
 * so calls chain, e.g. lbl.CenterAligned().Bolded(). Each method reads FontStyle into a local,
 * changes it and assigns it back; the assignment is what stores the change if FontStyle is a value
 * type. A null label throws NullReferenceException.
 */
using Gandalf.ViewModels.Common;

namespace Gandalf
{
    /// <summary>
    /// Sweeten up the programming experience with convenience methods
    /// </summary>
    public static class LabelViewModelExtensions
    {
        public static LabelViewModel CenterAligned(this LabelViewModel lbl)
        {
            var style = lbl.FontStyle;
            style.HorizontalAlignment = Alignment.Center;
            lbl.FontStyle = style;
            return lbl;
        }
        
        public static LabelViewModel LeftAligned(this LabelViewModel lbl)
        {
            var style = lbl.FontStyle;
            style.HorizontalAlignment = Alignment.Left;
            lbl.FontStyle = style;
            return lbl;
        }
        
        public static LabelViewModel RightAligned(this LabelViewModel lbl)
        {
            var style = lbl.FontStyle;
            style.HorizontalAlignment = Alignment.Right;
            lbl.FontStyle = style;
            return lbl;
        }

        public static LabelViewModel Bolded(this LabelViewModel lbl)
        {
            var style = lbl.FontStyle;
            style.Weight = "Bold";
            lbl.FontStyle = style;
            return lbl;
        }
        
        /// <summary>
        /// Any weight string is accepted; Bolded is the same as Weighted("Bold").
        /// </summary>
        public static LabelViewModel Weighted(this LabelViewModel lbl, string weight)
        {
            var style = lbl.FontStyle;
            style.Weight = weight;
            lbl.FontStyle = style;
            return lbl;
        }

        /// <summary>
        /// The amount and its unit are written in one FontStyle assignment, so the label never
        /// holds the new amount with the old unit.
        /// </summary>
        public static LabelViewModel Spaced(this LabelViewModel lbl, float space, LineSpaceUnit unit)
        {
            var style = lbl.FontStyle;
            style.LineSpace = space;
            style.LineSpaceUnit = unit;
            lbl.FontStyle = style;
            return lbl;
        }
    }
}
