/*
 * Wraps an RFXInfo record as a list item, copying its title, received date and type into
 * properties and deriving status text from the record's RFT or RFU status. RFTStatus writes
 * through to the record and refreshes the status text, while IsNew and IsClosed read the record
 * live. Replace lets a freshly built item inherit the details and new flag of the item it
 * supersedes. The details command navigates to RFTDetailsViewModel, keyed by the record's RFT id.
 */
using System;
using System.Collections.Generic;
using Gandalf.Classes;
using CyveZo.App.Cloud;

namespace Gandalf.ROS.Common;

public partial class HIUpdateItemViewModel : ROSUpdateListItemViewModelBase, ICacheItem, IReplacementHandler<HIUpdateItemViewModel>
{
    /// <summary>
    /// Chains to the parameterless constructor first. ItemType keeps its default for any Type other
    /// than RFT or RFU.
    /// </summary>
    public HIUpdateItemViewModel(RFXInfo info) : this()
    {
        RFXInfo = info;
        TitleText = info.GetLocalizedTitleText().Text;
        UpdateStatusText(info);
        ReceivedDate = info.ReceivedDate;

        if (info.Type == RFXType.RFT)
        {
            ItemType = HIUpdateItemType.RFT;
        }
        else if (info.Type == RFXType.RFU)
        {
            ItemType = HIUpdateItemType.RFU;
        }
    }

    public RFXInfo RFXInfo { get; set; }

    public string IconName { get; set; }

    public PelnoDor IconColor { get; set; }

    public DateTimeOffset ReceivedDate { get; set; }

    public string TitleText { get; set; }

    private string statusText;

    public string StatusText
    {
        get => statusText;
        set
        {
            statusText = value;
            RaisePropertyChanged(() => StatusText);
        }
    }
    public HIUpdateItemType ItemType { get; set; }

    public string ReceivedDateText => RosStylingHelper.CreateFormattedDateString(ReceivedDate);

    /// <summary>
    /// An item counts as new only while the record is flagged new and the item is not closed. The
    /// setter writes straight to the record, so reading back true after setting true can still give
    /// false for a closed item.
    /// </summary>
    new public bool IsNew { get => RFXInfo.IsNew && !IsClosed; set => RFXInfo.IsNew = value; }

    public RFXDataInfo DetailsInfo { get; set; }

    public RFTStatus RFTStatus
    {
        get => RFXInfo.RFTStatus;
        set
        {
            RFXInfo.RFTStatus = value;
            RaisePropertyChanged(() => RFTStatus);
            UpdateStatusText(RFXInfo);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsClosed
    {
        get
        {
            if (RFXInfo.Type == RFXType.RFT)
            {
                // Closed is decided by membership in the closed-status list for the record's type;
                // types other than RFT and RFU are never closed.
                return closedRftStatusList.Contains(RFXInfo.RFTStatus);
            }

            if (RFXInfo.Type == RFXType.RFU)
            {
                return closedRfuStatusList.Contains(RFXInfo.RFUStatus);
            }

            return false;
        }
    }

    private List<RFTStatus> closedRftStatusList;
    private List<RFUStatus> closedRfuStatusList;

    /// <summary>
    /// Only the RFT branch sets IconName; for other types the icon name keeps its earlier value.
    /// </summary>
    private void UpdateStatusText(RFXInfo info)
    {
        if (info.Type == RFXType.RFT)
        {
            StatusText = info.RFTStatus.ToLocalizedString().Text;
            IconName = "card_allaround_xs";
        }
        else
        {
            StatusText = info.RFUStatus.ToLocalizedString().Text;
        }
    }

    private readonly MvvmCross.Navigation.IMvxNavigationService _navigationService;

    protected override MvvmCross.Commands.MvxCommand CreateShowDetailsCommand()
    {
        return new MvvmCross.Commands.MvxCommand(async () =>
        {
            await _navigationService.Navigate<RFTDetailsViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments { RfxId = RFXInfo.RFTID });
        });
    }

    public HIUpdateItemViewModel Replace(HIUpdateItemViewModel replacement)
    {
        if (replacement != null)
        {
            replacement.DetailsInfo = DetailsInfo;
            // This goes through IsNew's getter, so a closed old item hands false to the
            // replacement.
            replacement.IsNew = IsNew;
        }

        return replacement;
    }
}
