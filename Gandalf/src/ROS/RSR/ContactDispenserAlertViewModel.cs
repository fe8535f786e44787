/*
 * Builds the view model for an alert card that tells the user to contact their dispenser, in one
 * of two variants: changed hearing or a faulty device. Each factory fills in an animated alert, a
 * tinted icon, a header label and a message label. Every property setter raises a change
 * notification, so a bound view refreshes when any part is replaced.
 */
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ROS.RSR
{
	public class ContactDispenserAlertViewModel : PageElementViewModel
	{
		/// <summary>
		/// Icon resource names passed to RosStylingHelper.CreateTintedIcon. Each factory uses one
		/// of them.
		/// </summary>
		private const string HearingAidProblemIconName = "ros_ear_alert_m";
		private const string DeviceProblemIconName = "ros_aid_alert_m";
		private IconViewModel icon;
		private AnimatedAlertViewModel alert;
		private LabelViewModel title;
		private LabelViewModel message;

		/// <summary>
		/// Pairs the ear alert icon with the hearing-changed header and label strings.
		/// </summary>
		public static ContactDispenserAlertViewModel CreateHearingProblemViewModel()
		{
			return new ContactDispenserAlertViewModel
			{
				Alert = new AnimatedAlertViewModel(),
				Icon = RosStylingHelper.CreateTintedIcon(HearingAidProblemIconName),
				Title = RosStylingHelper.CreateHeaderLabel(new StringsIds("ROSNewRSRContactDispenserHeaderHearingChanged")),
				Message = RosStylingHelper.CreateMessageLabel(new StringsIds("ROSNewRSRContactDispenserLabelHearingChanged"))
			};
		}

		/// <summary>
		/// Pairs the aid alert icon with the device-faulty header and message strings.
		/// </summary>
		public static ContactDispenserAlertViewModel CreateDeviceProblemViewModel()
		{
			return new ContactDispenserAlertViewModel
			{
				Alert = new AnimatedAlertViewModel(),
				Icon = RosStylingHelper.CreateTintedIcon(DeviceProblemIconName),
				Title = RosStylingHelper.CreateHeaderLabel(new StringsIds("ROSNewRSRContactDispenserHeaderMessageDeviceFaulty")),
				Message = RosStylingHelper.CreateMessageLabel(new StringsIds("ROSNewRSRContactDispenserLabelMessageDeviceFaulty"))
			};
		}

		public IconViewModel Icon
		{
			get => this.icon;
			set
			{
				this.icon = value;
				this.RaisePropertyChanged(nameof(Icon));
			}
		}

		public AnimatedAlertViewModel Alert
		{
			get => this.alert;
			set
			{
				this.alert = value;
				this.RaisePropertyChanged(nameof(Alert));
			}
		}

		public LabelViewModel Title
		{
			get => this.title;
			set
			{
				this.title = value;
				this.RaisePropertyChanged(nameof(Title));
			}
		}
		public LabelViewModel Message
		{
			get => this.message;
			set
			{
				this.message = value;
				this.RaisePropertyChanged(nameof(Message));
			}
		}
	}
}
