/*
 * Provides a LinearLayout used as a list row whose background shows the dark theme brand colour
 * while selected and is transparent otherwise. Every constructor, including the one the runtime
 * uses to wrap an existing Java object, calls Initialize so the background is set however the view
 * is created.
 */
using System;
using Android.Util;
using Android.Widget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.App;
using Android.Runtime;
using Gandalf.Droid.Extensions;
using Android.Graphics;
using MvvmCross.DroidX.RecyclerView;

namespace Gandalf.Droid.Areas.About
{
  [Register("CloudSettingsListItem")]
  public class CloudSettingsListItem : LinearLayout
  {
    public CloudSettingsListItem(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
      Initialize();
    }

    public CloudSettingsListItem(Context context) : base(context)
    {
        Initialize();
    }

    public CloudSettingsListItem(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize();
    }

    public CloudSettingsListItem(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Initialize();
    }

    public CloudSettingsListItem(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        Initialize();
    }

    private void Initialize()
    {
      var background = new StateListDrawable();
      // Order matters: a StateListDrawable uses the first entry whose states match, and the empty
      // state set matches everything, so it must stay after the selected entry.
      background.AddState(new int[] { Android.Resource.Attribute.StateSelected }, new ColorDrawable(SharedThemeManager.DarkTheme.Brand.ToDroidColor()));
      background.AddState(new int[] { }, new ColorDrawable(Color.Transparent));
      this.Background = background;
    }

  }
}
