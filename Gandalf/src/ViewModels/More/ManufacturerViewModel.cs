using System;
using System.Globalization;
using System.Resources;
using Gandalf.Classes;
using Gandalf.SharedResources;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels.More
{
    public class ManufacturerViewModel : HtmlPageViewModel
    {
        private readonly IAppInfo _appInfo;
        private readonly ResourceManager _resourceManager;
        private readonly string _placeholder1 = "[--UDIGTIN--]";
        private readonly string _placeholder2 = "[--SWVERSION--]";
        private readonly string _placeholder3 = "[--BUILDTIME--]";
        private readonly string _placeholder4 = "[--COPY--]";


        public ManufacturerViewModel(IMvxNavigationService navigationService, IAppInfo appInfo,
            ResourceManager resourceManager)
            : base(navigationService, new StringsIds("ManufacturerHeaderTitle"),
                new StringsIds("ManufacturerBody", Resources.StringsLegal.ManufacturerBody))
        {
            Tracker.NavigationEvent().NavigatedTo(ViewType.Manufacturer);
            _appInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            _resourceManager = resourceManager ?? throw new ArgumentNullException(nameof(resourceManager));
        }

        protected override string GenerateHtmlContent(string html64)
        {
            // The replacements run on the base result, so the markers must still be present after
            // the base processing.
            var body64 = base.GenerateHtmlContent(html64);
            var appVersion = _appInfo.AppVersion.ToString(3);
            // The invariant culture keeps the yyyy-MM-dd date independent of the device locale.
            var buildTime = BuildInfo.TimeStampUtc.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var copy = $"©{BuildInfo.TimeStampUtc.Year}";
            
            // If the resource has no "GTIN" entry, GetString returns null and Replace then removes
            // the marker.
            return body64.Replace(_placeholder1, _resourceManager.GetString("GTIN"))
                .Replace(_placeholder2, appVersion)
                .Replace(_placeholder3, buildTime)
                .Replace(_placeholder4, copy);
        }
    }
}
