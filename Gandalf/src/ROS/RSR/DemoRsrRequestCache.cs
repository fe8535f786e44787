/*
 * Demo request cache kept in its own JSON file. When the stored list is missing or empty, it is
 * seeded with one sample request. The constructor saves right after base construction.
 */
using System;
using System.Collections.ObjectModel;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using CyveZo.App.Cloud;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace Gandalf.ROS.RSR
{
	/// <summary>
	/// This is a mock class for simulating previous requests
	/// </summary>
	public class DemoRsrRequestCache : RsrRequestCache
	{
		const string LocalDataFileName = "DemoRsrRequestItemCache.json";

		public DemoRsrRequestCache() : base(LocalDataFileName)
		{
			Save();
		}

		protected override ObservableCollection<RsrFlow> Load()
		{
            // A null result from the base load counts as an empty list, so seeding happens in both
            // cases.
            var result = base.Load() ?? new ObservableCollection<RsrFlow>();
            if (result.Count < 1)
            {
                AddDemoItems(result);

            }
            return result;
		}

        /// <summary>
        /// Adds one sent request for both ears, timestamped now. Each seeding gets a new Guid.
        /// </summary>
        private void AddDemoItems(ObservableCollection<RsrFlow> result)
        {
            result.Add(new RsrFlow
            {
                CreatedDate = DateTime.Now,
                EarSide = RsrEarside.Both,
                FlowState = RsrFlowState.Sent,
                Id = Guid.NewGuid(),
                PreflightResult = RSRPreflightResult.None,
                ProblemDefinition = RsrProblemDefinition.Muffled,
                ProgramIndeces = new System.Collections.Generic.List<int> { 1, 2, 3 },
                Response = new RSRResponseInfo { AutoReplyMessage = "" },
                Severity = Severity.Annoying,
                Title = new StringsIds("ROSNewRSRDefineProblemStepOneChoiceLabelMuffled"),
                WhenDefinition = RsrWhenDefinition.EnvironmentSmallGroupOfPeople
            });
        }
    }
}
