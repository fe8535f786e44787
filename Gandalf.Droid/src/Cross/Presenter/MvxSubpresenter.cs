/*
 * Lets pluggable handlers take over show and close requests before the default presenter sees
 * them. Handlers are asked in the order they were added, and the first that accepts a request
 * handles it. The Can methods let the caller decide whether to fall back to its own logic.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Cross.Presenter
{
    /// <summary>
    /// This "presenter in presenter" redirects all navigation request to new presenters handled by <see cref="IMvxSubpresenterHandler"/> provided by the AddHandler method.
    /// </summary>
    public class MvxSubpresenter
    {
        private readonly DroidPresenter _presenter;
        private readonly IList<IMvxSubpresenterHandler> _subpresenterHandlers = new List<IMvxSubpresenterHandler>();

        public MvxSubpresenter(DroidPresenter presenter)
        {
            _presenter = presenter;
        }
        /// <summary>
        /// Links the handler back to the owning presenter so it can issue its own shows, and
        /// returns this so registrations can be chained.
        /// </summary>
        public MvxSubpresenter AddHandler(IMvxSubpresenterHandler handler)
        {
            handler.Presenter = _presenter;
            _subpresenterHandlers.Add(handler);
            return this;
        }

        public async Task<bool> CanHandleShowRequest(MvxViewModelRequest request)
        {
            foreach (IMvxSubpresenterHandler handler in _subpresenterHandlers)
            {
                if (await handler.CanHandleShowRequest(request))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Asks each handler again instead of reusing the earlier CanHandleShowRequest answer. A
        /// caller that checks first therefore runs a handler's check twice per request. Returns
        /// false when no handler accepts.
        /// </summary>
        public async Task<bool> HandleShow(MvxViewModelRequest request)
        {
            foreach (IMvxSubpresenterHandler handler in _subpresenterHandlers)
            {
                if (await handler.CanHandleShowRequest(request))
                {
                    return await handler.HandleShow(request);
                }
            }

            return false;
        }

        public async Task<bool> CanHandleCloseRequest(IMvxViewModel viewModel)
        {
            foreach (IMvxSubpresenterHandler handler in _subpresenterHandlers)
            {
                if (await handler.CanHandleCloseRequest(viewModel))
                {
                    return true;
                }
            }

            return false;
        }

        public async Task<bool> HandleClose(IMvxViewModel viewModel)
        {
            foreach (IMvxSubpresenterHandler handler in _subpresenterHandlers)
            {
                if (await handler.CanHandleCloseRequest(viewModel))
                {
                    return await handler.HandleClose(viewModel);
                }
            }

            return false;
        }
    }
}
