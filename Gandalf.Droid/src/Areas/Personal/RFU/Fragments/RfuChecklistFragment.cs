/*
 * Hosts the checklist screen inside the contentFrame container of the launch or resume activity.
 * If the base class inflates a ListView as its root view, the fragment gives it the app's
 * scrollbar style.
 */
using Android.Views;
using Android.Widget;
using Android.OS;
using Gandalf.Droid.Areas.Personal.RFU.CellViews;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.RFU;
using CyveZo.App.Common.SimpleLogging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Areas.Personal.RFU.Fragments;

/// <summary>
/// The third argument adds each presentation to the fragment back stack.
/// </summary>
[MvxFragmentPresentation(typeof(RfuLaunchViewModel), Resource.Id.contentFrame, true)]
[MvxFragmentPresentation(typeof(RfuResumeViewModel), Resource.Id.contentFrame, true)]

public class RfuChecklistFragment : RosFragment<RfuChecklistViewModel>
{
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);

        // The as cast yields null for a root view that is not a ListView, so the scrollbar call is
        // skipped.
        var checklistListView = view as ListView;
        checklistListView?.SetROSScrollBar();

        return view;
    }
}
