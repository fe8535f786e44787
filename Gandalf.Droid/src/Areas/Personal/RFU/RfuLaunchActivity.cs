/*
 * Hosts the launch flow, stacking fragment containers over the base content and deciding what the
 * back button does. Back falls through to default handling on the first page or on a go-back
 * fragment. It finishes the activity on a close fragment or when the header shows a close button,
 * and otherwise does nothing. When the activity is destroyed while the app is inactive, it stops
 * the location foreground service and shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using H.Interfaces;
using static H.Interfaces.IMobilePlatformHelper;

using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Areas.Personal.RFU.CellViews;
using Gandalf.Droid.Areas.Personal.RFT.Fragments;
using Gandalf.Droid.Areas.Personal.RFU.Fragments;
using Gandalf.ROS.RFU;
using CyveZo.App.Common.SimpleLogging;
using CyveZo.App.Model.Managers;
using CyveZo.App.Tracking;
using MvvmCross;

namespace Gandalf.Droid.Areas.Personal.RFU;

[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
    ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
public class RfuLaunchActivity : RosActivity<RfuLaunchViewModel>
{
    #region attribitess

    /// <summary>
    /// When one of these fragments is on top, back uses the default back-stack handling.
    /// </summary>
    private readonly List<Type> _goBackFragments = new List<Type>
    {
        typeof(RfuPleaseStayFragment),
    };

    /// <summary>
    /// When one of these fragments is on top, back finishes the whole activity.
    /// </summary>
    private readonly List<Type> _closeFragments = new List<Type>
    {
        typeof(RfuPreflightFragment),
        typeof(RfuChecklistFragment)
    };

    #endregion attribitess

    private IAppStateManager _appStateManager;
    private IDroidMobilePlatformHelper _mobilePlatformHelper;
    
    protected override void OnCreate(Bundle bundle)
    {
        // The helpers are resolved before base.OnCreate, so they are already set when OnDestroy
        // reads them.
        _mobilePlatformHelper = (IDroidMobilePlatformHelper)Mvx.IoCProvider.Resolve<IMobilePlatformHelper>();
        _appStateManager = Mvx.IoCProvider.Resolve<IAppStateManager>();
        base.OnCreate(bundle);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // An active app keeps running; only an inactive one loses the location service and is shut
        // down.
        if (!_appStateManager.IsAppActive)
        {
            _mobilePlatformHelper.StopDroidLocationForegroundService();
            _mobilePlatformHelper.ShutDownApplication();
        }
    }

    protected override Android.Views.View GetFirstContentViewToInject()
    {
        // Later children draw on top of earlier ones, so the three id containers overlay the base
        // content; contentFrame is the target named by the fragment presentation attributes.
        var frame = new Android.Widget.FrameLayout(this);
        frame.AddView(base.GetFirstContentViewToInject());
        frame.AddView(new Android.Widget.FrameLayout(this) { Id = Resource.Id.fragment_personal_host });
        frame.AddView(new Android.Widget.FrameLayout(this) { Id = Resource.Id.contentFrame });
        frame.AddView(new Android.Widget.FrameLayout(this) { Id = Resource.Id.body });
        return frame;
    }

    protected override Dictionary<Type, Type> GetViewModelToViewMapper()
    {
        // Maps the header view model to the cell view used to render it.
        return new Dictionary<Type, Type>
        {
            {typeof(RfuDetailsHeaderViewModel), typeof(RfuDetailsHeaderCell)}
        };
    }

    public HeaderControl Header => _header;

    public FooterControl Footer => _footer;

    public override void OnBackPressed()
    {
        // Default handling runs first, and the close check is reached only when neither condition
        // holds.
        if (AreWeOneFirstPage() || ShouldGoBack())
        {
            base.OnBackPressed();
            return;
        }

        if (ShouldCloseActivity())
        {
            Finish();
        }
    }

    private bool AreWeOneFirstPage()
    {
        // A null list, an empty list or a list of only null entries all count as the first page,
        // because All returns true on an empty list.
        if (SupportFragmentManager.Fragments == null)
        {
            return true;
        }

        if (SupportFragmentManager.Fragments.All(x => x == null))
        {
            return true;
        }
        
        return SupportFragmentManager.Fragments.Count == 0;
    }
    
    private bool ShouldGoBack()
    {
        // LastOrDefault picks the most recently added fragment, or null when there are none.
        var currentFragment = SupportFragmentManager.Fragments.LastOrDefault();

        if (DidFindFragmentInList(currentFragment, _goBackFragments))
        {
            return true;
        }

        return false;
    }

    private bool ShouldCloseActivity()
    {
        var currentFragment = SupportFragmentManager.Fragments.LastOrDefault();

        if (DidFindFragmentInList(currentFragment, _closeFragments))
        {
            return true;
        }

        // A close button in the header also closes the activity, even when the top fragment is not
        // listed.
        if (_header.ContainsCloseButton())
        {
            return true;
        }
        
        return false;
    }

    private bool DidFindFragmentInList(AndroidX.Fragment.App.Fragment currentFragment, List<Type> fragments)
    {
        if (currentFragment == null)
        {
            return false;
        }
      
        foreach (var type in fragments)
         {
             // Only an exact type match counts; a subclass of a listed fragment does not match.
             if (currentFragment.GetType() == type)
             {
                 return true;
             }
         }

        return false;
    }
}
