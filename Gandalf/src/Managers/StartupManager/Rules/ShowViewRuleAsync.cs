/*
 * Base class for startup rules that show a view model and hold the startup sequence until it
 * finishes. View models implementing IRuleShowDialog are loaded, subscribed to and executed
 * directly. Other view models are shown through navigation, and the view dispatcher's show and
 * close events attach to their completion or treat their closing as completion. Both paths end in
 * OnClose, whose default calls Complete to release Wait.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;

using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gandalf.Managers.StartupManager.Rules
{
    public abstract class ShowViewRuleAsync<TViewModel, TResult> : RuleAsync where TViewModel : IMvxViewModel, IRuleCompletion<TResult>

    {
        /// <summary>
        /// When null, the parameterless navigation overload is used; otherwise the values become
        /// navigation parameters, or a bundle for dialog view models.
        /// </summary>
        protected virtual object ParametersValues => null;

        private readonly IMvxNavigationService _navigationService;

        public ShowViewRuleAsync()
        {
            // Resolved in the constructor, so the IoC container must be ready when a derived rule
            // is built.
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        public override async Task<bool> ExecuteAsync()
        {
            // Start comes before every path that ends in Wait, so completion raised while showing
            // is not lost.
            Start();

            // Test if view model returns completion event
            if (typeof(IRuleShowDialog<TResult>).GetTypeInfo().IsAssignableFrom(typeof(TViewModel).GetTypeInfo()))
            {
                var request = new MvxViewModelRequest(typeof(TViewModel), new MvxBundle(ParametersValues.ToSimplePropertyDictionary()), null);
                // If the loaded instance is not an IRuleShowDialog, execution falls through to the
                // navigation path below.
                if (Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(
                    request,
                    null,
                    null) is IRuleShowDialog<TResult> viewModel)
                {
                    viewModel.OnCompletion += RuleCompletion_OnCompletion;
                    viewModel.Execute();

                    return await Wait();
                }
            }

            // Handle close request
            if (MvxSingleton<IMvxMainThreadDispatcher>.Instance is IGNViewDispatcher ViewDispatcher)
            {
                // Subscribed before navigating. The show handler detaches after the first shown
                // view model of any type and attaches completion only if it is a TViewModel.
                ViewDispatcher.ShowViewModelCalled += ViewDispatcher_ShowViewModelCalled;
                ViewDispatcher.CloseCalled += ViewDispatcher_CloseCalled;
            }

            // Show view
            if (ParametersValues == null)
            {
                await _navigationService.Navigate(typeof(TViewModel));
            }
            else
            {
                await _navigationService.Navigate<object>(typeof(TViewModel), ParametersValues);
            }
                        
            return await Wait();
        }

        /// <summary>
        /// Derived rules can override this to use the result; the close path passes
        /// default(TResult), e.g. false for bool.
        /// </summary>
        protected virtual void OnClose(TResult result) => Complete();

        //------------------------------------------------------------------------
        // Events
        //

        private void RuleCompletion_OnCompletion(object sender, TResult e)
        {
            // Detaches from the dialog and from the close event, so a later close of the same view
            // does not call OnClose again.
            if (sender is IRuleCompletion<TResult> dialog)
            {
                dialog.OnCompletion -= RuleCompletion_OnCompletion;
            }

            if (MvxSingleton<IMvxMainThreadDispatcher>.Instance is IGNViewDispatcher ViewDispatcher)
            {
                ViewDispatcher.CloseCalled -= ViewDispatcher_CloseCalled;
            }

            OnClose(e);
        }

        private void ViewDispatcher_ShowViewModelCalled(object sender, ViewModelEventArgs e)
        {
            // Attach to a new view models completion event
            if (e.ViewModel is TViewModel forViewModel)
            {
                // The generic constraint guarantees that this cast succeeds.
                var viewModel = (IRuleCompletion<TResult>)forViewModel;
                if (viewModel != null)
                {
                    viewModel.OnCompletion += RuleCompletion_OnCompletion;                 
                }
            }

            if (MvxSingleton<IMvxMainThreadDispatcher>.Instance is IGNViewDispatcher ViewDispatcher)
            {
                ViewDispatcher.ShowViewModelCalled -= ViewDispatcher_ShowViewModelCalled;
            }
        }

        private void ViewDispatcher_CloseCalled(object sender, ViewModelEventArgs e)
        {
            // Handle close requestion
            if (e.ViewModelType == typeof(TViewModel))
            {
                if (sender is IGNViewDispatcher viewDispatcher)
                {
                    viewDispatcher.CloseCalled -= ViewDispatcher_CloseCalled;
                }
                OnClose(default(TResult));                
            }
        }
    }
}
