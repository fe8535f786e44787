/*
 * Holds the display texts for a cloud request's status. A factory builds it from an RSR response
 * and maps the response's status to a localized string. Each property raises a change notification
 * only when its value actually changes. The setters are internal, so only code in the same
 * assembly can change the texts.
 */
using MvvmCross.ViewModels;

namespace Gandalf
{
    public class CloudStatusViewModel : MvxViewModel
    {
        private string statusText;
        private string titleText;
        private string detailText;
        private string fromText;
	
		public CloudStatusViewModel()
		{
        }

        public static CloudStatusViewModel CreateFromRsrResponse(CyveZo.App.Cloud.RSRResponseInfo info)
		{
            // Any status other than Closed, Failed or Sent keeps this undefined text.
            var text = Resources.Strings.CloudStatusUndefined;
            switch (info.Status)
            {
                case CyveZo.App.Cloud.RSRStatus.Closed:
                    text = Resources.Strings.CloudStatusClosed;
                    break;
                case CyveZo.App.Cloud.RSRStatus.Failed:
                    text = Resources.Strings.CloudStatusFailed;
                    break;
                case CyveZo.App.Cloud.RSRStatus.Sent:
                    text = Resources.Strings.CloudStatusSent;
                    break;
            }

            // TitleText and FromText stay null here. DetailText carries the response's auto-reply
            // message unchanged.
            return new CloudStatusViewModel
            {
                StatusText = text,
                DetailText = info.AutoReplyMessage
            };
        }

        public string StatusText
        {
            get { return statusText; }
            internal set
            {
                // Returning early on an equal value avoids redundant notifications to bound views.
                // String comparison is by value, so setting null over null also returns here.
                if (value == statusText)
                {
                    return;
                }

                statusText = value;
                RaisePropertyChanged(() => StatusText);
            }
        }

        public string TitleText
        {
            get { return titleText; }
            internal set
            {
                if (value == titleText)
                {
                    return;
                }

                titleText = value;
                RaisePropertyChanged(() => TitleText);
            }
        }

        public string DetailText
        {
            get { return detailText; }
            internal set
            {
                if (value == detailText)
                {
                    return;
                }

                detailText = value;
                RaisePropertyChanged(() => DetailText);
            }
        }

        public string FromText
        {
            get { return fromText; }
            internal set
            {
                if (value == fromText)
                {
                    return;
                }

                fromText = value;
                RaisePropertyChanged(() => FromText);
            }
        }
    }
}
