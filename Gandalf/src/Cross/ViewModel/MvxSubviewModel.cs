/*
 * View model that passes each MvvmCross lifecycle call on to the child view models registered with
 * it. In each forwarding method it runs its own base handling first, then calls the children in
 * the order they were added. AddSubviewModel skips duplicates and RemoveSubviewModel unregisters a
 * child. The parent owns its children: Dispose disposes every child that implements IDisposable
 * and empties the list. The generic subclass adds Prepare and routes interface calls to Init,
 * ReloadState and SaveState to the child-forwarding versions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Gandalf.Cross.ViewModel
{
	/// <summary>
	/// The base class hides Init, ReloadState and SaveState with new rather than overriding them,
	/// so these explicit IMvxViewModel implementations are what make calls through the interface
	/// reach the children.
	/// </summary>
	public class MvxSubviewModel<TParameter> : MvxSubviewModel, IMvxViewModel<TParameter>, IMvxViewModel
	{
        /// <summary>
        /// Empty by default; subclasses override it to take the navigation parameter.
        /// </summary>
        public virtual void Prepare(TParameter parameter)
        { }

        void IMvxViewModel.Init(IMvxBundle parameters)
        {
            Init(parameters);
        }

        void IMvxViewModel.ReloadState(IMvxBundle state)
        {
            ReloadState(state);
        }

        void IMvxViewModel.SaveState(IMvxBundle state)
        {
            SaveState(state);
        }
    }

	/// <summary>
	/// Provides a minimal functional presentation layer over domain that exposes data and methods to the view layer.
	/// </summary>
    /// <remarks>
    /// If a subview model contain other subviews, they must be made known to the parent view by calling AddSubviewModel().
    /// On view de-construction they must be removed by calling RemoveSubviewModel()
    /// </remarks>
	public class MvxSubviewModel : MvxViewModel, System.IDisposable
	{
		/// <summary>
		/// Lifecycle calls visit children in insertion order, after the parent's own base call.
		/// </summary>
		private readonly List<IMvxViewModel> _subviewModels = new List<IMvxViewModel>();

		~MvxSubviewModel()
		{
			Dispose(false);
		}

        public void Dispose()
		{
			Dispose(true);
			// Stops the finalizer from running the child cleanup a second time.
			System.GC.SuppressFinalize(this);
		}

        protected virtual void Dispose(bool disposing)
		{
            // The disposing flag is not read, so the finalizer and Dispose both dispose children;
            // children that do not implement IDisposable are only removed from the list.
            var disposableSubs = _subviewModels.OfType<System.IDisposable>();
            foreach (var disposableSub in disposableSubs)
            {
                disposableSub.Dispose();
            }
			_subviewModels.Clear();
		}

		public override void ViewCreated()
		{
			base.ViewCreated();
			for (var i = 0; i < _subviewModels.Count; ++i)
				_subviewModels[i].ViewCreated();
		}

        public override void ViewAppearing()
		{
			base.ViewAppearing();
			for (var i = 0; i < _subviewModels.Count; ++i)
				_subviewModels[i].ViewAppearing();
		}

        public override void ViewAppeared()
		{
			base.ViewAppeared();
			for (var i = 0; i < _subviewModels.Count; ++i)
				_subviewModels[i].ViewAppeared();
		}

		public override void ViewDisappearing()
		{
			base.ViewDisappearing();
			for (var i = 0; i < _subviewModels.Count; ++i)
				_subviewModels[i].ViewDisappearing();
		}

        public override void ViewDisappeared()
		{
			base.ViewDisappeared();
			for (var i = 0; i < _subviewModels.Count; ++i)
				_subviewModels[i].ViewDisappeared();
		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			base.ViewDestroy(viewFinishing);
			// Children always receive true, whatever viewFinishing the parent got.
			for (var i = 0; i < _subviewModels.Count; ++i)
				_subviewModels[i].ViewDestroy(true);
		}

		public new void Init(IMvxBundle parameters)
		{
			// Being declared new, this runs only when called through this class's type or the
			// generic subclass's explicit interface implementation.
			base.Init(parameters);
			for (var i = 0; i < _subviewModels.Count; ++i)
                _subviewModels[i].Init(parameters);
		}

		public new void ReloadState(IMvxBundle state)
		{
			base.ReloadState(state);
			for (var i = 0; i < _subviewModels.Count; i++)
                _subviewModels[i].ReloadState(state);
		}

        public override void Start()
		{
			base.Start();
			for (var i = 0; i < _subviewModels.Count; ++i)
                _subviewModels[i].Start();
		}

		public new void SaveState(IMvxBundle state)
		{
			base.SaveState(state);
			for (var i = 0; i < _subviewModels.Count; i++)
                _subviewModels[i].SaveState(state);
		}

		public async override Task Initialize()
		{
			await base.Initialize();

			// Children initialize concurrently; this completes once all have finished and rethrows
			// if any faulted.
			await Task.WhenAll(
				_subviewModels.Select(svm => svm.Initialize()));
		}

        public void AddSubviewModel(IMvxViewModel mvxViewModel)
        {
            // Duplicate registrations are ignored, so a child gets each lifecycle call once.
            if (!_subviewModels.Contains(mvxViewModel))
                _subviewModels.Add(mvxViewModel);
        }

        public void RemoveSubviewModel(IMvxViewModel mvxViewModel)
        {
            // Removing a child that was never added does nothing.
            _subviewModels.Remove(mvxViewModel);
        }
	}
}
