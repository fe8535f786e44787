// Stand-in for MvvmCross: what a presenter is asked to show, and presentation hints.
using System;
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data ?? new Dictionary<string, string>();
            PresentationValues = presentationBundle?.Data;
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; } = new Dictionary<string, string>();

        public IDictionary<string, string> PresentationValues { get; set; }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
            : base(typeof(TViewModel), parameterBundle, presentationBundle)
        {
        }
    }

    /// <summary>A request that carries the view model already built (by the navigation service).</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(Type viewModelType) : base(viewModelType)
        {
        }

        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public class MvxPresentationHint
    {
        public MvxPresentationHint()
        {
            Body = new MvxBundle();
        }

        public MvxPresentationHint(MvxBundle body)
        {
            Body = body ?? new MvxBundle();
        }

        public MvxPresentationHint(IDictionary<string, string> hints) : this(new MvxBundle(hints))
        {
        }

        public MvxBundle Body { get; }
    }
}
