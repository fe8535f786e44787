using Gandalf.Managers.StartupManager.Rules;
using MvvmCross;

using CyveZo.App.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gandalf.EntryFlow;
using CyveZo.App.Model;

namespace Gandalf.Managers.StartupManager
{
    /// <summary>
    /// Runs the rules in _ruleTypes order, one at a time, awaiting each before the next, so the
    /// list order is the order screens and dialogs appear.
    /// </summary>
    public class StartupManager : IStartupManager
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<StartupManager>();

        public bool IsRunning { get; protected set; }

        protected readonly IHearingModel _hearingModel;
        protected readonly IEntryFlowManager _entryFlowManager;
        private readonly Persistence.IPersistenceManager _persistenceManager;
        /// <summary>
        /// Set when Start is called while a run is in progress; the current run then starts one
        /// more full pass when it ends instead of running two passes side by side.
        /// </summary>
        protected bool _scheduleRerun = false;

        /// <summary>
        /// Rule instances are built lazily and cached by type, so IsExecuted flags and rule state
        /// persist across runs of the same manager.
        /// </summary>
        private readonly IDictionary<Type, IRuleAsync> _rules = new Dictionary<Type, IRuleAsync>();
        private readonly IEnumerable<Type> _ruleTypes = new [] {
            // immediately show screens
            typeof(MigrationRule),                   // Don't move this rule!
            typeof(TermsRule),                       // Don't move this rule!
            typeof(NotificationPermissionRule),      // Don't move this rule!
            typeof(CloudRegistrationInfoRule),       // Don't move this rule!
            typeof(LaunchPairingFlowRule),           // Don't move this rule!
            typeof(CompleteEntryFlowRule),           // Don't move this rule!
            typeof(StartEntryFlowRule),              // Don't move this rule!
            typeof(WhatsNewScreenRule),              // Don't move this rule!
            typeof(MainScreenRule),                  // Don't move this rule!

            // screens shown on top of what is currently shown
            typeof(TermsMustBeUpdatedRule),          // Don't move this rule!
            typeof(AppDeprecationRule),              // Don't move this rule!
            typeof(LiveAssistanceMissedCallRule),    // Don't move this rule!
            typeof(FavoriteGeofenceRule),            // Don't move this rule!

            // dialogs
            typeof(WhatsNewDialogRule),              // Don't move this rule!

            // views
            typeof(WhatsNewViewPagerViewRule),       // Must show before consent to avoid a crash
            typeof(ConsentRule),                     // Don't move this rule!
            typeof(LocationPermissionRule),          // Don't move this rule!
            typeof(AIAssistantRule),                 // Don't move this rule!
            typeof(FinderLocationRule),              // Don't move this rule!
            typeof(DemoModeFeatureAvailabilityRule), // Don't move this rule!
            typeof(DemoModeAccessoryRule),           // Don't move this rule!
            typeof(LiveAssistancePermissionUpdateToSdk31Rule), // Don't move this rule!
            typeof(LiveAssistancePermissionRule),    // Don't move this rule!
            typeof(LiveAssistanceBadgeRule),         // Don't move this rule!
            typeof(OnboardingRule),                  // Don't move this rule!
            typeof(OnBoardingViewPagerViewRule),     // Don't move this rule!
            typeof(NudgingRule),                     // Must not trigger until the terms have been accepted
            typeof(ReceiverInEarDialogRule),         // Don't move this rule!
            typeof(UltraFocusDialogRule),            // Don't move this rule!
            typeof(RosNotificationRule),             // Don't move this rule!
            typeof(TouchSoundWarningRule),           // Don't move this rule!
            typeof(NPSRule),                         // Must be shown after first opening
            typeof(StoreRatingRule),                  // Don't move this rule!          
            typeof(AbortedRFURule),                 // Don't move this rule!
        };

        /// <summary>
        /// Replaced on every Start; Stop cancels whichever run created the current source.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public StartupManager(IHearingModel hearingModel, 
                              IEntryFlowManager entryFlowManager, 
                              Persistence.IPersistenceManager persistenceManager)
        {
            _hearingModel = hearingModel;
            _entryFlowManager = entryFlowManager;
            _persistenceManager = persistenceManager;
        }

        /// <summary>
        /// Completes any rule waiting on its own completion first, so the awaiting run can resume,
        /// see the cancellation and return.
        /// </summary>
        public void Stop()
        {
            Logger.Debug(nameof(Stop));

            CompleteRunningRules(); // Because we are canceling the task, we must complete any running rules
            _cancellationTokenSource?.Cancel();
            _scheduleRerun = false;
            IsRunning = false;
        }

        public async Task Start()
        {
            // A second Start while running does not run in parallel; it only asks for a rerun
            // after the current pass.
            if (IsRunning)
            {
                Logger.Debug("Rescheduling the run of {0}", nameof(StartupManager));

                _scheduleRerun = true;
                return;
            }

            IsRunning = true;

            var cancellationTokenSource = new CancellationTokenSource();
            _cancellationTokenSource = cancellationTokenSource;
            try
            {
                var cancellationToken = cancellationTokenSource.Token;

                // Each rule passes these gates in order: cancellation, demo mode, entry flow,
                // execute-once, cooldown, then IsMatchAsync.
                foreach (var rule in GetRules())
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Logger.Debug("Cancellation Requested");
                        return;
                    }
                    Logger.Debug("{0} processing", rule.GetType().Name);

                    if (_hearingModel.DemoMode && !rule.ShowInDemoMode)
                    {
                        Logger.Debug("\t{0} does not run in demo mode", rule.GetType().Name);
                        continue;
                    }

                    if (_entryFlowManager.IsInEntryFlow && !rule.ShowInEntryFlow)
                    {
                        Logger.Debug("\t{0} does not run during entry flow", rule.GetType().Name);
                        continue;
                    }

                    // Rules not implementing IExecuteOnce yield null here, and the null check
                    // treats them as never executed.
                    var singleExecutionRule = rule as IExecuteOnce;
                    if (singleExecutionRule?.IsExecuted ?? false)
                    {
                        Logger.Debug("\t{0} was already executed and should only be executed once", rule.GetType().Name);
                        continue;
                    }

                    var cooldownRule = rule as ICooldownRule;
                    if (cooldownRule != null &&
                        cooldownRule.IsCoolingDown(_persistenceManager))
                    {
                        Logger.Debug("\t{0} was executed within the last {1} ms, and is currently cooling down", rule.GetType().Name, cooldownRule.CooldownTimeMs);
                        continue;
                    }

                    // IsExecuted and the cooldown time are set only after ExecuteAsync returns; if
                    // it throws, neither is set and the rule can match again next run.
                    if (await rule.IsMatchAsync())
                    {
                        Logger.Debug("\t{0}.ExecuteAsync()", rule.GetType().Name);
                        await rule.ExecuteAsync();

                        if (singleExecutionRule != null)
                        {
                            singleExecutionRule.IsExecuted = true;
                        }

                        cooldownRule?.SetCooldownExecutionTime(_persistenceManager);
                    }

                    Logger.Debug("\t{0} done!", rule.GetType().Name);
                }
            }
            catch (Exception ex)
            {
                // Logs the inner message when present, as for wrapped task exceptions, then
                // rethrows so the caller sees the failure.
                Logger.Error("Exception thrown: {0}", ex.InnerException?.Message ?? ex.Message);
                throw;
            }
            finally
            {
                // if we stop the rules due to cancellation, the task should already be running elsewhere
                if (!cancellationTokenSource.IsCancellationRequested)
                {
                    IsRunning = false;
                }
            }

            // Only reached when the loop finishes or returns; after an exception the throw skips
            // this, so a pending rerun flag is kept for a later Start.
            if (_scheduleRerun)
            {
                _scheduleRerun = false;
                // Not awaited: the rerun continues on its own and this call returns to its caller.
                _ = Start();
            }
        }

        /// <summary>
        /// Returns null for a type not in _ruleTypes; listed types are created through the IoC
        /// container on first request and then reused.
        /// </summary>
        private Rules.IRuleAsync GetRule(Type ruleType)
        {
            if (!_rules.ContainsKey(ruleType))
            {
                if (!_ruleTypes.Contains(ruleType))
                {
                    return null;
                }

                _rules[ruleType] = (IRuleAsync)Mvx.IoCProvider.IoCConstruct(ruleType);
            }

            return _rules[ruleType];
        }

        private IEnumerable<IRuleAsync> GetRules() => _ruleTypes.Select(GetRule);

        /// <summary>
        /// Gives callers the same cached instance the run uses, so state they change is seen by the
        /// next run.
        /// </summary>
        public TRule GetRule<TRule>() where TRule : IRuleAsync
            => (TRule) GetRule(typeof(TRule));

        private void CompleteRunningRules()
        {
            foreach (var rule in GetRules())
            {
                if (rule is RuleAsync ruleAsync && ruleAsync.IsExecuting)
                {
                    ruleAsync.Complete();
                }
            }
        }
    }
}
