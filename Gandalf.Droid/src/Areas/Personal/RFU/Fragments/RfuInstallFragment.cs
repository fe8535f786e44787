/*
 * Hosts the install screen in the contentFrame of the launch or resume activity. It applies the
 * app's scrollbar style when the root view is a ListView, and it keeps the display awake while the
 * view is attached, so the screen does not turn off during installation.
 */
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.RFU;
using CyveZo.App.Common.SimpleLogging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;


namespace Gandalf.Droid.Areas.Personal.RFU.Fragments;

/// <summary>
/// Each presentation is added to the back stack of the host's contentFrame.
/// </summary>
[MvxFragmentPresentation(typeof(RfuLaunchViewModel), Resource.Id.contentFrame, true)]
[MvxFragmentPresentation(typeof(RfuResumeViewModel), Resource.Id.contentFrame, true)]

public class RfuInstallFragment : RosFragment<RfuInstallViewModel>
{
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);

        var installCheckListView = view as ListView;
        installCheckListView?.SetROSScrollBar();
        return view;
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        if (view == null)
        {
            return;
        }
        // KeepScreenOn holds the display on only while this view is attached to a visible window.
        view.KeepScreenOn = true;
    }
}
