/*
 * Holds the injected ITermsManager for bound views to reach; a null manager throws at
 * construction.
 */
using Gandalf.Terms;
using MvvmCross.ViewModels;
using System;

namespace Gandalf.ViewModels.Terms
{
    public class TermsRootViewModel : MvxViewModel
    {
        public TermsRootViewModel(ITermsManager termsManager)
        {
            TermsManager = termsManager ?? throw new ArgumentNullException(nameof(termsManager));
        }

        public ITermsManager TermsManager { get; }
    }
}
