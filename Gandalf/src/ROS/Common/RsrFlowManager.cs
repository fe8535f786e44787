/*
 * Tracks RSR flows, the state gathered while a request is being built, and persists them through
 * the shared request cache. RsrFlowManager registers every cached flow under its Guid at
 * construction. It starts new flows with a fresh Guid, a creation time and a launcher, and writes
 * the cache file on each save or delete. RsrFlow holds the opt-in JSON fields of one flow,
 * collects summary texts per owning type, turns its answers into a questionnaire and builds a
 * command that opens the summary page for its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using Gandalf.ROS.RSR;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using CyveZo.App.Cloud;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using Resources;
using Strings = Resources.Strings;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking.External;
using Tracking;
using System.Globalization;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ROS.Common
{
    public class RsrFlowManager : NavigationStateManager<Guid, RsrFlow>
    {
        private readonly RsrRequestCache cache;

        public IEnumerable<RsrFlow> SavedFlows => cache.Items.AsEnumerable();

        public RsrFlowManager()
        {
            cache = ROSCacheHelper.RsrRequestCache;
            // Cached flows are added to the inherited state map keyed by their id, so the base
            // manager knows about flows restored from the cache.
            AddRange(cache.Items.Select(x => new KeyValuePair<Guid, RsrFlow>(x.Id, x)));
        }

        /// <summary>
        /// RSR Flow Stack
        /// </summary>
        public RsrFlow StartNewRsrFlow(IMvxViewModel launcher)
        {
            if (launcher == null)
            {
                throw new ArgumentNullException(nameof(launcher));
            }

            // StartNew comes from the base manager; the new flow is not written to the cache until
            // SaveFlow is called for it.
            var result = StartNew(Guid.NewGuid());
            result.CreatedDate = DateTimeOffset.Now;
            result.Launcher = launcher;
            return result;
        }

        public void SaveFlow(RsrFlow flow)
        {
            // Contains prevents adding the same flow twice, but the whole cache is saved even when
            // the flow was already present, so edits to a stored flow are written too.
            if (!cache.Items.Contains(flow))
            {
                cache.Items.Add(flow);
            }

            cache.Save();
        }

        public void DeleteFlow(RsrFlow flow)
        {
            // Removing a flow that is not cached leaves the items unchanged, but the cache is
            // still saved.
            cache.Items.Remove(flow);
            cache.Save();
        }

        public static IMvxViewModel RsrResendRootViewModel { get; set; }
        public static IMvxViewModel RsrRequestFromEmptyRootViewModel { get; set; }
    }

    /// <summary>
    /// With OptIn serialization only members marked JsonProperty are stored, so StartedFromFPR,
    /// ComparisonValue and the computed summaries are not persisted.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RsrFlow : PageViewModelNavigationStateBase, ICacheItem // Simple item cache
    {
        [JsonProperty]
        public bool IsNew { get; set; }

        private MvxCommand CreateShowDetailsCommand()
        {
            return new MvxCommand(async () =>
            {
                await NavigationService.Navigate<SummaryPageViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments()
                {
                    FlowId = Id
                });
            });
        }

        [JsonProperty]
        public DateTimeOffset CreatedDate { get; set; }

        [JsonProperty]
        public RSRPreflightResult PreflightResult { get; set; }

        [JsonProperty]
        public RsrProblemDefinition ProblemDefinition { get; set; }

        [JsonProperty]
        public RsrWhenDefinition WhenDefinition { get; set; }

        [JsonProperty]
        public Severity Severity { get; set; }

        [JsonProperty]
        public RsrEarside EarSide { get; set; }

        [JsonProperty]
        public IEnumerable<int> ProgramIndeces { get; set; }

        [JsonProperty]
        public StringsIds Title { get; set; }

        /// <summary>
        /// These are private but marked JsonProperty, so Json.NET still writes and reads them.
        /// </summary>
        [JsonProperty]
        private Dictionary<Type, StringsIds> Summaries { get; set; } = new Dictionary<Type, StringsIds>();

        [JsonProperty]
        private Dictionary<Type, StringsIds> TrackingSummaries { get; set; } = new Dictionary<Type, StringsIds>();

        /// <summary>
        /// Joins the stored texts with no separator, in the dictionary's enumeration order; for
        /// example, "A" and "B" give "AB". Any bullets or line breaks must already be in each text,
        /// such as those CreateSummaryLine adds.
        /// </summary>
        public StringsIds Summary => new StringsIds(UITestIDs.RsrFlowSummary, string.Join(string.Empty, Summaries.Values.Select(value => value.Text)));

        public StringsIds TrackingSummary => new StringsIds(UITestIDs.RsrFlowTrackingSummary, string.Join(string.Empty, TrackingSummaries.Values.Select(value => value.Text)));

        [JsonProperty]
        public RSRResponseInfo Response { get; set; }

        /// <summary>
        /// Both dictionaries are keyed by owner type, so a second call for the same type replaces
        /// that type's earlier texts instead of adding lines.
        /// </summary>
        public void SetSummaryForOwner(Type owner, StringsIds text, StringsIds trackingText)
        {
            Summaries[owner] = text;
            TrackingSummaries[owner] = trackingText;
        }

        internal StringsIds CreateSummaryLine(StringsIds text)
        {
            return " • " + text + Environment.NewLine;
        }

        [JsonProperty]
        public RsrFlowState FlowState { get; set; }

        public IMvxCommand CreateShowSummaryCommand()
        {
            return CreateShowDetailsCommand();
        }

        [JsonProperty]
        public string LeftHiIdAsString { get; set; }

        [JsonProperty]
        public string RightHiIdAsString { get; set; }

        [JsonProperty]
        public StringsIds Message { get; internal set; }

        public bool StartedFromFPR { get; set; }

        public FittingComparisonValue ComparisonValue { get; set; }

        /// <summary>
        /// Uses the current UI culture name as the language id and fills the questions in order:
        /// problem, then when, then severity with ear side and program indices.
        /// </summary>
        public RSRQuestionnaireInfo CreateQuestionnaire()
        {
            var result = new RSRQuestionnaireInfo
            {
                LanguageId = CultureInfo.CurrentUICulture.Name,
                Questions = new System.Collections.Generic.List<RSRQuestionnaireQuestionInfo>()
            };
            
            DefineProblemViewModel.AddQuestionsAndAnswers(result.Questions,ProblemDefinition);
            DefineWhenViewModel.AddQuestionsAndAnswers(result.Questions, WhenDefinition);
            DefineSeverityViewModel.AddQuestionsAndAnswers(result.Questions, Severity, EarSide, ProgramIndeces);

            return result;
        }

        private void AddMessage(List<RSRQuestionnaireQuestionInfo> questions, string message)
        {
            var otherQuestion = new RSRQuestionnaireQuestionInfo()
            {
                Answers = new List<RSRQuestionnaireQuestionAnswerInfo>(),
                QuestionType = RSRQuestionnaireQuestionType.Text,
                TitleId = "ROSOtherAnswerTitle"
            };
            var otherA = new RSRQuestionnaireQuestionAnswerInfo()
            {
                AnswerType = RSRQuestionnaireQuestionAnswerType.Other,
                OtherAnswer = message,
                TextualAnswerId = "ROSOtherAnswerAnswer"
            };
            otherQuestion.Answers.Add(otherA);
            questions.Add(otherQuestion);
        }

        private static readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// Resolves the service from the IoC container if the static field is null.
        /// </summary>
        private static IMvxNavigationService NavigationService => _navigationService ?? Mvx.IoCProvider.Resolve<IMvxNavigationService>();

        static RsrFlow()
        {
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }
    }
}
