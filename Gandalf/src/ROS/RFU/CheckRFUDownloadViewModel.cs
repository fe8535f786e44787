/*
 * Shows whether the remote firmware update (RFU) packages waiting in the cloud for the registered
 * hearing instruments have a valid certificate and valid package data. Each time the view appears,
 * InitializeData fetches the RFU status list and pairs each entry with the registered left or
 * right instrument by HI ID. It then downloads that package and writes the results of the two
 * checks on its PRFU payload into four bindable string properties. In demo mode, fixed demo text
 * is shown instead. If any step throws, the error is logged and all four properties show an error
 * message. GetHIsForRFU supplies the registered instruments, and GetMatchingHi picks one of them
 * by ID.
 */
using HearingInstrumentInfo = CyveZo.App.Cloud.HearingInstrumentInfo;
using CyveZo.App.Cloud;
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.XPlatform.CloudAgentMobile;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.CommonDataFormatAPI;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Gandalf.Classes;
using CyveZo.XPlatform.Helpers;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gandalf.ROS.RFU;

public class CheckRFUDownloadViewModel : MvxViewModel
{
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<CheckRFUDownloadViewModel>();

    private readonly IMvxNavigationService _navigationService;

    private string _rightRFUCertValid;
    private string _rightRFUPackageValid;
    private string _leftRFUPackageValid;
    private string _leftRFUCertValid;
    public IMvxAsyncCommand CloseCommand { get; }

    /// <summary>
    /// Static, so every instance reads the same value; each constructor overwrites it with the IoC
    /// singleton, which InitializeData and GetHIsForRFU read.
    /// </summary>
    protected static ICloudManager CloudManager { get; private set; }

    #region Constructor

    public CheckRFUDownloadViewModel(IMvxNavigationService navigationService)
    {
        _navigationService = navigationService;
        // Closing goes through the navigation service with this instance, so the view model is
        // removed from the navigation stack rather than hidden.
        CloseCommand = new MvxAsyncCommand(DoCloseCommand);
        CloudManager = Mvx.IoCProvider.GetSingleton<ICloudManager>();
    }

    private Task DoCloseCommand()
    {
        return _navigationService.Close(this);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// InitializeData is async void, so this returns before the download finishes; the properties
    /// are filled later and reach the view through SetProperty change notifications. Data is
    /// reloaded on every appearance.
    /// </summary>
    public override void ViewAppearing()
    {
        base.ViewAppearing();
        InitializeData();
    }

    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Strings rather than bools, so one property can hold "True"/"False" from bool.ToString(), the
    /// demo text or the exception text; each stays null until something sets it.
    /// </summary>
    public string Right_RFUCertValid
    {
        get => _rightRFUCertValid;
        set => SetProperty(ref _rightRFUCertValid, value);
    }

    public string Right_RFUPackageValid
    {
        get => _rightRFUPackageValid;
        set => SetProperty(ref _rightRFUPackageValid, value);
    }

    public string Left_RFUPackageValid
    {
        get => _leftRFUPackageValid;
        set => SetProperty(ref _leftRFUPackageValid, value);
    }

    public string Left_RFUCertValid
    {
        get => _leftRFUCertValid;
        set => SetProperty(ref _leftRFUCertValid, value);
    }


    #endregion

    private void DemoMode()
    {
        Left_RFUCertValid = "True (Demo)";
        Left_RFUPackageValid = "True (Demo)";
        Right_RFUCertValid = "True (Demo)";
        Right_RFUPackageValid = "True (Demo)";
    }

    /// <summary>
    /// Overwrites all four properties, including a side that was already filled before the
    /// exception.
    /// </summary>
    private void ExceptioMessage()
    {
        Left_RFUCertValid = "Exception thrown, please check logs";
        Left_RFUPackageValid = "Exception thrown, please check logs";
        Right_RFUCertValid = "Exception thrown, please check logs";
        Right_RFUPackageValid = "Exception thrown, please check logs";
    }

    private async void InitializeData()
    {
        try
        {
            // The demo flag only decides what is shown; GetRfuStatusAsync below is still awaited
            // in demo mode, so a failure there ends in ExceptioMessage even for a demo.
            bool isInDemoMode = DemoModeHelper.IsInDemoMode;

            List<RemoteFirmwareUpdateDataModel> rFUStatus = await CloudManager.RFU.GetRfuStatusAsync();
            Tuple<HearingInstrumentInfo, HearingInstrumentInfo> HIInfoTuple = GetHIsForRFU();
            HearingInstrumentInfo leftModel = HIInfoTuple.Item1;
            HearingInstrumentInfo rightModel = HIInfoTuple.Item2;

            // If not in demo mode and the status is null, neither branch writes anything, so the
            // properties keep their earlier values.
            if (!isInDemoMode && rFUStatus != null)
            {
                foreach (RemoteFirmwareUpdateDataModel updateDataModel in rFUStatus)
                {
                    // The entry's HI ID string is the only key used to find the registered
                    // instrument it belongs to.
                    string hIIDAsString = updateDataModel.HearingInstrument.ToInfo().HIIDAsString;
                    HearingInstrumentInfo matchingHi = GetMatchingHi(hIIDAsString, leftModel, rightModel);

                    // The case is chosen by the ear side stored in the cloud entry, not by the
                    // side of matchingHi; entries with any other ear side are skipped.
                    switch (updateDataModel.HearingInstrument.EarSide)
                    {
                        case CyveZo.XPlatform.Common.EarSide.Left:
                            // Only the matched side's model is passed: a left match sends the left
                            // model, a right match sends the right one, so one of the two arguments
                            // is always null. A null matchingHi throws
                            // here.
                            RemoteFirmwareUpdateDataModel leftFirmwareUpdateDataModel = await CloudAgent.DownloadRFUAsync(
                                updateDataModel.RFUID,
                                matchingHi.EarSide == Earside.Right ? rightModel.ToHIDataModel() :
                                    null, matchingHi.EarSide == Earside.Left ? leftModel.ToHIDataModel() : null);

                            RemoteFirmwareUpdatePackage leftPackage = new RemoteFirmwareUpdatePackage();
                            leftPackage.DeSerializeData(leftFirmwareUpdateDataModel.PackageData);


                            // Only PRFU items are checked. If a package has several, the last one
                            // wins; if it has none, the left properties keep their previous
                            // values.
                            foreach (RemoteFirmwareUpdatePackageData item in leftPackage.PackageContents)
                            {
                                if (item.RfuType == RemotePackageDataTypeRFU.PRFU)
                                {
                                    // The payload is deserialized into FirmwareUpdatePackageData,
                                    // and its two checks each return a bool shown as "True" or
                                    // "False".
                                    FirmwareUpdatePackageData pp = Serializer.Deserialize<FirmwareUpdatePackageData>(item.PayLoadContent);
                                    Left_RFUCertValid = pp.IsPackageCertificateValid().ToString();
                                    Left_RFUPackageValid = pp.IsRFUPackageDataValid().ToString();
                                }
                            }

                            break;
                        case CyveZo.XPlatform.Common.EarSide.Right:
                            // Same steps as the left case, but the results go into the Right_
                            // properties.
                            RemoteFirmwareUpdateDataModel rightFirmwareUpdateDataModel = await CloudAgent.DownloadRFUAsync(
                                updateDataModel.RFUID,
                                matchingHi.EarSide == Earside.Right ? rightModel.ToHIDataModel() :
                                    null, matchingHi.EarSide == Earside.Left ? leftModel.ToHIDataModel() : null);
                            RemoteFirmwareUpdatePackage rightPackage = new RemoteFirmwareUpdatePackage();
                            rightPackage.DeSerializeData(rightFirmwareUpdateDataModel.PackageData);

                            foreach (RemoteFirmwareUpdatePackageData item in rightPackage.PackageContents)
                            {
                                if (item.RfuType == RemotePackageDataTypeRFU.PRFU)
                                {
                                    FirmwareUpdatePackageData pp = Serializer.Deserialize<FirmwareUpdatePackageData>(item.PayLoadContent);
                                    Right_RFUCertValid = pp.IsPackageCertificateValid().ToString();
                                    Right_RFUPackageValid = pp.IsRFUPackageDataValid().ToString();
                                }
                            }
                            break;
                    }
                    
                }
            }
            else
            {
                if (isInDemoMode)
                {
                    DemoMode();
                }
            }
        }
        catch (Exception e)
        {
            // Reached by any failure from the status call, the download, deserialization or a null
            // matchingHi; the log holds this instance's ToString and the full exception.
            Logger.Error($"Exception in {this}: {e}");
            ExceptioMessage();
        }
    }

    /// <summary>
    /// Left is checked before right, and null instruments are passed over by the null-conditional
    /// access. For example, an id equal only to the right instrument's HIIDAsString returns right,
    /// and an id matching neither returns null.
    /// </summary>
    private HearingInstrumentInfo GetMatchingHi(string id, HearingInstrumentInfo left, HearingInstrumentInfo right)
    {
        if (left?.HIIDAsString == id)
        {
            return left;
        }

        if (right?.HIIDAsString == id)
        {
            return right;
        }

        return null;
    }

    /// <summary>
    /// Item1 is left and Item2 is right. Each is null when there is no registration, when that side
    /// is not registered, or when its state is Unknown.
    /// </summary>
    private Tuple<HearingInstrumentInfo, HearingInstrumentInfo> GetHIsForRFU()
    {
        HearingInstrumentInfo leftModel = null;
        HearingInstrumentInfo rightModel = null;
        if (CloudManager.CurrentRegistrationInfo != null)
        {
            leftModel = CloudManager.CurrentRegistrationInfo.HILeft?.ToInfo();
            rightModel = CloudManager.CurrentRegistrationInfo.HIRight?.ToInfo();

            // The property pattern matches only a non-null HILeft whose State is Unknown, so such
            // an instrument is treated like a missing one.
            if (CloudManager.CurrentRegistrationInfo.HILeft is { State: HearingInstrumentState.Unknown })
            {
                leftModel = null;
            }

            if (CloudManager.CurrentRegistrationInfo.HIRight is { State: HearingInstrumentState.Unknown })
            {
                rightModel = null;
            }
        }

        return new Tuple<HearingInstrumentInfo, HearingInstrumentInfo>(leftModel, rightModel);
    }
}
