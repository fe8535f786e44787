/*
 * Loads remote firmware update packages for the registered left and right hearing instruments into
 * dataDictionary, keyed by instrument id string, and turns them into page elements. Packages come
 * from demo data, from an embedded simulation file, or from the cloud. CreateItems runs the load
 * under a 60-second timeout and turns failures into error dialogs that either retry or close the
 * page. After a successful load an RfuFlow is created once, holding the same dictionary and the
 * fetched release notes, and is saved in RfuCache. When the cloud is unreachable, that cached
 * flow's data is reused. Tapping install either shows an installation error or hands the flow to
 * the next page, and OnItemsCreatedAsync keeps the notification badge in step with whether
 * anything is pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Gandalf.Classes;
using Gandalf.CyveZoDataServices.Cache;
using Gandalf.ROS.Common;
using Gandalf.ROS.Common.Views;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Mfi2Checker = Gandalf.Mfi2Checker;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Common.Exceptions;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.App.Cloud;
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using CyveZo.XPlatform.Helpers;
using HearingInstrumentInfo = CyveZo.App.Cloud.HearingInstrumentInfo;
using RemoteFirmwareUpdateInfo = CyveZo.App.Cloud.RemoteFirmwareUpdateInfo;
using Gandalf.ROS.RFU.States;

namespace Gandalf.ROS.RFU
{
    /// <summary>
    /// Launch page of the remote firmware update flow: lists the pending packages per ear, or the
    /// current firmware when nothing is pending.
    /// </summary>
    public class RfuLaunchViewModel : AbstractRfuPageViewModel
    {
        /// <summary>
        /// Package id given to both demo and simulation packages, so every side in those modes
        /// shares one RfuId.
        /// </summary>
        private const string RfuDemoId = "c2d63d3e-83cc-4f3e-ab1d-692f9324c72c";
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<RfuLaunchViewModel>();

        /// <summary>
        /// Removed from the footer and reset to null by OnItemsCreatedAsync when there is nothing
        /// to install.
        /// </summary>
        private ToolbarButtonViewModel startButton;
        /// <summary>
        /// Set by CreateFlow on a successful load, restored from RfuCache in the offline branch of
        /// BuildDataDictionary, and reset by ClearFlows; CreateRfuItems reads its release notes.
        /// </summary>
        private RfuFlow flow;
        private static readonly Regex FirmwareRegEx = new Regex(@"\d*");

        private const bool SimulateTwoPackages = false;

        /// <summary>
        /// Gets the show rfu package validation command.
        /// </summary>
        /// <value>
        /// The show RFU package validation command.
        /// </value>
        public IMvxCommand ShowRFUPackageValidationCommand { get; }

        /// <summary>
        /// Shows a single loading element as placeholder until CreateItems produces the real list.
        /// </summary>
        public RfuLaunchViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            Footer.ButtonList.Add(CreateCancelButton());

            Elements.Reload(new[] { new LoadingViewModel { Message = new("RemoteOptimizationRFXDetailsLoadingMessage") } });
            
            ShowRFUPackageValidationCommand = new MvxCommand(CheckRFUDownload);

            // Persists the current Mfi2 state when the page is built, before any update flow can
            // be started from it.
            SaveMfiStateBeforeUpdate();
        }

        private static void SaveMfiStateBeforeUpdate()
        {
            var mfiChecker = Mvx.IoCProvider.Resolve<Mfi2Checker>();
            mfiChecker.PersistCurrentMfi2State();
        }

        /// <summary>
        /// Target of ShowRFUPackageValidationCommand; it only navigates and passes no arguments.
        /// </summary>
        private void CheckRFUDownload()
        {
            NavigationService.Navigate<CheckRFUDownloadViewModel>();
        }

        protected override string LeaveView()
        {
            return "RfuLaunchScreen";
        }

        /// <summary>
        /// Badge count is 1 only when packages were loaded and a flow exists. Otherwise the count
        /// drops to 0 and any start button leaves the footer. Demo mode uses its own badge key, so
        /// demo and real counts never overwrite each other.
        /// </summary>
        protected override void OnItemsCreatedAsync()
        {
            if (dataDictionary.Count > 0 && flow != null)
            {
                var badgeManager = Mvx.IoCProvider.GetSingleton<IBadgeManager>();
                var key = DemoModeHelper.IsInDemoMode ? "RfuPushDemoCountKey" : "RfuPushCountKey";
                badgeManager.SetCount(1, key);
                badgeManager.Save();
            }
            else
            {
                ResetRfuNotificationsCount();
                if (startButton != null)
                {
                    Footer.ButtonList.Remove(startButton);
                    startButton = null;
                }
            }
        }

        /// <summary>
        /// Must pick the key the same way as OnItemsCreatedAsync, or the reset would clear the
        /// wrong badge.
        /// </summary>
        private static void ResetRfuNotificationsCount()
        {
            var badgeManager = Mvx.IoCProvider.GetSingleton<IBadgeManager>();
            var key = DemoModeHelper.IsInDemoMode ? "RfuPushDemoCountKey" : "RfuPushCountKey";
            badgeManager.SetCount(0, key);
            badgeManager.Save();
        }

        /// <summary>
        /// Never throws on load failure and always returns a list. On error, result stays null and
        /// the up-to-date view built from the registration data is shown behind the dialog.
        /// Cancellation surfacing as TaskCanceledException is treated like a lost network. A
        /// certificate failure clears the cached flow, reports the rejection and offers no retry.
        /// </summary>
        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            PageElementViewModel[] result = null;

            try
            {
                // The same source goes to the inner task and to the timeout helper, so the helper
                // can cancel it. CreateItemsAsync checks the token after the cloud fetch and again
                // after creating the flow.
                var cts = new CancellationTokenSource();

                result = await CancellationAndTimeoutHelper.Run(CreateItemsAsync(cts.Token), TimeSpan.FromSeconds(60), cts);
            }
            catch (Exception networkEx) when (networkEx is NoNetworkException || networkEx is TaskCanceledException)
            {
                Logger.Error(networkEx, "Network failure during creation of elements");

                Tracker.RFUEvent().FirmwareUpdateInstalled("Fail", "Fail", "NoNetwork");

                await Task.Delay(200);

                ShowErrorDialog(
                    new StringsIds("ROSExceptionAlertTitleNoNetwork"),
                    new StringsIds("ROSExceptionAlertMessageNoNetwork"),
                    UITestIDs.DialogBoxNetworkIssue);
            }
            catch (Exception certificateEx) when (certificateEx is RFUCertificateException)
            {
                Logger.Error(certificateEx, "Certificate failure during creation of elements");

                // Cleared first so that a later offline load cannot pick the rejected package back
                // up from RfuCache.
                ClearFlows();

                var rfuException = certificateEx as RFUCertificateException;

                // A failed status report is only logged, so the user still gets the certificate
                // dialog.
                try
                {
                    await UpdateRfuStatus(rfuException.RfuId, RFUStatus.RejectedCertificateError, rfuException.RfuType);
                }
                catch (Exception eInner)
                {
                    Logger.Error(eInner, "Failed to report as RFU package as failed");
                }

                Tracker.RFUEvent().FirmwareUpdateInstalled("Fail", "Fail", "Certificate");

                await Task.Delay(200);

                ShowErrorDialog(
                    new StringsIds("LogManagerDefaultErrorTitle"),
                    new StringsIds("RFUInstallationBodyCertificateError"),
                    UITestIDs.DialogBoxHiInstallationIssue,
                    false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "General failure during creation of elements");

                Tracker.RFUEvent().FirmwareUpdateInstalled("Fail", "Fail", "Unknown");

                ShowErrorDialog(
                    new StringsIds("LogManagerDefaultErrorTitle"),
                    new StringsIds("RFUInstallationBodyGeneralError"),
                    UITestIDs.DialogBoxHiInstallationIssue);
            }

            // Example: after a 60-second timeout, result is null and the page shows one "up to
            // date" header per distinct current firmware version.
            return result ?? CreateNoUpdatesFoundItems();
        }

        /// <summary>
        /// In demo mode the dictionary is cleared and refilled with Add after a fake one-second
        /// wait. Otherwise BuildDataDictionary fills it, and may swap in a cached flow's
        /// dictionary. An empty dictionary ends here with the no-updates view and creates no flow.
        /// </summary>
        private async Task<PageElementViewModel[]> CreateItemsAsync(CancellationToken cancelToken)
        {
            if (IsInDemoMode)
                {
                await Task.Delay(1000);   // Fake
                dataDictionary.Clear();
                BuildDemoDataDictionary();
            }
            else 
            {
                await BuildDataDictionary();
                cancelToken.ThrowIfCancellationRequested();
            }

            if (dataDictionary.Count < 1)
            {
                return CreateNoUpdatesFoundItems();
            }

            // Null after every successful cloud load because BuildDataDictionary calls ClearFlows.
            // It is still set after the offline fallback and on demo reloads, so those reuse the
            // existing flow and its release notes.
            if (flow == null)
            {
                flow = await CreateFlow();
            }

            cancelToken.ThrowIfCancellationRequested();

            return CreateRfuItems(dataDictionary);
        }

        /// <summary>
        /// Does nothing when the page is not on screen. The two button commands only set the
        /// captured cancel flag; the dialog's close callback reads it. True closes this page, and
        /// false shows the loading placeholder and reloads. Without retry, the single "close"
        /// button sets cancel, so the page closes. Any close that runs neither command takes the
        /// reload branch, because cancel starts false.
        /// </summary>
        private void ShowErrorDialog(
            StringsIds title,
            StringsIds message,
            string uitestid,
            bool allowRetry = true)
        {
            if (!IsOnScreen)
            {
                return;
            }

            bool cancel = false;

            var cancelButtonCommand = new MvxCommand(() =>
            {
                cancel = true;
            });

            var retryButtonCommand = new MvxCommand(() =>
            {
                cancel = false;
            });

            var buttons = new List<DialogButtonViewModel>();

            buttons.Add(DialogViewModelInitArguments.CreateDefaultButton(
                allowRetry? new("CompatibilityButtonCancel") : new("ToolbarItemClose"),
                cancelButtonCommand));

            if (allowRetry)
            {
                buttons.Add(DialogViewModelInitArguments.CreateDefaultButton(
                    new("RemoteOptimizationRFXInstallationRetryButtonText"),
                    retryButtonCommand));

                // The retry button was added last, so it is the one given the bold label.
                var fontStyle = SharedThemeManager.LightTheme.FontStyles.Button2;
                fontStyle.Weight = "Bold";
                buttons[buttons.Count - 1].Label.FontStyle = fontStyle;
            }

            DialogViewModel.ShowDialog(
                title,
                message,
                buttons,
                float.NaN,
                DialogPlacement.NotSet,
                null,
                false,
                async (dlg) =>
                {
                    if (cancel)
                    {
                        await NavigationService.Close(this);
                    }
                    else
                    {
                        Elements.Reload(new[] { new LoadingViewModel { Message = new("RemoteOptimizationRFXDetailsLoadingMessage") } });
                        await LoadDataAsync();
                    }
                },
                true,
                uitestid: uitestid);
        }

        /// <summary>
        /// showError was decided when the items were built. If it is set, only an error dialog
        /// appears and no navigation happens. Otherwise the flow learns its launcher, the badge is
        /// cleared and the please-stay page opens with the flow's id.
        /// </summary>
        private async void StartRfuFlow(bool showError)
        {
            Logger.Trace("StartRfuFlow: showError = {0}", showError);

            if (showError)
            {
                ShowRFUInstallationErrorDialog();
            }
            else
            {
                flow.Launcher = this;

                // Disable the 'notification' indicator since the flow start...
                ResetRfuNotificationsCount();

                await NavigationService.Navigate<RfuPleaseStayViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments
                {
                    FlowId = flow.Id
                });
            }
        }

        /// <summary>
        /// The flow is given the same dictionary object as the page, not a copy, so later changes
        /// to dataDictionary show up in the flow too. Release notes are fetched one key at a time
        /// under the same keys as the dictionary, which is what lets CreateRfuItems index them by
        /// item key. The flow is added to RfuCache and saved only after all notes are in.
        /// </summary>
        private async Task<RfuFlow> CreateFlow()
        {
            RfuFlow flow = StateDataManager.StartNew(Guid.NewGuid());
            flow.DataDictionary = dataDictionary;

            // Fetch release notes and save them in the flow object. This is so,
            // that when the app restarts, the release notes can be restored from the flow 
            // object and does not need to be fetched again.
            var releaseNotesDictionary = new Dictionary<string, RFUReleaseNotesDataModel>();
            foreach (var kv in dataDictionary)
            {
                var notes = await GetReleaseNotes(kv.Value);
                releaseNotesDictionary[kv.Key] = notes;
            }
            flow.ReleaseNotesDictionary = releaseNotesDictionary;

            ROSCacheHelper.RfuCache.Items.Add(flow);
            ROSCacheHelper.RfuCache.Save();

            return flow;
        }

        /// <summary>
        /// Shows one "up to date" header per distinct current firmware version, built from the
        /// registration data rather than from packages. Example: left and right both on version A
        /// give one header and no side captions. Left on A and right on B give a left caption with
        /// header A, then a right caption with header B. With no usable instrument the array is
        /// empty.
        /// </summary>
        private Gandalf.ViewModels.Common.Pages.PageElementViewModel[] CreateNoUpdatesFoundItems()
        {
            var items = new List<Gandalf.ViewModels.Common.Pages.PageElementViewModel>();

            var hisForRFU = GetHIsForRFU();
            var currentHiFirmwareVersionForSideAppended = string.Empty;
            // True only when both sides are present and their versions differ; a missing side
            // never causes side captions.
            var bothHearingInstrumentsAreInvolved = hisForRFU.Item1?.FirmwareVersion != hisForRFU.Item2?.FirmwareVersion && hisForRFU.Item1 != null && hisForRFU.Item2 != null;
            
            var currentHearingInstruments = new []{hisForRFU.Item1, hisForRFU.Item2};

            foreach (var currentHearingInstrument in currentHearingInstruments)
            {
                if (currentHearingInstrument != null && currentHearingInstrument.FirmwareVersion != currentHiFirmwareVersionForSideAppended)
                {
                    if (bothHearingInstrumentsAreInvolved)
                    {
                        AddSideTextElements(currentHearingInstrument.EarSide, items);
                    }

                    var productInformation = new ProductInformation(currentHearingInstrument.DeviceName);
                    var currentHiFirmwareVersionFormatted = CyveZo.App.Model.HearingInstrumentInfo.GetFormattedPlatformReleaseVersion(productInformation.Platform,currentHearingInstrument.FirmwareVersion);

                    var headerVm = new RfuDetailsHeaderViewModel(
                        new StringsIds("RFUcurrentFirmwareUpToDateTitle"),
                        new StringsIds("RFUcurrentFirmwareVersionTitle").Format(currentHiFirmwareVersionFormatted),
                        "menu_firmupdate_s");
                    // Informational header: the install button is removed and the icon switches to
                    // the check icon.
                    headerVm.InstallButton = null;
                    headerVm.Icon.NormalColor = PelnoDor.Empty;
                    headerVm.Icon.IconName = "menu_firmupdate_check_s";
                    items.Add(headerVm);

                    items.Add(new DividerPageElementViewModel
                    {
                        BackgroundColor = SharedThemeManager.LightTheme.Background,
                        Height = 14,
                        IndentationLevel = -1
                    });

                    currentHiFirmwareVersionForSideAppended = currentHearingInstrument.FirmwareVersion;
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Walks the packages in dictionary order and starts a new block only when MarketingInfoId
        /// differs from the previous entry's. Entries that share release notes therefore share one
        /// header, taken from the first of them. Side captions appear only when more than one
        /// distinct id exists across all notes; otherwise the block gets a 35-high divider.
        /// Example: ids 5 and 7 give two captioned blocks, and ids 5 and 5 give one block for the
        /// first side.
        /// </summary>
        private PageElementViewModel[] CreateRfuItems(Dictionary<string, RemoteFirmwareUpdateInfo> dic)
        {
            var items = new List<PageElementViewModel>();
            // Sentinel below any real id, so the first entry always opens a block.
            var lastMarketingInfoId = int.MinValue;

            // Reached from CreateItemsAsync only after a flow exists, so in practice the notes
            // come from the flow rather than from the cloud.
            var releaseNotesDictionary = flow != null ? flow.ReleaseNotesDictionary : new Dictionary<string, RFUReleaseNotesDataModel>();
            var distinctMarketingInfoIdsCount =
                    releaseNotesDictionary.Values.Select(x => x.MarketingInfoId).Distinct().Count();

            foreach (var item in dic)
            {
                // Get release notes from flow instead of calling 
                // FW-upgrade cloud services on EVERY activation 
                // of this view...
                var extendedReleaseNotes = releaseNotesDictionary[item.Key];

                // Check to see if marketing info id is the same
                if (extendedReleaseNotes.MarketingInfoId != lastMarketingInfoId)
                {
                    lastMarketingInfoId = extendedReleaseNotes.MarketingInfoId;

                    if (distinctMarketingInfoIdsCount > 1)
                    {
                        AddSideTextElements(item.Value.HearingInstrument.EarSide, items);
                    }
                    else
                    {
                        items.Add(new DividerPageElementViewModel
                        {
                            BackgroundColor = SharedThemeManager.LightTheme.Background,
                            Height = 35,
                            IndentationLevel = -1
                        });
                    }

                    var productInformation = new ProductInformation(item.Value.HearingInstrument.DeviceName);
                    var newHiFirmwareVersion = item.Value.FirmwareVersion;
                    var currentHiFirmwareVersion = item.Value.HearingInstrument.FirmwareVersion;
                    // These properties are overwritten per block, so after the loop they hold the
                    // values of the last block built.
                    NewHiFirmwareVersion = CyveZo.App.Model.HearingInstrumentInfo.GetFormattedPlatformReleaseVersion(productInformation.Platform, newHiFirmwareVersion);
                    CurrentHiFirmwareVersion = CyveZo.App.Model.HearingInstrumentInfo.GetFormattedPlatformReleaseVersion(productInformation.Platform, currentHiFirmwareVersion);

                    var headerVm = new RfuDetailsHeaderViewModel(
                        new StringsIds("RFUNewFirmwareUpdateVersionTitle").Format(NewHiFirmwareVersion),
                        new StringsIds("RFUcurrentFirmwareVersionTitle").Format(CurrentHiFirmwareVersion),
                        "menu_firmupdate_s");

                    // Only checked outside demo mode; demo packages carry no UpdateData, which the
                    // check would read. A non-null result from CanApplyFirmwareUpdate or any
                    // minor-version blocker marks the block as failing, and so does any exception.
                    var showError = false;
                    if (!DemoModeHelper.IsInDemoMode)
                    {
                        // PATCH: Intended to prevent the firmware update view from displaying when falling back from a write operation
                        try
                        {
                            var service = Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();
                            var hearingInstrument = Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.InstrumentWithHIID(item.Value.HearingInstrument.HIID);

                            showError = service.CanApplyFirmwareUpdate(hearingInstrument, item.Value.UpdateData) != null || 
                                        FirmwareUpdateChecker.AnyMinorRFUVersionBlockers(item.Value.UpdateData.FirmwareVersion, hearingInstrument.Info.FirmwareRevision);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error(ex, "Exception caught when checking whether firmware update can be applied.");
                            showError = true;
                        }
                    }
                    

                    // Each lambda captures its own block's showError, so each header's install
                    // button behaves for its own ear.
                    headerVm.InstallButton.Click = new MvxCommand(() => StartRfuFlow(showError));
                    items.Add(headerVm);
                        
                    var messagePageElementViewModel = MessagePageElementViewModel.CreateDefaultWithText(new StringsIds(UITestIDs.MarketingInfo, extendedReleaseNotes.MarketingInfo));
                    var indent = 40f;
                    // Indents the marketing text by 40 on both sides, with -20 (minus half the
                    // indent) as the third value.
                    messagePageElementViewModel.Message.FontStyle = RosStylingHelper.CreateIndentedStyle(messagePageElementViewModel.Message.FontStyle, indent, indent, -indent / 2);

                    PageElementViewModel[] details = new PageElementViewModel[]
                    {
                        messagePageElementViewModel,
                        new ReceivedPageElementViewModel(null, new StringsIds(UITestIDs.FormattedDateShort,RosStylingHelper.CreateFormattedDateString(DateTime.Now)), SharedThemeManager.LightTheme.Background),
                    };
                    items.Add(new ExpandableInfoViewModel()
                    {
                        DetailsElements = details
                    });

                    items.Add(new DividerPageElementViewModel
                    {
                        BackgroundColor = SharedThemeManager.LightTheme.Background,
                        Height = 14,
                        IndentationLevel = -1
                    });
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Right ear gets its own demo text and any other side gets the general one.
        /// MarketingInfoId is left at its default, so both demo sides fall into one block in
        /// CreateRfuItems.
        /// </summary>
        private RFUReleaseNotesDataModel GetDemoReleaseNotes(Earside side) 
        {
            return new RFUReleaseNotesDataModel()
            {
                MarketingInfo = side == Earside.Right ? 
                    Resources.Strings.RFUDemoInfoAboutUpdateRight : 
                    Resources.Strings.RFUDemoInfoAboutUpdate
            };
        }

        /// <summary>
        /// One package per side of the current hearing system; a side whose data model is null
        /// yields a null entry.
        /// </summary>
        private List<RemoteFirmwareUpdateInfo> CreateDemoPackages()
        {
            var hiModel = Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem;
            var leftHi = hiModel.Left.ToInfo();
            var rightHi = hiModel.Right.ToInfo();
            var leftHiData = leftHi.ToHIDataModel();
            var rightHiData = rightHi.ToHIDataModel();

            return new List<RemoteFirmwareUpdateInfo>()
            {
                CreateDemoFirmwareUpdateModel(leftHiData),
                CreateDemoFirmwareUpdateModel(rightHiData),
            };
        }

        /// <summary>
        /// Demo packages have no update or restore data, only the instrument, the demo id and a
        /// fixed version string.
        /// </summary>
        private RemoteFirmwareUpdateInfo CreateDemoFirmwareUpdateModel(HearingInstrumentDataModel hi)
        {
            if (hi == null)
            {
                return null;
            }

            return new RemoteFirmwareUpdateInfo()
            {
                HearingInstrument = hi.ToInfo(),
                RfuId = RfuDemoId,
                FirmwareVersion = "D1C01090101",
            };
        }

        /// <summary>
        /// Unlike demo packages, simulation packages carry update and restore data, both read from
        /// the same embedded JSON resource.
        /// </summary>
        private RemoteFirmwareUpdateInfo CreateSimulationPackage(HearingInstrumentInfo hi)
        {
            if (hi == null)
            {
                return null;
            }

            return new RemoteFirmwareUpdateInfo()
            {
                HearingInstrument = hi,
                RfuId = RfuDemoId,
                FirmwareVersion = "D1C01090101",
                UpdateData = GetSimulatedRfuUpdateData(hi),
                RestoreData = GetSimulatedRfuRestoreData(hi),
            };
        }

        /// <summary>
        /// Deserialized anew from the embedded manifest resource on each call with Newtonsoft.Json;
        /// the instrument argument does not affect the result.
        /// </summary>
        private FirmwareUpdateData GetSimulatedRfuUpdateData(HearingInstrumentInfo hi)
        {
            using (var stream = new StreamReader(typeof(Resources.Strings).GetTypeInfo().Assembly.GetManifestResourceStream("Resources.L674P674C40_OK.json")))
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<FirmwareUpdateData>(stream.ReadToEnd());
            }
        }

        private FirmwareUpdateData GetSimulatedRfuRestoreData(HearingInstrumentInfo hi)
        {
            return GetSimulatedRfuUpdateData(hi);
        }

        /// <summary>
        /// Uses Add, which throws on a repeated key; CreateItemsAsync clears the dictionary first
        /// so that reloads do not collide.
        /// </summary>
        private void BuildDemoDataDictionary()
        {
            var demopackages = CreateDemoPackages();
            foreach (var model in demopackages)
            {
                dataDictionary.Add(model.HearingInstrument.HIIDAsString, model);
            }
        }

        /// <summary>
        /// In simulation mode, fills an entry per present side and returns without touching the
        /// cloud or the cache. Otherwise it reads the cloud status list and keeps only entries
        /// whose instrument id matches the current left or right instrument. For each match it
        /// fetches the package data, reports it as Accepted, then clears any cached flow so that a
        /// new one is built. ClearFlows is inside the try, so it runs only if every fetch
        /// succeeded.
        /// </summary>
        private async Task BuildDataDictionary()
        {
            try
            {
                var hisForRFU = GetHIsForRFU();
                var leftModel = hisForRFU.Item1;
                var rightModel = hisForRFU.Item2;

                List<RemoteFirmwareUpdateDataModel> rfuInformationDataModel;

                if (States.RfuInstallation.SimulateRfuInstallation)
                {
                    foreach (var hi in new[] { leftModel, rightModel })
                    {
                        if (hi != null)
                        {
                            dataDictionary[hi.HIIDAsString] = CreateSimulationPackage(hi);
                        }
                    }
                    return;
                }

                rfuInformationDataModel = await Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.RFU.GetRfuStatusAsync();


                foreach (var rfuDataModel in rfuInformationDataModel)
                {
                    var hiId = rfuDataModel.HearingInstrument.ToInfo().HIIDAsString;
                    var hi = GetMatchingHi(hiId, leftModel, rightModel);

                    if (hi != null)
                    {
                        // Only the matching side's model is passed; the other position gets null.
                        RemoteFirmwareUpdateInfo dataInfo = await Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.RFU.GetRfuDataAsync(rfuDataModel.RFUID, hi.EarSide == Earside.Right ? rightModel : null, hi.EarSide == Earside.Left ? leftModel : null);
                        dataDictionary[hiId] = dataInfo;
                        // Accepted is reported as soon as each package is fetched, before the user
                        // has chosen to install.
                        await Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.RFU.UpdateRfuStatusAsync(
                            new RemoteFirmwareUpdateDataModel
                            {
                                FirmwareVersion = dataInfo.FirmwareVersion,
                                HearingInstrument = hi.ToHIDataModel(),
                                RFUID = dataInfo.RfuId,
                                RFUType = RemotePackageDataTypeRFU.Update,
                                Status = RFUStatus.Accepted,
                            });
                        Logger.Trace("RFU id: {0}", rfuDataModel.RFUID);

                        // A version in the status entry takes precedence over the one in the
                        // fetched package data.
                        if (rfuDataModel.FirmwareVersion != null)
                        {
                            dataDictionary[hiId].FirmwareVersion = rfuDataModel.FirmwareVersion;
                        }
                    }
                }
                ClearFlows();
            }
            catch (Exception readFromCacheEx) when (readFromCacheEx is NoNetworkException || readFromCacheEx is TaskCanceledException)
            {
                // Special case if the user has not registered a RFU flow, and is without internet.
                // In this case we need to report it to the user (no way around it), but we must 
                // correctly clean out the flow, so that the user can navigate further after a restart
                // of the app. Otherwise (s)he will get stuck forever on the 'RSE' page...
                flow = ROSCacheHelper.RfuCache.Items.FirstOrDefault();

                if (flow != null)
                {
                    if (flow.InstallationAbortedFromBatteryFailure)
                    {
                        Logger.Trace("Found an aborted RFU flow, and will load its data instead of data from the cloud");
                    }
                    else
                    {
                        Logger.Trace("Found a previous RFU flow, and will load its data instead of data from the cloud");
                    }

                    // Also leaves the flow field set, so CreateItemsAsync skips CreateFlow and
                    // reuses the cached release notes.
                    dataDictionary = flow.DataDictionary;  // Re-use the previous data dictionary...
                }
                else
                {
                    dataDictionary.Clear();
                    // Rethrown so CreateItems shows the no-network dialog with retry.
                    throw;
                }

            }
            catch (Exception networkEx) when (networkEx is ServiceException || networkEx.InnerException is ServiceException)
            {
                Logger.Error(networkEx, "CloudManager.GetRfuStatusAsync ended in a service exception");
                dataDictionary.Clear();
            }
            catch (Exception cacheEx)
            {
                Logger.Error(cacheEx, "CloudManager.GetRfuStatusAsync ended in an exception");

                dataDictionary.Clear();
                throw;
            }
        }

        /// <summary>
        /// Drops both the in-memory flow and every persisted flow, so neither the offline fallback
        /// nor CreateItemsAsync can reuse them.
        /// </summary>
        private void ClearFlows()
        {
            flow = null;

            ROSCacheHelper.RfuCache.Items.Clear();
            ROSCacheHelper.RfuCache.Save();
        }

        /// <summary>
        /// Left is tested first, and null sides are skipped. An id matching neither side returns
        /// null, so status entries for other instruments are ignored.
        /// </summary>
        private HearingInstrumentInfo GetMatchingHi(string id, HearingInstrumentInfo left, HearingInstrumentInfo right)
        {
            if (left?.HIIDAsString == id) return left;
            if (right?.HIIDAsString == id) return right;
            return null;
        }

        /// <summary>
        /// Applies the same rule as GetHIsForRFU to one side: an instrument still in the
        /// Initializing state counts as absent.
        /// </summary>
        private HearingInstrumentInfo GetHI(Earside side)
        {
            var hi = side == Earside.Left ?
                    Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo.HILeft :
                    Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo.HIRight;

            if (hi != null && hi.State == HearingInstrumentState.Initializing)
            {
                return null;
            }
            return hi?.ToInfo();
        }

        /// <summary>
        /// Sends one status report per present side, left then right, awaited in turn. An exception
        /// from the left report stops the right one and reaches the caller. TargetedFirmwareVersion
        /// is sent empty.
        /// </summary>
        private async Task UpdateRfuStatus(string rfuId, RFUStatus status, RemotePackageDataTypeRFU rfuType)
        {
            var leftModel = GetHI(Earside.Left);
            var rightModel = GetHI(Earside.Right);

            if (leftModel != null)
            {
                var model = new RemoteFirmwareUpdateDataModel
                {
                    HearingInstrument = leftModel.ToHIDataModel(),
                    RFUID = rfuId,
                    RFUType = rfuType,
                    Status = status,
                    TargetedFirmwareVersion = ""
                };
                await Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.RFU.UpdateRfuStatusAsync(model);
            }

            if (rightModel != null)
            {
                var model = new RemoteFirmwareUpdateDataModel
                {
                    HearingInstrument = rightModel.ToHIDataModel(),
                    RFUID = rfuId,
                    RFUType = rfuType,
                    Status = status,
                    TargetedFirmwareVersion = ""
                };
                await Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.RFU.UpdateRfuStatusAsync(model);
            }
        }

        /// <summary>
        /// Gets the release notes.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <returns></returns>
        private async Task<RFUReleaseNotesDataModel> GetReleaseNotes(RemoteFirmwareUpdateInfo info)
        {
            if (IsInDemoMode)
            {
                return GetDemoReleaseNotes(info.HearingInstrument.EarSide);
            }
            else
            {
                if (Gandalf.ROS.RFU.States.RfuInstallation.SimulateRfuInstallation)
                {
                    var allNotes = new RFUReleaseNotesDataModel();
                    // Every simulated side gets id 1, so the simulation always shows one shared
                    // block.
                    allNotes.MarketingInfoId = 1;
                    allNotes.MarketingInfo = "Simulated release notes: Lorem ipsum dolor sit amet, consectetur adipiscing elit. Aenean mollis nisl in vulputate scelerisque. Nulla facilisi. Praesent sed tortor aliquam, placerat lectus eu, mollis libero. Sed viverra lectus velit, eu imperdiet nunc luctus ornare. Phasellus a pharetra nisi. Ut quis mi euismod, accumsan augue in, convallis massa. Maecenas orci nisi, ullamcorper eu orci non, pellentesque sollicitudin ante. Nullam ac rutrum ipsum. In interdum in ipsum ut malesuada. Phasellus at lacus elit. Etiam consectetur rutrum arcu, quis euismod ex vulputate quis.";
                    return allNotes;
                }
                else
                {
                    try
                    {
                        var extendedHIReleaseNotes = await Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.RFU.GetRFUReleaseNotesAsync(info.FirmwareVersion);

                        // Filter based either on Left or Right hearing aid identifier...
                        var hiIdToMatch = info.HearingInstrument.ToHIDataModel().HIID;
                        // The cloud answer can hold notes for several instruments; only the one
                        // whose HIID matches this package's instrument is kept.
                        var extendedReleaseNotes = extendedHIReleaseNotes.FirstOrDefault(x => x.HearingInstrument.HIID == hiIdToMatch);

                        if (extendedReleaseNotes == null)
                        {
                            extendedReleaseNotes = new RFUReleaseNotesDataModel();
                            extendedReleaseNotes.MarketingInfo = "Error: No release notes found";
                        }

                        return extendedReleaseNotes;
                    }
                    catch (Exception ex)
                    {
                        return new RFUReleaseNotesDataModel()
                        {
                            MarketingInfo = "Error: " + ex.Message
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Gets the HIS for rfu.
        /// </summary>
        /// <returns></returns>
        private Tuple<HearingInstrumentInfo, HearingInstrumentInfo> GetHIsForRFU()
        {
            HearingInstrumentInfo leftModel = null;
            HearingInstrumentInfo rightModel = null;

            if (Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo != null)
            {
                leftModel = Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo.HILeft?.ToInfo();
                rightModel = Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo.HIRight?.ToInfo();

                if (Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo.HILeft != null &&
                    Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo.HILeft.State == HearingInstrumentState.Initializing)
                {
                    leftModel = null;
                }

                if (Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo.HIRight != null &&
                    Gandalf.ROS.Common.ROSPageViewModel<PageViewModelInitArguments, RfuFlowManager, RfuFlow>.CloudManager.CurrentRegistrationInfo.HIRight.State == HearingInstrumentState.Initializing)
                {
                    rightModel = null;
                }
            }

            return new Tuple<HearingInstrumentInfo, HearingInstrumentInfo>(leftModel, rightModel);
        }

        /// <summary>
        /// Adds the side text elements.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="list">The list.</param>
        private void AddSideTextElements(Earside side, List<PageElementViewModel> list)
        {
            var text = side == Earside.Left ? new StringsIds("RFUFirmwareLeftHIBody") : new StringsIds("RFUFirmwareRightHIBody");

            list.Add(new DividerPageElementViewModel
            {
                BackgroundColor = RosStylingHelper.MessageTitleBackgroundColor,
                Height = 15,
                IndentationLevel = -1
            });

            list.Add(MessagePageElementViewModel.CreateHeaderWithText(text));
        }

        /// <summary>
        /// Shown instead of navigating when the install pre-check in CreateRfuItems failed; the OK
        /// button has no command and only dismisses.
        /// </summary>
        private void ShowRFUInstallationErrorDialog()
        {
            var okButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSNewRSRButtonOk"), null);
            DialogViewModel.ShowDialog(
                new StringsIds("CompatibilityHeader"), // Misc (old) namespace was O.K.
                new StringsIds("RFUInstallationFailedText"),
                new[] { okButton },
                uitestid: UITestIDs.DialogBoxRFUInstallationError);
        }

        /// <summary>
        /// Gets the name of the current hearing instrument for simulation
        /// </summary>
        public string CurrentHiFirmwareVersion { get; private set; }

        /// <summary>
        /// Gets the name of the new hearing instrument for simulation
        /// </summary>
        public string NewHiFirmwareVersion { get; private set; }

        /// <summary>
        /// Keyed by the instrument id string. The offline fallback can replace this object with a
        /// cached flow's dictionary, and CreateFlow shares it with the new flow, so clearing it
        /// also empties the flow's data.
        /// </summary>
        private Dictionary<string, RemoteFirmwareUpdateInfo> dataDictionary = new Dictionary<string, RemoteFirmwareUpdateInfo>();
    }
}
