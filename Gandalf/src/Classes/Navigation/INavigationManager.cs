using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Gandalf.Classes.Navigation
{
    public interface INavigationManager
    {
        /// <summary>
        /// Shows TViewModel with the parameter and returns the result it closes with.
        /// </summary>
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter parameter)
            where TViewModel : IMvxViewModel<TParameter, TResult>;
    }
}
