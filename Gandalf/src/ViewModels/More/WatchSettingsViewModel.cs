/*
 * Shows three watch setting switches for crown adjustment, haptic feedback and sound enhancer,
 * each stored as a boolean user setting. CreateItems reads each setting, stores a default when it
 * is missing (true, false and false), builds a labelled switch per setting and subscribes to its
 * changes so every toggle is written straight back. The returned page lists a divider, then each
 * switch followed by its description footer. The persistence manager is fetched synchronously in
 * the constructor, which CreateItems relies on.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Gandalf.ViewModels.Common;
using Gandalf.Classes;
using Gandalf.Views.Theming;
using MvvmCross.Navigation;
using Persistence;
using CyveZo.App.Common;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ViewModels.More
{
    public class WatchSettingsViewModel : PageViewModelBase
    {
        private IPersistenceManager persistenceManager;

        /// <summary>
        /// The page base reads its elements from PageElements.
        /// </summary>
        protected override ObservableCollection<PageElementViewModel> Elements => PageElements;

        public WatchSettingsViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            // Wait blocks the calling thread until the singleton is resolved; a failure in that
            // task surfaces as an AggregateException here.
            Task<IPersistenceManager> persistenceMngrTask = Singleton.Get<IPersistenceManager>();
            persistenceMngrTask.Wait();
            this.persistenceManager = persistenceMngrTask.Result;

            this.Title = CreateTitle(new StringsIds("WatchHeaderTitle"));
            // This page shows no footer view.
            Footer.ShowView = false;
        }

        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            // crown/scroll adjustment setting 
            var crownScrollAdjustment = persistenceManager.GetUserSettingAsBoolNullable("crown_adjustment_preference");

            //// assign a sensible default if do not already exist
            if (crownScrollAdjustment == null)
            {
                // The default is also written back, so later reads find a stored value instead of
                // null.
                crownScrollAdjustment = true;
                persistenceManager.SetUserSetting("crown_adjustment_preference", true);
            }

            // haptic feedback setting 
            var hapticFeedback = persistenceManager.GetUserSettingAsBoolNullable("haptic_feedback_preference");

            //// assign a sensible default if do not already exist
            if (hapticFeedback == null)
            {
                hapticFeedback = false;
                persistenceManager.SetUserSetting("haptic_feedback_preference", false);
            }

            // sound enhancer setting
            var soundEnhancer = persistenceManager.GetUserSettingAsBoolNullable("sound_enhancer_preference");

            //// assign a sensible default if do not already exist
            if (soundEnhancer == null)
            {
                soundEnhancer = false;
                persistenceManager.SetUserSetting("sound_enhancer_preference", false);
            }

            // By this point each value has been set, so the null branches of the conditionals
            // below are not taken and the stored or default value is used.
            LabelAndSwitchViewModel crownAdjustmentElem = LabelAndSwitchViewModel.CreateLabelAndSwitchViewModel(
                    new StringsIds("WatchSettingCrownAdjustmentHeader"),
                    SharedThemeManager.LightTheme.Background,
                    crownScrollAdjustment == null ? true : crownScrollAdjustment.Value);

            LabelAndSwitchViewModel hapticElem = LabelAndSwitchViewModel.CreateLabelAndSwitchViewModel(
                    new StringsIds("WatchSettingHapticFeedbackHeader"),
                    SharedThemeManager.LightTheme.Background,
                    hapticFeedback == null ? false : hapticFeedback.Value);

            LabelAndSwitchViewModel soundEnhancerElem = LabelAndSwitchViewModel.CreateLabelAndSwitchViewModel(
                    new StringsIds("WatchSettingSoundEnhancerHeader"),
                    SharedThemeManager.LightTheme.Background,
                    soundEnhancer == null ? false : soundEnhancer.Value);

            ((System.ComponentModel.INotifyPropertyChanged)crownAdjustmentElem.SwitchViewModel).PropertyChanged += (sender, e) =>
            {
                // The handler reacts only to SelectedValue changes; the lambda is only inspected
                // for the property name, so the null check is what guards reading
                // switchVM.SelectedValue.
                SwitchViewModel switchVM = sender as SwitchViewModel;
                if (e.PropertyName == PropertyUtility.GetPropertyName(() => switchVM.SelectedValue) && switchVM != null)
                {
                    // Each toggle writes the new value at once, with no batching or confirmation.
                    persistenceManager.SetUserSetting("crown_adjustment_preference", switchVM.SelectedValue);
                }
            };

            ((System.ComponentModel.INotifyPropertyChanged)hapticElem.SwitchViewModel).PropertyChanged += (sender, e) =>
            {
                SwitchViewModel switchVM = sender as SwitchViewModel;
                if (e.PropertyName == PropertyUtility.GetPropertyName(() => switchVM.SelectedValue) && switchVM != null)
                {
                    persistenceManager.SetUserSetting("haptic_feedback_preference", switchVM.SelectedValue);
                }
            };

            ((System.ComponentModel.INotifyPropertyChanged)soundEnhancerElem.SwitchViewModel).PropertyChanged += (sender, e) =>
            {
                SwitchViewModel switchVM = sender as SwitchViewModel;
                if (e.PropertyName == PropertyUtility.GetPropertyName(() => switchVM.SelectedValue) && switchVM != null)
                {
                    persistenceManager.SetUserSetting("sound_enhancer_preference", switchVM.SelectedValue);
                }
            };

            // No real asynchronous work happens; the array is wrapped in an already completed
            // task.
            return await Task.FromResult<PageElementViewModel[]>(new PageElementViewModel[]
            {
                new DividerPageElementViewModel
                {
                    Height = 44.0f,
                    IndentationLevel = -1.0f,
                    BackgroundColor = SharedThemeManager.LightTheme.Background3
                },
                crownAdjustmentElem,
                FooterMessageViewModel.CreateFooterMessageWithText(new StringsIds("WatchSettingCrownAdjustmentDescription")),
                hapticElem,
                FooterMessageViewModel.CreateFooterMessageWithText(new StringsIds("WatchSettingHapticFeedbackDescription")),
                soundEnhancerElem,
                FooterMessageViewModel.CreateFooterMessageWithText(new StringsIds("WatchSettingSoundEnhancerDescription"))
            });
        }
    }
}
