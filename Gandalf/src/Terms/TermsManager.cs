using System;
using System.Text;
using System.Text.RegularExpressions;

using Gandalf.Classes;
using Persistence;

using MvvmCross;

using CyveZo.App.Common.Logging;

using Resources;

namespace Gandalf.Terms
{
    /// <summary>
    /// Terms and Conditions manager.
    /// </summary>
    public class TermsManager : ITermsManager
    {
        #region consts and private fields

        /// <summary>
        /// User setting name for the terms of use accepted.
        /// </summary>
        private const string TermsOfUseAccepted = "settings.terms.of.use.accepted";

        /// <summary>
        /// User setting name for the terms of use accepted version.
        /// </summary>
        private const string TermsOfUseAcceptedVersion = "settings.terms.of.use.accepted.version";

        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<TermsManager>();

        /// <summary>
        /// The persistence manager.
        /// </summary>
        private readonly IPersistenceManager _persistenceManager;

        /// <summary>
        /// Is the conditions and Terms already initialized.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Terms and Conditions version.
        /// </summary>
        private string _version;

        /// <summary>
        /// Terms and Conditions recent updates.
        /// </summary>
        private string _updatesHtml;

        /// <summary>
        /// Terms and Conditions full.
        /// </summary>
        private string _termsHtml;

        #endregion consts and private fields

        #region public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public TermsManager(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
        }

        /// <summary>
        /// Accept terms and conditions.
        /// </summary>
        public void AcceptTerms()
        {
            Logger.Info(nameof(AcceptTerms));

            // Must run before reading _version.
            Initialize();

            SetAcceptedTermsVersion(_version);

            TermsAccepted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Decline to accept a terms or updates.
        /// </summary>
        public void DeclineTerms()
        {
            Logger.Info(nameof(DeclineTerms));

            // An empty stored version means no terms are accepted, so IsTermsAccepted returns
            // false and MustShowUpdates does not trigger on it.
            SetAcceptedTermsVersion("");

            TermsDeclined?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Terms have been accepted
        /// </summary>
        public event EventHandler TermsAccepted;

        /// <summary>
        ///     Terms have been declined
        /// </summary>
        public event EventHandler TermsDeclined;

        /// <summary>
        /// Return true if Terms and Conditions has been accepted.
        /// </summary>
        public bool IsTermsAccepted()
        {
            Initialize();
            var acceptedVersion = GetAcceptedTermsVersion();
            // Throws NullReferenceException if Initialize failed, since _version then stays null.
            var status = _version.Equals(acceptedVersion);

            Logger.Info($"{nameof(IsTermsAccepted)} = {status}");

            return status;
        }

        /// <summary>
        /// Return true if the updates screen must be shown.
        /// </summary>
        public bool MustShowUpdates()
        {
            Initialize();

            // If not accepted last time
            var termsState = GetTermsState();
            var termsAccepted = IsTermsAccepted();
            var acceptedVersion = GetAcceptedTermsVersion();
            var status = (termsState == TermsState.Accepted && !termsAccepted) || (!string.IsNullOrEmpty(acceptedVersion) && !termsAccepted);

            Logger.Info($"{nameof(MustShowUpdates)} = {status}");

            return status;
        }

        /// <summary>
        /// Return terms and Conditions, formatted as HTML.
        /// </summary>
        public StringsIds GetTermsAsHtml()
        {
            Initialize();

            return new StringsIds(
                "TermsAndConditionsBody",
                _termsHtml
            );
        }

        /// <summary>
        /// Return terms and Conditions recent updates, formatted as HTML.
        /// </summary>
        public StringsIds GetTermsUpdatesAsHtml()
        {
            Initialize();

            return new StringsIds(
                "TermsAndConditionsBody",
                _updatesHtml
            );
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Initialize the handler.
        /// </summary>
        private void Initialize()
        {
            // Is already initialized, nothing to do.
            if (_isInitialized)
            {
                return;
            }

            try
            {
                // Decode the resource and get different strings
                var html = DecodeBase64Resource();

                _version = GetVersion(html);
                GetParts(html, out _updatesHtml, out _termsHtml);

                _isInitialized = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, nameof(Initialize));
            }
        }

        /// <summary>
        /// Decode base 64 StringsLegal.TermsAndConditionsBody string to html.
        /// The TermsAndConditionsBody string stores HTML encoded with base64
        /// </summary>
        private static string DecodeBase64Resource()
        {
            // Decode the string from base 64
            var data = Convert.FromBase64String(StringsLegal.TermsAndConditionsBody);

            // Convert encoded string to string
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Return the Terms and Conditions version from text.
        /// </summary>
        private static string GetVersion(string text)
        {
            // Captures the value of a tag like <p version="2.1">. The greedy (.+) runs to the last
            // quote on the line.
            var rexx = new Regex(@"\<\s*p\s+version\s*\=\s*\""(.+)\""\s*\>", RegexOptions.IgnoreCase);
            var matches = rexx.Matches(text);

            if (matches.Count >= 1 && matches[0].Groups.Count >= 2)
            {
                return matches[0].Groups[1].Value;
            }

            Logger.Error($"{nameof(GetVersion)} : No version found in text.");

            return "";
        }

        /// <summary>
        /// Retrieve the text that was sent from marketing and split it into two parts:
        /// updatesHtml: HTML text that contains the updates
        /// termsHtml: HTML text that contains both the updates and the terms.
        /// </summary>
        /// <param name="html">The whole text from Marketing.</param>
        /// <param name="updatesHtml">Recent updates section.</param>
        /// <param name="termsHtml">Terms section (recent updates + full terms).</param>
        private static void GetParts(string html, out string updatesHtml, out string termsHtml)
        {
            // First part will contain Updates
            var parts = html.Split(new[] { "[--DELIMITER--]" }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length >= 2)
            {
                updatesHtml = $"<font face={CommonConfig.FontName}><br/>{parts[0]}<br/></font>";

                // Second part will contain updates & terms with app version
                var appInfo = Mvx.IoCProvider.GetSingleton<IAppInfo>();

                // Replaces the SWVERSION placeholder with something like "3.4.1, ©2024", using
                // three version fields and the build year.
                string version = $"{appInfo.AppVersion.ToString(3)}, ©{BuildInfo.TimeStampUtc.Year}";
                var formattedHtml = parts[1].Replace("[--SWVERSION--]", version);

                termsHtml = $"<font face={CommonConfig.FontName}><br/>{formattedHtml}<br/></font>";

                return;
            }

            // Fewer than two parts leaves both outputs empty rather than throwing.
            Logger.Error($"{nameof(GetParts)} : Invalid format of text.");

            updatesHtml = "";
            termsHtml = "";
        }

        /// <summary>
        ///     Return the version of the Terms and Conditions that was accepted.
        /// </summary>
        private string GetAcceptedTermsVersion()
        {
            return _persistenceManager.GetUserSettingAsString(TermsOfUseAcceptedVersion);
        }

        /// <summary>
        ///     Set he version of the Terms and Conditions that was accepted.
        /// </summary>
        private void SetAcceptedTermsVersion(string version)
        {
            _persistenceManager.SetUserSetting(TermsOfUseAcceptedVersion, version);
        }

        /// <summary>
        ///     Return the Terms state accepted.
        /// </summary>
        private TermsState GetTermsState()
        {
            // Reads the older integer flag. The value is cast without checking that it is a
            // defined member.
            return (TermsState)_persistenceManager.GetUserSettingAsInt(TermsOfUseAccepted);
        }

        #endregion private methods

        #region private enum

        private enum TermsState
        {
            Unknown = -1,
            Declined = 1,
            Accepted = 2,
        }

        #endregion private enum
    }
}
