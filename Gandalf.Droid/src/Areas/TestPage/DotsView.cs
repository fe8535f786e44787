/*
 * Shows one indicator dot per page of a ViewPager in a horizontal row and keeps the dot for the
 * current page highlighted. SetViewPager reads the page count from the pager's adapter, builds one
 * ImageView per page with the unselected drawable, marks the first dot selected, and subscribes to
 * PageSelected. On each page change every dot is reset and the dot at the new position is
 * highlighted.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.ViewPager.Widget;

namespace Gandalf.Droid.Areas.TestPage;

public class DotsView : LinearLayout
{
    /// <summary>
    /// One dot per adapter item, indexed by page position; filled by SetViewPager.
    /// </summary>
    private ImageView[] dots;
    private int _numberOfItems;

    public DotsView(Context context) : base(context)
    {
        Initialize();
    }

    public DotsView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize();
    }

    public DotsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        Initialize();
    }

    private void Initialize()
    {
        Orientation = Android.Widget.Orientation.Horizontal;
    }

    public void SetViewPager(ViewPager viewPager)
    {
        _numberOfItems = viewPager.Adapter.Count;
        // With no pages there are no dots, so returning here keeps dots[0] below from being
        // indexed in an empty array.
        if ( _numberOfItems == 0 )
            return;
            
        dots = new ImageView[_numberOfItems];

        for (var i = 0; i < _numberOfItems; i++)
        {
            dots[i] = new ImageView(Context);
            dots[i].SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.icon_indicator_unselected));

            // Dot width wraps its drawable; height is a fixed 100 pixels, and margins are 4 pixels
            // on the left and right.
            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, 100);
            layoutParams.SetMargins(4, 0, 4, 0);
            dots[i].LayoutParameters = layoutParams;

            AddView(dots[i]);
        }

        // Page 0 is treated as shown at first, so its dot starts highlighted.
        dots[0].SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.icon_indicator_selected));

        // e.Position is a page index and matches the dots array index, since one dot exists per
        // adapter item.
        viewPager.PageSelected += (sender, e) =>
        {
            for (var i = 0; i < _numberOfItems; i++)
            {
                dots[i].SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.icon_indicator_unselected));
            }

            dots[e.Position].SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.icon_indicator_selected));
        };
    }
}
