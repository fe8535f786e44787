/*
 * A fragment with no code of its own. Its behaviour comes from RosFragment and from its
 * presentation attributes, which put it in the body container of the Rfu resume or launch host and
 * add it to the back stack.
 */
using Android.Runtime;
using Gandalf.Droid.Shared.Base;
using Gandalf.ROS.RFU;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
	[MvxFragmentPresentation(typeof(RfuResumeViewModel), CyveZo.Gandalf.Droid.Shared.Resource.Id.body, true, PopBackStackType = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.DirectlyParentView)]
	[MvxFragmentPresentation(typeof(RfuLaunchViewModel), CyveZo.Gandalf.Droid.Shared.Resource.Id.body, true, PopBackStackType = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.DirectlyParentView)]
	[Register("gandalf.droid.areas.personal.rfu.fragments.RfuSuccessFragment")]
	public class RfuSuccessFragment : RosFragment<RfuSuccessViewModel>
	{

	}
}
