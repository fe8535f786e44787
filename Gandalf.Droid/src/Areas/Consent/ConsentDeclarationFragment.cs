using Android.Runtime;
using Gandalf.Consent.ViewModels;
using Gandalf.Droid.Shared.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Consent
{
    /// <summary>
    /// A page of the consent flow, shown in the page frame of the consent activity.
    /// </summary>
    [Register("ConsentDeclarationFragment")]
    [MvxFragmentPresentation(typeof(ConsentLaunchViewModel), Resource.Id.WizardPageContainer, true)]
    public class ConsentDeclarationFragment : RosFragment<ConsentDeclarationViewModel>
    {
    }
}
