/*
 * Abstract base for navigation managers that step through a picture flow, built on the generic
 * flow navigation base with an empty view model parameter. It keeps the owning manager, a
 * helper-functions object and a tracker, each rejected with ArgumentNullException when null.
 * Subclasses begin a flow through StartAsync and move between pages with the type-only
 * NavigateAsync shortcut.
 */
using System.Threading.Tasks;
using Gandalf.Dialogs;
using Gandalf.FitPic.Impl;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.ViewModels;
using Gandalf.Managers.FlowNavigationManager;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;
using MvvmCross.Navigation;

namespace Gandalf.FitPic
{
	public abstract class BaseFitPicFlowNavigationManager : BaseFlowNavigationManager<EmptyViewModelParameter>
	{
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<BaseFitPicFlowNavigationManager>();

		protected readonly FenreVioPicManager _owner;
		protected FenreVioPicHelperFunctions _fitPicHelperFunctions;
		protected readonly ITracker _tracker;

		public abstract Task StartAsync(FitPicFlowType fitPicFlowType);

		public BaseFitPicFlowNavigationManager(FenreVioPicManager owner, IMvxNavigationService navigationService, IGNPresenter presenter, FenreVioPicHelperFunctions fitPicHelperFunctions, ITracker tracker) : base(navigationService, presenter)
		{
			_owner = owner ?? throw new System.ArgumentNullException(nameof(owner));
			_fitPicHelperFunctions = fitPicHelperFunctions ?? throw new System.ArgumentNullException(nameof(fitPicHelperFunctions));
			_tracker = tracker ?? throw new System.ArgumentNullException(nameof(tracker));
		}

		protected async Task NavigateAsync(System.Type viewModelType)
		{
			// Wraps the target type in flow parameters with a fresh EmptyViewModelParameter, so
			// callers pass only the view model type.
			await NavigateAsync(new FlowNavigationParameters<EmptyViewModelParameter>(viewModelType, false, new EmptyViewModelParameter()), false);
		}

		public override void Dispose()
		{
			base.Dispose();
			// After Dispose this field is null, so subclass code that runs later must not use the
			// helper functions.
			_fitPicHelperFunctions = null;
		}
	}
}
