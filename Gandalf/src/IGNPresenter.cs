/*
 * Exposes the currently shown view model, a view-showing event and a direct way to show the
 * welcome page.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Gandalf
{
    public interface IGNPresenter
    {
       IMvxViewModel CurrentShownViewModel { get; }
       
       event EventHandler<ViewShowingEventArgs> OnViewShowing;

       /// <summary>The Show for <see cref="WelcomeView"/></summary>
       Task ShowWelcomePageAsync();
    }
}
