// Stand-in for MvvmCross: the presenter a view dispatcher hands requests to, and presentation attributes.
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
        void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint;
    }
}

namespace MvvmCross.Presenters.Attributes
{
    public interface IMvxPresentationAttribute
    {
        Type ViewModelType { get; set; }
        Type ViewType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class MvxBasePresentationAttribute : Attribute, IMvxPresentationAttribute
    {
        public Type ViewModelType { get; set; }
        public Type ViewType { get; set; }
    }
}
