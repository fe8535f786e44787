namespace Gandalf.NavigationFlow
{
    using System;

    /// <summary>
    ///     Attribute class for denoting the application use cases for view models
    ///     Attaching this attribute to a class will cause the AutoNavigationManager to add it to a backwards navigable flow.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NavigationFlowAttribute : Attribute
    {
        /// <summary>
        /// Defaults to true so a bare [NavigationFlow] opts a class in; pass false to keep a
        /// subclass out of a flow it would inherit.
        /// </summary>
        public NavigationFlowAttribute(bool isPartOfNavigation = true, bool flowRoot = false, bool hasTabs = false, bool isSequence = false, bool useWizardConfiguration = false)
        {
            IsPartOfNavigation = isPartOfNavigation;
            FlowRoot = flowRoot;
            HasTabs = hasTabs;
            IsSequence = isSequence;
            UseWizardConfiguration = useWizardConfiguration;
        }

        public bool IsPartOfNavigation { get; private set; }

        public bool FlowRoot { get; private set; }

        public bool HasTabs { get; private set; }

        public bool IsSequence { get; private set; }

        public bool UseWizardConfiguration { get; private set; }

        public bool IsStart { get; set; }
    }
}
