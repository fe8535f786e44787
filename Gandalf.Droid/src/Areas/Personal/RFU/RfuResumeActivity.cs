/*
 * Hosts the resume flow with the same stacked containers, header cell mapping and
 * shutdown-on-destroy behaviour as the launch activity. Back never reaches the default handler
 * here. It finishes the activity when the top fragment is a close fragment or the header has a
 * close button, and otherwise it is ignored.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using H.Interfaces;
using static H.Interfaces.IMobilePlatformHelper;
using Gandalf.Droid.Areas.Personal.RFU.CellViews;
using Gandalf.Droid.Areas.Personal.RFU.Fragments;
using Gandalf.ROS.RFU;
using CyveZo.App.Common.SimpleLogging;
using CyveZo.App.Model.Managers;
using CyveZo.App.Tracking;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.Droid.Areas.Personal.RFU;

[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
    ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]

public class RfuResumeActivity : RosActivity<RfuResumeViewModel>
{
    #region attribitess

    /// <summary>
    /// Back finishes the activity when one of these fragments is on top.
    /// </summary>
    private readonly List<Type> _closeFragments = new List<Type>
    {
        typeof(RfuPreflightFragment),
        typeof(RfuChecklistFragment)
    };

    #endregion attribitess

    private IAppStateManager _appStateManager;
    private IDroidMobilePlatformHelper _mobilePlatformHelper;

    protected override Android.Views.View GetFirstContentViewToInject()
    {
        // The three containers overlay the base content in add order, and contentFrame receives
        // the presented fragments.
        var frame = new Android.Widget.FrameLayout(this);
        frame.AddView(base.GetFirstContentViewToInject());
        frame.AddView(new Android.Widget.FrameLayout(this) { Id = Resource.Id.fragment_personal_host });
        frame.AddView(new Android.Widget.FrameLayout(this) { Id = Resource.Id.contentFrame });
        frame.AddView(new Android.Widget.FrameLayout(this) { Id = Resource.Id.body });
        return frame;
    }

    protected override Dictionary<Type, Type> GetViewModelToViewMapper()
    {
        return new Dictionary<Type, Type>
        {
            {typeof(RfuDetailsHeaderViewModel), typeof(RfuDetailsHeaderCell)}
        };
    }

    protected override void OnCreate(Bundle bundle)
    {
        // Resolved before base.OnCreate so OnDestroy can rely on both fields.
        _mobilePlatformHelper = (IDroidMobilePlatformHelper)Mvx.IoCProvider.Resolve<IMobilePlatformHelper>();
        _appStateManager = Mvx.IoCProvider.Resolve<IAppStateManager>();

        base.OnCreate(bundle);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Only an inactive app has its location service stopped and is shut down.
        if (!_appStateManager.IsAppActive)
        {
            _mobilePlatformHelper.StopDroidLocationForegroundService();
            _mobilePlatformHelper.ShutDownApplication();
        }
    }

    public override void OnBackPressed()
    {
        // base.OnBackPressed is never called, so fragments cannot be popped with back; back either
        // closes the activity or does nothing.
        if (ShouldCloseActivity())
        {
            Finish();
        }
     }

    private bool ShouldCloseActivity()
    {
        // LastOrDefault returns the latest added fragment or null when the list is empty.
        var currentFragment = SupportFragmentManager.Fragments.LastOrDefault();

        if (DidFindFragmentInList(currentFragment, _closeFragments))
        {
            return true;
        }

        // A header close button closes the activity regardless of which fragment is shown.
        if (_header.ContainsCloseButton())
        {
            return true;
        }

        return false;
    }

    private bool DidFindFragmentInList(AndroidX.Fragment.App.Fragment currentFragment, List<Type> fragments)
    {
        // A null fragment matches nothing, so only the header check can close the activity.
        if (currentFragment == null)
        {
            return false;
        }

        foreach (var type in fragments)
        {
            // The comparison uses the exact runtime type, so derived fragment types are not
            // matched.
            if (currentFragment.GetType() == type)
            {
                return true;
            }
        }

        return false;
    }
}
