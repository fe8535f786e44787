/*
 * Base for flow state machines, plus a small typed-enumeration hierarchy for flow states and
 * events. Events go to the subclass's HandleEvent, after which the source view model is cleaned
 * up. A transition records the new state, tears down the source view model, then stores the
 * machine in ParameterCache and passes the view model type and cache key to the invoker. The
 * constructor runs the subclass's Initialize and then raises the Initialize event.
 */
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using System;

namespace Gandalf.StateMachine
{
    public abstract class RootStateMachine : IStateMachine<FlowStateEnum,FlowEventEnum>
    {
        /// <summary>
        /// Initialize and the Initialize event both run inside the base constructor, before any
        /// derived constructor body, so fields a derived constructor assigns are not yet set there.
        /// </summary>
        public RootStateMachine(Action<Type, string> modelInvoker, StateMachineViewModel model, FlowStateEnum currentState, IConnectionManager connectionManager)
        {
            this.modelInvoker = modelInvoker;
            this.currentState = currentState;
            ConnectionManager = connectionManager;
            Initialize();
            OnEvent(FlowEventEnum.Initialize, model);
        }

        protected IConnectionManager ConnectionManager { get; set; }
        public FlowStateEnum CurrentState { get { return currentState; } }
        public void OnEvent(FlowEventEnum evnt, StateMachineViewModel sourceModel)
        {
            // Cleanup runs after every event, whether or not a transition happened. When a
            // transition does happen, TearDown in PerformTransition comes before Cleanup.
            HandleEvent(evnt, sourceModel);

            if (sourceModel != null)
            {
                sourceModel.Cleanup();
            }
        }

        public virtual void HandleEvent(FlowEventEnum evnt, StateMachineViewModel sourceModel)
        {

        }

        public virtual Type SupportingModelTypeForState(FlowStateEnum state)
        {
            return null;
        }

        public virtual void ShowViewModelForState(FlowStateEnum state)
        {
            // A null type, which is the base default, means no view model is shown for that state.
            var viewModelType = SupportingModelTypeForState(state);
            logger.Debug("STATE = {0}", state);
            if (viewModelType != null)
            {
                GetParameterCache();
                // The machine is stored in the cache, and only the returned key reaches the
                // invoker, so the new view model can fetch the machine by that key.
                string pointerID = parameterCache.storeParameter(this);
                modelInvoker(viewModelType, pointerID);
            }
        }

        protected void PerformTransition(FlowStateEnum src, FlowStateEnum dest, FlowEventEnum evnt, StateMachineViewModel sourceModel)
        {
            logger.Debug("({0}, {1}) -> {2}", src, evnt, dest);

            // The state is updated before TearDown and before the next view model is requested, so
            // both see the destination as CurrentState.
            currentState = dest;

            if (sourceModel != null)
            {
                sourceModel.TearDown();
            }

            ShowViewModelForState(dest);
        }

        protected void PerformTransition(FlowStateEnum src, FlowStateEnum dest, FlowEventEnum evnt, StateMachineViewModel sourceModel, Action action)
        {
            PerformTransition(src, dest, evnt, sourceModel);
            // The extra action runs only after the destination view model has been requested.
            action();
        }

        abstract protected void Initialize();

        private async void GetParameterCache()
        {
            parameterCache = await Singleton.Get<ParameterCache>();
        }

        private readonly Action<Type, string> modelInvoker;
        protected ParameterCache parameterCache;
        protected FlowStateEnum currentState;

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RootStateMachine>();
    }

    /// <summary>
    /// A value class with an int raw value and a display string, which ToString returns. Since
    /// equality is not overridden, comparisons are by reference against the shared static
    /// instances.
    /// </summary>
    public class Enum
    {
        public int rawValue { get; protected set; }
        public string displayValue { get; protected set; }
        protected Enum(int rawValue, string displayValue)
        {
            this.rawValue = rawValue;
            this.displayValue = displayValue;
        }

        public override string ToString()
        {
            return displayValue;
        }
    }

    public class FlowStateEnum : Enum
    {
        /// <summary>
        /// Derived flows can add states by subclassing, because the constructor is protected.
        /// </summary>
        public static readonly FlowStateEnum Start = new FlowStateEnum(0, "Start");
        public static readonly FlowStateEnum End = new FlowStateEnum(1, "End");

        protected FlowStateEnum(int rawValue, string displayValue) : base(rawValue, displayValue)
        {
        }
    }

    public class FlowEventEnum : Enum
    {
        public static readonly FlowEventEnum Initialize = new FlowEventEnum(0, "Initialize");
        public static readonly FlowEventEnum Terminate = new FlowEventEnum(1, "Terminate");

        protected FlowEventEnum(int rawValue, string displayValue) : base(rawValue, displayValue)
        {
        }
    }



}
