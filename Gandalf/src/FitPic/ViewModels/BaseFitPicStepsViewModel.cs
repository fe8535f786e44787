using System.Collections.ObjectModel;
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using MvvmCross.Navigation;

namespace Gandalf.FitPic.ViewModels
{
    /// <summary>
    /// Base for FitPic screens that show a list of steps; subclasses fill Steps.
    /// </summary>
    public abstract class BaseFitPicStepsViewModel : BaseFitPicViewModel
    {
        private ObservableCollection<StepModel> _steps;

        public virtual ObservableCollection<StepModel> Steps
        {
            get => _steps;
            protected set => SetProperty(ref _steps, value);
        }

        protected BaseFitPicStepsViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager) : base(navigationService, fitPicManager)
        {
        }
    }
}
