/*
 * Builds the list of hearing aid type options shown to the user, where each item carries its own
 * command, and forwards a tapped item to that item's command. Initialize fills Items in display
 * order: rechargeable behind-the-ear, then in-the-ear when the brand allows it, then replaceable.
 * It then creates InstrumentTypeSelectedCommand, which runs the tapped item's command. Each of the
 * three case methods raises the type-selected navigation event with its own type, and all three
 * share the _didSelect flag, so only the first selection on this instance is reported. The primary
 * and secondary actions are hidden, so a choice is made by tapping a list item.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using static Gandalf.Brands.CommonCheckerJSON;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels
{
    /// <summary>
    /// Lets the user choose the hearing aid type, which decides the restart steps shown later.
    /// </summary>
    public class PairingFlowSelectHearingInstrumentTypeViewModel : BasePairingFlowViewModel
    {
        /// <summary>
        /// Guards against a second selection, such as a double tap, raising the navigation event
        /// twice; it is never reset on this instance.
        /// </summary>
        private bool _didSelect;

        /// <summary>
        /// Null until Initialize runs, and it is then kept in the order the items are added, which
        /// is the order they are displayed.
        /// </summary>
        public List<ItemsViewCellModel> Items { get; private set; }

        /// <summary>
        /// Also null until the end of Initialize; it is created only after Items is complete.
        /// </summary>
        public MvxAsyncCommand<ItemsViewCellModel> InstrumentTypeSelectedCommand { get; set; }


        public PairingFlowSelectHearingInstrumentTypeViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService, pairingFlowManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            Title.Text = new StringsIds("GCWelcomeIOSVideoTitle");

            PrimaryActionVisible = false;
            SecondaryActionVisible = false;

            Items = new List<ItemsViewCellModel>();

            // The title text is empty, so the description alone names the option.
            Items.Add(new ItemsViewCellModel
            {
                ImagePath = "rechargeables",
                Title = new LabelViewModel
                {
                    Text = new StringsIds(null, string.Empty),
                },
                Description = new LabelViewModel
                {
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText,
                    Text = new StringsIds("PairSelectHearingAidsRechargeable"),
                },
                Command = new MvxAsyncCommand(RechargeableBehindTheEarCase),
            });

            // The in-the-ear option appears only when the brand's restart guide covers it, so the
            // list holds either two or three items.
            if (CommonBrandData.RestartGuideIncludesInTheEarHearingAids)
            {
                Items.Add(new ItemsViewCellModel
                {
                    ImagePath = "rechargeables_cic",
                    Title = new LabelViewModel
                    {
                        Text = new StringsIds(null, string.Empty),
                    },
                    Description = new LabelViewModel
                    {
                        FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText,
                        Text = new StringsIds("PairSelectHearingAidsCustoms")
                    },
                    Command = new MvxAsyncCommand(RechargeableInTheEarCase),
                });
            }

            Items.Add(new ItemsViewCellModel
            {
                ImagePath = "replaceable",
                Title = new LabelViewModel
                {
                    Text = new StringsIds(null, string.Empty),
                },
                Description = new LabelViewModel
                {
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText,
                    Text = new StringsIds("PairSelectHearingAidsReplaceable")
                },
                Command = new MvxAsyncCommand(ReplaceableBatteriesCase),
            });

            // Runs whichever case method the tapped item was built with, so adding an option only
            // needs a new item and case method.
            InstrumentTypeSelectedCommand = new MvxAsyncCommand<ItemsViewCellModel>(DoInstrumentTypeSelectedCommand);
        }

        private Task DoInstrumentTypeSelectedCommand(ItemsViewCellModel instrumentType)
        {
            // A null task is returned for a null item, so callers must not await the result
            // unchecked.
            if (instrumentType == null) return null;

            // An item with no command also produces a null task instead of an exception.
            return instrumentType.Command?.ExecuteAsync();
        }

        private Task RechargeableBehindTheEarCase()
        {
            // Because the flag is shared, a selection here also blocks the other two options, not
            // just a repeat of this one.
            if (!_didSelect)
            {
                _didSelect = true;

                // The chosen type is what the second restart screen later reads to pick its
                // animation and steps.
                PairingFlowManager.FlowNavigationEvents.RaiseUserDidSelectHearingInstrumentType(PairingFlowHearingInstrumentType.RechargeableBehindTheEar);
            }

            // The work is synchronous, so a completed task is returned to satisfy the async
            // command.
            return Task.CompletedTask;
        }

        private Task RechargeableInTheEarCase()
        {
            if (!_didSelect)
            {
                _didSelect = true;

                PairingFlowManager.FlowNavigationEvents.RaiseUserDidSelectHearingInstrumentType(PairingFlowHearingInstrumentType.RechargeableInTheEar);
            }

            return Task.CompletedTask;
        }

        private Task ReplaceableBatteriesCase()
        {
            if (!_didSelect)
            {
                _didSelect = true;

                PairingFlowManager.FlowNavigationEvents.RaiseUserDidSelectHearingInstrumentType(PairingFlowHearingInstrumentType.Replaceable);
            }

            return Task.CompletedTask;
        }
    }
}
