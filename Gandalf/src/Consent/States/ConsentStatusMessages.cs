/*
 * Extension methods that pick the string ids for the consent result dialogs. The success texts
 * depend on which of the two consents the response records. The failure texts depend on the result
 * kind and on whether this is the first failure shown.
 */
using Gandalf.Classes;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using System;

namespace Gandalf.Consent.States
{
    public static class ConsentStatusMessages
    {
        /// <summary>
        /// The title is always the thank-you text, and the body is one of four ids chosen by the
        /// services and analytics flags. For example, declined services with given analytics gives
        /// the ConsentPopupBodyConsentNoDataUsageYes body.
        /// </summary>
        public static Tuple<StringsIds, StringsIds> CompletedTitleAndMessage(
            this ConsentResponse response)
        {
            StringsIds title = null;
            StringsIds description = null;

            title = new StringsIds("ConsentPopupTitleThankYou");

            // Together the four branches cover every combination of the two boolean flags, so one
            // of them always sets the description.
            if (response.IsServicesGivenByUser && response.IsAnalyticGivenByUser)
            {
                description = new StringsIds("ConsentPopupBodyConsentYesDataUsageYes");
            }
            else if (!response.IsServicesGivenByUser && response.IsAnalyticGivenByUser)
            {
                description = new StringsIds("ConsentPopupBodyConsentNoDataUsageYes");
            }
            else if (response.IsServicesGivenByUser && !response.IsAnalyticGivenByUser)
            {
                description = new StringsIds("ConsentPopupBodyConsentYesDataUsageNo");
            }
            else if (!response.IsServicesGivenByUser && !response.IsAnalyticGivenByUser)
            {
                description = new StringsIds("ConsentPopupBodyConsentNoDataUsageNo");
            }

            return new Tuple<StringsIds, StringsIds>(title, description);
        }

        /// <summary>
        /// isFirstError selects between the first-attempt texts and the follow-up texts.
        /// NetworkError gets its own no-connection title and body. UnknownGeneralError and every
        /// other result share the general error title and the general body for that attempt; a
        /// second Unknown, for example, gives ConsentPopupErrorTitle with the General2 body.
        /// </summary>
        public static Tuple<StringsIds, StringsIds> FailedTitleAndMessage(
            this ConsentResult result, bool isFirstError)
        {
            StringsIds title;
            StringsIds description;
            if (isFirstError)
            {
                if (result == ConsentResult.NetworkError)
                {
                    title = new StringsIds("ConsentOverviewCaptionErrorMsgNoConnection");
                    description = new StringsIds("ConsentOverviewBodyErrorMsgNoConnection");
                }
                else if (result == ConsentResult.UnknownGeneralError)
                {
                    title = new StringsIds("ConsentPopupErrorTitle");
                    description = new StringsIds("ConsentPopupErrorTitleGeneral1Body");
                }
                else
                {
                    title = new StringsIds("ConsentPopupErrorTitle");
                    description = new StringsIds("ConsentPopupErrorTitleGeneral1Body");
                }
            }
            else
            {
                if (result == ConsentResult.NetworkError)
                {
                    title = new StringsIds("ConsentPopupErrorTitleNoConnection2");
                    description = new StringsIds("ConsentPopupErrorTitleNoConnection2Body");
                }
                else if (result == ConsentResult.UnknownGeneralError)
                {
                    title = new StringsIds("ConsentPopupErrorTitle");
                    description = new StringsIds("ConsentPopupErrorTitleGeneral2Body");
                }
                else
                {
                    title = new StringsIds("ConsentPopupErrorTitle");
                    description = new StringsIds("ConsentPopupErrorTitleGeneral2Body");
                }
            }

            return new Tuple<StringsIds, StringsIds>(title, description);
        }
    }
}
