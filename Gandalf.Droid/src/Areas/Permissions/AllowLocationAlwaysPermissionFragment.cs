/*
 * A fragment with no members of its own: the generic base fragment supplies its behaviour from
 * this type and its view model, and MvvmCross shows it in the root view model's fragment
 * container.
 */
using Android.App;
using Android.Graphics;
using Android.Widget;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Permissions;
using Google.Android.Material.Navigation;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using static Android.Widget.ProgressBar;

namespace Gandalf.Droid.Areas.Permissions
{
    [MvxFragmentPresentation(typeof(BaseStandardRootViewModel), Resource.Id.fragment_container)]
    public class AllowLocationAlwaysPermissionFragment : BaseStandardFragment<AllowLocationAlwaysPermissionFragment, AllowLocationAlwaysPermissionViewModel> { }
}
