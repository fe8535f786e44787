/*
 * Holds one remote service request as a list item that is cached and serialised with
 * Newtonsoft.Json. Only the cloud data, questionnaire and read flag are meant to persist, because
 * the display view models are marked JsonIgnore. Every constructor chains to the main one, which
 * resolves navigation and builds the title, the status-and-date subtitle and the icon. The
 * show-details command navigates to RSRDetailsViewModel with the ids taken from RsrData. Replace
 * merges a freshly received item with this cached one and carries the read state across.
 */
using System;
using System.Linq;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Base;
using Newtonsoft.Json;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.App.Cloud;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Threading;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.ROS
{
	public class RsrViewModel : ROSUpdateListItemViewModelBase, ICacheItem, IReplacementHandler<RsrViewModel>
    {
        /// <summary>
        /// Resolved in the main constructor, which every constructor chains to, so each instance
        /// has one.
        /// </summary>
        private IMvxNavigationService _navigationService;
#pragma warning disable 169
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RsrViewModel>();
#pragma warning restore 169

		private const string DefaultIconName = "icon_close_m";
		private static readonly StringsIds DefaultTitle = new StringsIds();
		/// <summary>
		/// Read once at type initialisation from the light theme: activeColor is used for the
		/// icon's selected state and tintColor for its normal state.
		/// </summary>
		private static PelnoDor activeColor = SharedThemeManager.LightTheme.Brand;
		private static PelnoDor inActiveColor = SharedThemeManager.LightTheme.Element;
        private static PelnoDor tintColor = SharedThemeManager.LightTheme.Element;

		/// <summary>
		/// True means unread. RSRDetailsViewModel sets it to false and saves the cache.
		/// </summary>
		public bool IsNew { get; set; }

		/// <summary>
		/// Example: if the cached item has IsNew false and status AutoReplyOverDue, and the
		/// replacement has status Closed, the result has IsNew true. If both are Closed, it stays
		/// false. A change to any status other than Closed keeps the cached flag, and a null
		/// replacement is returned as null.
		/// </summary>
		public RsrViewModel Replace(RsrViewModel replacement)
		{
			// When the new RSRViewModel is received it contains e.g. a new status.
			// We then copy the IsNew property that comes from the cached item.
			// If the status has changed though, the item is new again.

			if (replacement != null)
			{
				replacement.IsNew = IsNew;

				if (replacement.RsrData?.Status != RsrData?.Status && replacement.RsrData?.Status == RSRStatus.Closed)
				{
					logger.Trace("RSR went from status {0} to {1}, so marking it as unread", RsrData?.Status, replacement.RsrData?.Status);
					replacement.IsNew = true; 
				}
			}

			return replacement;
		}

		protected override MvxCommand CreateShowDetailsCommand()
        {
            // The ids are copied when the command is created, so RsrData must be non-null at that
            // point. Later changes to RsrData do not reach this command.
            var pageViewModelInitArgs = new PageViewModelInitArguments()
            {
                RsrId = RsrData.Id,
                HiId = RsrData.HiId,
                BtAddress = RsrData.BTAddress
            };

            return new MvxCommand(async () =>
            {
                await _navigationService.Navigate<RSRDetailsViewModel, PageViewModelInitArguments>(
                    pageViewModelInitArgs);
            });
        }


        /// <summary>
        /// Has no RsrData, so IsClosed reports true, and the subtitle uses the current time.
        /// </summary>
        public RsrViewModel() : this(DefaultTitle, DateTimeOffset.Now, RSRStatus.NotSpecified, DefaultIconName)
        {
        }

        /// <summary>
        /// Only the subtitle reflects rsrData; the title stays the default. RsrData is assigned
        /// after the chained constructor has run.
        /// </summary>
        public RsrViewModel(RSRResponseInfo rsrData) : this(DefaultTitle, rsrData.ReceivedDate, rsrData.Status, DefaultIconName)
        {
            RsrData = rsrData;
        }

        public RsrViewModel(StringsIds title, DateTimeOffset timeStamp, RSRStatus status, string iconName, ButtonViewModel actionViewModel = null)
        {
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

			TitleViewModel = new LabelViewModel
			{
                Text = title,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft
            };

            // Joins the localized status and the short date pattern "d", which follows the current
            // culture.
            SubtitleViewModel = new LabelViewModel
            {
                Text = status.ToLocalizedString() + " • " + timeStamp.ToString("d"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonLeft
            };

			IconViewModel = new IconViewModel
			{
				IconName = iconName,
                SelectedColor = activeColor,
                NormalColor = tintColor
            };

			ActionViewModel = actionViewModel;
        }

        /// <summary>
        /// The cloud data for RSR.
        /// </summary>
        public RSRResponseInfo RsrData
		{
			get;
			set;
		}

        public RSRQuestionnaireInfo Questionnaire { get; set; }

        /// <summary>
        /// Display-only view models are rebuilt by the constructors rather than stored.
        /// </summary>
        [JsonIgnore]
        public LabelViewModel TitleViewModel { get; private set; }

        [JsonIgnore]
        public LabelViewModel SubtitleViewModel { get; private set; }

        [JsonIgnore]
        public IconViewModel IconViewModel { get; private set; }

        [JsonIgnore]
        public ButtonViewModel ActionViewModel { get; private set; }

        [JsonIgnore]
        public bool IsClosed
        {
            // A missing RsrData counts as closed.
            get { return RsrData == null || RsrData.Status == RSRStatus.Closed; }
        }
    }
}
