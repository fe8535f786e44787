/*
 * Base view model for pages that keeps a flat list of page elements and decides whether navigation
 * is blocked. Elements enter through AddElements or Reload, which walk each element's children
 * depth-first, subscribe to their events, set their Page and record those that block navigation;
 * RemoveElements undoes this. Blocking changes reported by elements feed
 * OnNavigationBlockedChanged, which re-queries footer navigation buttons and raises
 * NavigationBlockedChanged. NavigationBlocked reports the recorded blockers unless a
 * NavigationStrategy is set, which then decides alone. LoadDataAsync builds items through the
 * subclass's CreateItems, hands them to Reload and then raises DataLoaded.
 */
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
namespace Gandalf.ViewModels.Common.Pages
{
    public abstract class PageViewModelBase : MvxViewModel, IPageElementOwner
    {
        private bool isBusy;
        private bool isUsingNetwork;
        private bool _isScrollAtBottom;
        private bool _isScrollNecesarry;

        private bool isDisplayingDialog;

        /// <summary>
        /// Flattened list of every element set up through SetupElement, with parents before their
        /// children. It is exposed as PageElements.
        /// </summary>
        private ObservableCollection<PageElementViewModel> pages = new ObservableCollection<PageElementViewModel>();
        /// <summary>
        /// Elements currently blocking navigation. Because this is a set, an element is recorded
        /// once no matter how often it reports blocking.
        /// </summary>
        private HashSet<PageElementViewModel> blockingItems = new HashSet<PageElementViewModel>();
        /// <summary>
        /// Re-entrancy guard for OnNavigationBlockedChanged.
        /// </summary>
        private bool blocksNavigationUpdating;

        private bool hidesBackNavigation;
        private bool showSpinnerOnLastButton = false;
        /// <summary>
        /// Set while LoadDataAsync runs so that overlapping calls return at once. It is volatile so
        /// reads see the latest write from any thread.
        /// </summary>
        protected volatile bool isLoadingData;

        protected PageViewModelBase(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
            Buttons.CollectionChanged += Buttons_CollectionChanged;
            DemoModeHelper.IsInDemoModeChanged += DemoModeHelper_IsInDemoModeChanged;
            // The footer is created here because the scroll setters and
            // ReEvaluateNavigationCommands read Footer.ButtonList without a null check.
            this.Footer = FooterViewModelFactory.CreateFooter(ColorStyles.Light);
            RaisePropertyChanged("IsInDemoMode");

            // Resolved from the MvvmCross IoC container, so ITracker must be registered before any
            // page is constructed.
            this.Tracker = Mvx.IoCProvider.Resolve<ITracker>();
        }
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Removing before adding keeps a single subscription, since the constructor already
            // subscribed and a page can appear more than once.
            DemoModeHelper.IsInDemoModeChanged -= DemoModeHelper_IsInDemoModeChanged;
            DemoModeHelper.IsInDemoModeChanged += DemoModeHelper_IsInDemoModeChanged;
        }
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // The event is reached through the DemoModeHelper type, so detaching it stops that
            // event from holding this page while it is off screen.
            DemoModeHelper.IsInDemoModeChanged -= DemoModeHelper_IsInDemoModeChanged;
        }

        public event EventHandler NavigationBlockedChanged;

        public event EventHandler DataLoaded;

        protected void OnDataLoaded()
        {
            DataLoaded.Raise(this);
        }

        protected event EventHandler IsDisplayingDialogChanged;

        protected void OnIsDisplayingDialogChanged()
        {
            IsDisplayingDialogChanged.Raise(this);
        }

        protected virtual void OnNavigationBlockedWillChange()
        {
        }

        /// <summary>
        /// Runs in order: the subclass hook, a re-query of the navigation buttons, then the public
        /// event. The flag makes nested calls from inside these steps return at once, and finally
        /// resets it even when a handler throws.
        /// </summary>
        protected void OnNavigationBlockedChanged()
        {
            if (this.blocksNavigationUpdating)
            {
                return;
            }
            try
            {
                this.blocksNavigationUpdating = true;
                this.OnNavigationBlockedWillChange();
                this.ReEvaluateNavigationCommands();
                this.NavigationBlockedChanged.Raise(this);
            }
            finally
            {
                this.blocksNavigationUpdating = false;
            }
        }

        /// <summary>
        /// Without a strategy, navigation is blocked while any recorded element blocks. When a
        /// strategy is set it replaces that rule entirely and blockingItems is not consulted.
        /// </summary>
        public virtual bool NavigationBlocked
        {
            get
            {
                if (NavigationStrategy == null)
                {
                    return blockingItems.Count > 0;
                }
                return NavigationStrategy.IsNavigationBlocked();
            }
        }

        public LabelViewModel Title { get; protected set; }

        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }
            // Always raises, even when the value is unchanged, and raises CanExecuteChanged on
            // every toolbar button that has a command.
            set
            {
                this.isBusy = value;
                this.RaisePropertyChanged("IsBusy");
                foreach (ToolbarButtonViewModel item in this.Buttons)
                {
                    if (item.Click != null)
                    {
                        item.Click.RaiseCanExecuteChanged();
                    }
                }
            }
        }
        public bool IsUsingNetwork
        {
            get
            {
                return this.isUsingNetwork;
            }
            set
            {
                this.isUsingNetwork = value;
                this.RaisePropertyChanged("IsUsingNetwork");
            }
        }

        public bool IsInDemoMode
        {
            get
            {
                return DemoModeHelper.IsInDemoMode;
            }
        }
        public bool IsScrollAtBottom
        {
            get
            {
                return _isScrollAtBottom;
            }
            // SetProperty returns true only on a real change, so footer commands and
            // EvaluateButton listeners are notified once per change.
            set
            {
                if (SetProperty(ref _isScrollAtBottom, value))
                {
                    foreach (var button in Footer.ButtonList)
                    {
                        if (button.Click != null)
                        {
                            button.Click.RaiseCanExecuteChanged();
                        }

                    }
                    if(EvaluateButton != null)
                    {
                        EvaluateButton(this, new EventArgs());
                    }
                }
            }
        }

        public bool AskForConsent
        {
            get; set;
        }
        public bool IsScrollNecesarry
        {
            get
            {
                return _isScrollNecesarry;
            }
            // Follows the same notification path as IsScrollAtBottom.
            set
            {
                if (SetProperty(ref _isScrollNecesarry, value))
                {
                    foreach (var button in Footer.ButtonList)
                    {
                        if (button.Click != null)
                        {
                            button.Click.RaiseCanExecuteChanged();
                        }

                    }
                    if (EvaluateButton != null)
                    {
                        EvaluateButton(this, new EventArgs());
                    }
                }
            }
        }

        public FooterViewModel Footer { get; set; }
        public event EventHandler EvaluateButton;
        public ObservableCollection<ToolbarButtonViewModel> Buttons { get; private set; } = new ObservableCollection<ToolbarButtonViewModel>();
        public ObservableCollection<PageElementViewModel> PageElements
        {
            get { return pages; }
            // Swaps the list and raises the change only. Elements are not set up or torn down
            // here.
            protected set
            {
                pages = value;
                RaisePropertyChanged("PageElements");
            }
        }

        /// <summary>
        /// Returns -1 when the element is not in the flat list.
        /// </summary>
        public int IndexOfElement(PageElementViewModel element)
        {
            return pages.IndexOf(element);
        }

        public int PageCount
        {
            get { return pages.Count; }
        }

        protected IMvxNavigationService NavigationService { get; private set; }

        protected INavigationBlockedStrategy NavigationStrategy { get; set; }
        /// <summary>
        /// The owner interface sees the subclass's Elements, not the flat pages list.
        /// </summary>
        ObservableCollection<PageElementViewModel> IPageElementOwner.Elements
        {
            get
            {
                return this.Elements;
            }
        }

        public WizardStatusViewModel Header { get; protected set; }

        public ITracker Tracker { get; }

        protected abstract ObservableCollection<PageElementViewModel> Elements { get; }

        public WizardStatusViewModel WizardStatusViewModel { get; set; }

        public bool HidesBackNavigation
        {
            get
            {
                return this.hidesBackNavigation;
            }
            set
            {
                this.hidesBackNavigation = value;
            }
        }

        public bool ShowSpinnerOnLastButton
        {
            get
            {
                return this.showSpinnerOnLastButton;
            }
            set
            {
                this.showSpinnerOnLastButton = value;
            }
        }

        public bool IsDisplayingDialog
        {
            get
            {
                return isDisplayingDialog;
            }
            protected set
            {
                isDisplayingDialog = value;
                OnIsDisplayingDialogChanged();
            }
        }

        public bool IsOnScreen { get; set; }

        /// <summary>
        /// The cast selects the IEnumerable overload. Without it, the params overload would call
        /// itself.
        /// </summary>
        protected void AddElements(params PageElementViewModel[] elements) => AddElements((IEnumerable<PageElementViewModel>)elements);

        protected void AddElements(IEnumerable<PageElementViewModel> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException("elements");
            }
            // The blocker count is taken before the walk so that NavigationBlockedChanged is
            // raised only if this call changed it.
            var initialBlockingElements = this.blockingItems.Count;
            foreach (var element in elements)
            {
                SetupElement(element);
                // Children are added right after their parent, recursively, so the flat list is in
                // depth-first pre-order. ChildElements must not be null, or the recursive call
                // throws.
                AddElements(element.ChildElements);
            }
            // Nested calls compare their own counts. Adding a non-blocking parent with one
            // blocking child therefore raises twice: once in the child call (0 to 1) and once here
            // (0 to 1).
            if (initialBlockingElements != blockingItems.Count)
            {
                OnNavigationBlockedChanged();
            }
        }
        /// <summary>
        /// Subscribes to the element's events, records it if it already blocks, sets Page and
        /// appends it to the flat list. It does not recurse; AddElements does.
        /// </summary>
        protected virtual void SetupElement(PageElementViewModel child)
        {
            child.BlocksNavigationChanged += Child_BlocksNavigationChanged;
            child.ChildAdded += Child_ChildAdded;
            child.ChildRemoved += Child_ChildRemoved;
            if (child.BlocksNavigation)
            {
                blockingItems.Add(child);
            }

            child.Page = this;
            pages.Add(child);
        }

        protected void RemoveElements(IEnumerable<PageElementViewModel> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException("elements");
            }
            // ToArray takes a snapshot so that removing elements cannot disturb the enumeration.
            // Unlike AddElements, removal raises no blocked-state change.
            foreach (var element in elements.ToArray())
            {
                TearDownElement(element);
                RemoveElements(element.ChildElements);
            }
        }
        protected virtual bool TearDownElement(PageElementViewModel child)
        {

            child.BlocksNavigationChanged -= Child_BlocksNavigationChanged;
            child.ChildAdded -= Child_ChildAdded;
            child.ChildRemoved -= Child_ChildRemoved;
            child.Page = null;
            var retval = pages.Remove(child);
            // Only a currently blocking element is taken out of the set. The return value tells
            // whether the element was in the flat list.
            if (child.BlocksNavigation)
            {
                this.blockingItems.Remove(child);
            }
            return retval;
        }

        /// <summary>
        /// Runs NavigationWillOccur, detaches the wizard status from the flow manager's step
        /// changes, and then closes this page. Because it is async void, callers cannot await it.
        /// </summary>
        protected virtual async void CancelFlow()
        {
            NavigationWillOccur();
            if (this.WizardStatusViewModel != null)
            {
                (Mvx.IoCProvider.GetSingleton<INavigationFlowManager>() as AutoNavigationFlowManager).CurrentStepChanged -= WizardStatusViewModel.OnCurrentStepChanged;
            }
            await NavigationService.Close(this).ConfigureAwait(true);
        }

        protected abstract Task<PageElementViewModel[]> CreateItems();

        public virtual async Task LoadDataAsync()
        {
            // A call made while a load is running returns at once without waiting for that load.
            if (isLoadingData)
            {
                return;
            }
            isLoadingData = true;
            try
            {
                var newItems = await CreateItems().ConfigureAwait(true);
                this.Reload(newItems);
            }
            finally
            {
                isLoadingData = false;
                OnItemsCreatedAsync();
                OnDataLoaded();
            }
        }

        protected virtual void OnItemsCreatedAsync()
        {
        }

        /// <summary>
        /// Tears down every current element, adds the new ones with their children, then re-queries
        /// navigation buttons. NavigationBlockedChanged is raised only if the blocker count after
        /// removal differs from the count after adding.
        /// </summary>
        public void Reload(IEnumerable<PageElementViewModel> elements)
        {
            this.RemoveElements(pages.ToArray());
            this.AddElements(elements);
            ReEvaluateNavigationCommands();
        }

        protected LabelViewModel CreateTitle(StringsIds title)
        {
            return
                new LabelViewModel
                {
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.Title,
                    Text = title
                };
        }

        protected virtual void NavigationWillOccur()
        {
        }
        protected virtual void SetupElementChild(PageElementViewModel element, PageElementViewModel child)
        {
            // Places the child right after its parent, offset by its position among the parent's
            // children; a parent at 2 and a child at index 1 give index 4. The child is only
            // inserted and gets no subscriptions, no Page and no blocker tracking.
            var index = PageElements.IndexOf(element) + element.ChildElements.IndexOf(child) + 1;
            PageElements.Insert(index, child);
        }

        protected virtual void TearDownElementChild(PageElementViewModel element, PageElementViewModel child)
        {
            // Removes only the child from the flat list, without detaching any handlers.
            PageElements.Remove(child);
        }
        /// <summary>
        /// The returned handler clears IsDisplayingDialog, which raises IsDisplayingDialogChanged,
        /// and then raises DataLoaded.
        /// </summary>
        protected Action<DialogViewModel> CreateDefaultDialogCompletionHandler()
        {
            return dlg =>
            {
                this.IsDisplayingDialog = false;
                OnDataLoaded();
            };
        }

        /// <summary>
        /// Tears down this element alone. Unlike with RemoveElements, its children stay in the flat
        /// list.
        /// </summary>
        internal bool RemoveChild(PageElementViewModel child)
        {
            return this.TearDownElement(child);
        }

        /// <summary>
        /// Only footer buttons of type Navigation are re-queried, and each of them must have a
        /// Click command.
        /// </summary>
        private void ReEvaluateNavigationCommands()
        {
            foreach (var button in Footer.ButtonList.Where(x => x.ButtonType == ToolbarButtonType.Navigation))
            {
                button.Click.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Brings the blocker set in line with the element's current state, then always raises the
        /// blocked-state change, even when the set did not change. Senders that are not page
        /// elements are ignored.
        /// </summary>
        private void Child_BlocksNavigationChanged(object sender, EventArgs e)
        {
            var element = sender as PageElementViewModel;
            if (element != null)
            {
                if (element.BlocksNavigation && !this.blockingItems.Contains(element))
                {
                    this.blockingItems.Add(element);
                }
                else if (!element.BlocksNavigation)
                {
                    this.blockingItems.RemoveWhere(x => x == element);
                }
                this.OnNavigationBlockedChanged();
            }
        }

        private void Buttons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add re-queries the new buttons. Reset, as raised by Clear, re-queries whatever
            // Buttons now holds. Remove needs nothing, and Replace and Move throw.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    SetupButtons(e.NewItems.AsToolbarButtonViewModelEnumerable());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    SetupButtons(Buttons);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                default:
                    throw new NotSupportedException("Please use Add or Remove actions on buttons. Other operations a not currently supported");
            }
        }
        private static void SetupButtons(IEnumerable<ToolbarButtonViewModel> buttons)
        {
            foreach (var button in buttons)
            {
                if (button.Click != null)
                {
                    button.Click.RaiseCanExecuteChanged();
                }

            }
        }
        private void Child_ChildAdded(object sender, ChildElementEventArgs e)
        {
            var parent = sender as PageElementViewModel;
            this.SetupElementChild(parent, e.Element);
        }

        private void Child_ChildRemoved(object sender, ChildElementEventArgs e)
        {
            var parent = sender as PageElementViewModel;
            this.TearDownElementChild(parent, e.Element);
        }

        private void DemoModeHelper_IsInDemoModeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsInDemoMode");
        }
    }
}
