/*
 * The list behind ProgramOverviewLayout: each row is a program_overview_section_controller item,
 * separated by the dark theme's divider colour.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Gandalf.Droid.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Home.ProgramOverview
{
    public class ProgramOverviewSectionsList : MvxListView
    {
        public ProgramOverviewSectionsList(Context context) : base(context, null, null)
        {
            Initialize();
        }

        void Initialize()
        {
            // A fresh MvxAdapter with its own binding context and inflater, since the constructor
            // passes null for both the attributes and the adapter.
            Adapter = new MvxAdapter(Context,
                new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context))));

            OverscrollFooter = new ColorDrawable(Color.Transparent);
            ItemTemplateId = Resource.Layout.program_overview_section_controller;
            Divider = new ColorDrawable(SharedThemeManager.DarkTheme.Divider.ToDroidColor());
            // ListView divider height is in pixels, so this is one pixel regardless of density.
            DividerHeight = 1;
        }
    }
}
