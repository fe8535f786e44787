using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Android.App;
using CyveZo.App.Cloud;
using CyveZo.XPlatform.CloudCommonData.Models;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class RsrTests
    {
        [Fact]
        public async Task AServiceRequestSentThroughTheRsrFlowIsHeldByTheCloud()
        {
            var cloud = Mvx.IoCProvider.Resolve<ICloudManager>();
            Assert.True(RunningApp.PumpUntil(() => cloud.CurrentRegistrationInfo != null));

            // The flow as the request screens fill it, sent as the summary page sends it.
            var flow = Mvx.IoCProvider.GetSingleton<RsrFlowManager>().StartNewRsrFlow((IMvxViewModel)((IMvxView)ActivityThread.Activities.Last()).ViewModel);
            flow.ProblemDefinition = RsrProblemDefinition.TooLoud;
            flow.WhenDefinition = RsrWhenDefinition.EnvironmentOutdoors;
            flow.Severity = Severity.Annoying;
            flow.EarSide = RsrEarside.Left;
            flow.ProgramIndeces = new[] { 0 };
            flow.Title = new StringsIds(null, "Wind outdoors");
            var sent = await cloud.RSR.SendRSRAsync(flow.CreateQuestionnaire(), flow.EarSide.ToCloudEarSide(), flow.Title.Text, flow.Message?.Text);

            await ROSCacheHelper.SynchronizeRsrCount();

            // The status list the app reads back from the cloud holds the request.
            var held = ROSCacheHelper.RsrCache.GetByRsrId(sent.Id).RsrData;
            Assert.Equal("Wind outdoors", held.Description);
            Assert.Equal(cloud.CurrentRegistrationInfo.HILeftInfo.HIIDAsString, held.HiId);
        }
    }
}
