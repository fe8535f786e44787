/*
 * Builds a vertical program picker in code: one full-width choice for all programs, then the
 * programs three per row in equal-width cells. Each run of AddViews first removes every existing
 * child, so the layout is rebuilt from the view model. A short last row is padded with empty
 * spaces so its cells keep the width of a full row.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Classes;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.ROS.RSR;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Personal.ROS.Layouts
{
    public class ProgramPickerLayout : GNLinearLayout<ProgramPickerViewModel>
    {
        public ProgramPickerLayout(Context context) : base(context)
        {
            // Margins are fixed at construction from 15 and 8 via GetPxValue; LeftMargin is the
            // outer edge margin and ElementMargin the gap between cells and rows.
            LeftMargin = base.Context.GetPxValue(15);
            ElementMargin = base.Context.GetPxValue(8);
            Orientation = Android.Widget.Orientation.Vertical;
            BindView();
        }
        
        readonly int LeftMargin;
        readonly int ElementMargin;

        protected void BindView()
        {
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            // AddViews is deferred through DelayBind so it runs once a data context is available,
            // not in the constructor.
            this.DelayBind(AddViews);
        }

        private void AddViews()
        {
            RemoveButtons();

            if (ViewModel == null || ViewModel.Programs == null) { return; }
            
            SelectableView view = new SelectableView(Context);
            AddView(view);
            view.AddLinearLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent).AppendMargins(LeftMargin, ElementMargin, LeftMargin, 0);
            view.DataContext = ViewModel.AllPrograms;


            // currentColumn cycles 0, 1, 2; the third cell sets it to -1 so the increment at the
            // loop's end starts a new row at 0. Example: five programs give row one items 0 to 2,
            // row two items 3 and 4 in columns 0 and 1.
            var currentColumn = 0;
            LinearLayout currentRow = null;
            for (int i = 0; i < ViewModel.Programs.Count(); i++)
            {
                var item = ViewModel.Programs.ElementAt(i);
                var itemView = new SelectableView(Context);
                itemView.DataContext = item;

                // Width 0 with weight 1 splits each row into equal thirds; only the first cell
                // gets the outer left margin and only the third the outer right margin.
                if (currentColumn == 0)
                {
                    currentRow = new LinearLayout(Context);
                    currentRow.AddLinearLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent).AppendMargins(0, ElementMargin, 0, 0);
                    AddView(currentRow);
                    itemView.AddLinearLayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1).AppendGravity(GravityFlags.CenterVertical).AppendMargins(LeftMargin, 0, ElementMargin, 0);
                }
                else if (currentColumn == 1)
                {
                    itemView.AddLinearLayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1).AppendGravity(GravityFlags.CenterVertical).AppendMargins(0, 0, ElementMargin, 0);
                }
                else
                {
                    currentColumn = -1;
                    itemView.AddLinearLayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1).AppendGravity(GravityFlags.CenterVertical).AppendMargins(0, 0, LeftMargin, 0);
                }

                currentRow.AddView(itemView);

                //on last item, fill the space if needed
                if (i + 1 == ViewModel.Programs.Count() && currentColumn != -1)
                {
                    // Column -1 means the row is already full; otherwise the column index tells
                    // how many cells are still free.
                    FillRemaningWithSpaces(currentRow, currentColumn);
                }

                //on last item, adjust bottom margin
                if (i + 1 == ViewModel.Programs.Count())
                {
                    (currentRow.LayoutParameters as LinearLayout.LayoutParams).AppendMargins(0, ElementMargin, 0, ElementMargin);
                }
                currentColumn ++;
            }
        }

        private void FillRemaningWithSpaces(LinearLayout linearLayout, int row)
        {
            // Last item in column 0 gives |2 - 0| = 2 spaces, in column 1 gives 1. Spaces take the
            // same weight as items so the row's items don't stretch; the first gets ElementMargin
            // on its right, the second LeftMargin.
            var freshCells = Math.Abs(2 - row);
            for (int i = 0; i < freshCells; i++)
            {
                Space view = new Space(Context);
                if (i == 0)
                {
                    view.AddLinearLayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1).AppendGravity(GravityFlags.CenterVertical).AppendMargins(0, 0, ElementMargin, 0);
                }
                else if (i == 1)
                {
                    view.AddLinearLayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1).AppendGravity(GravityFlags.CenterVertical).AppendMargins(0, 0, LeftMargin, 0);
                }

                linearLayout.AddView(view);
            }
        }

        private void RemoveButtons()
        {
            // Removes the child at index 0 ChildCount times, so every view from an earlier
            // AddViews is removed and disposed.
            for (int i = ChildCount; i > 0; i--)
            {
                var view = GetChildAt(0);
                RemoveView(view);
                view.Dispose();
            }
        }
    }
}
