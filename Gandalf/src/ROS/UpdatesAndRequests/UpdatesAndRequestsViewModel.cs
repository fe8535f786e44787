/*
 * Builds and refreshes a page that lists RFT updates and RSR requests, split into an open view and
 * a closed view. CreateItems runs CreateItemsAsync under a 30-second limit. That method checks the
 * hearing system connection, refreshes the RFT cache from the cloud, synchronises RSR counts and
 * returns the sorted elements. A failure becomes a dialog, a no-data element or cloud-unavailable
 * elements, and it sets CreateItemsFailed, which then blocks UpdateItems. Changing
 * ActiveItemFilter raises an event and rebuilds the list from the caches without network calls.
 * GetSortedItems is shared by list building and GetBadgeCount, so both also prune RsrRequestCache.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Accessory;
using CyveZo.App.Cloud;
using HearingInstrumentInfo = CyveZo.App.Cloud.HearingInstrumentInfo;
using CyveZo.App.Common;
using CyveZo.App.Common.ErrorHandling;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.CloudCommonData.LOLO;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using CyveZo.App.Tracking.Gandalf.Events;
using RemoteOptimizationService = CyveZo.XPlatform.CloudCommonData.LOLO.RemoteOptimizationService;

namespace Gandalf.ROS.UpdatesAndRequests
{
	public class UpdatesAndRequestsViewModel : RfxPageViewModel<PageViewModelInitArguments>
	{
		private static readonly ILogger logger = LogProvider.LogManager.GetLogger<UpdatesAndRequestsViewModel>();
		private readonly IMvxNavigationService _navigationService;

		public event EventHandler ActiveItemFilterChanged;

		public event EventHandler CountsChanged;

		/// <summary>
		/// Rebuilds the list from the caches only. Passing false leaves the notification counts and
		/// CountsChanged untouched.
		/// </summary>
		private void OnActiveItemFilterChanged()
		{
			ActiveItemFilterChanged.Raise(this);
			UpdateItems(false);
		}

		/// <summary>
		/// IsClosed selects RFT and RSR view models by their closed state. RsrStates selects which
		/// RsrRequestCache flow states are shown.
		/// </summary>
		public class ItemFilter
		{
			public static ItemFilter OpenFilter;
			public static ItemFilter ClosedFilter;

			public bool IsClosed;

			public RsrFlowState[] RsrStates;

			private ItemFilter()
			{
			}

			static ItemFilter()
			{
				// The open view accepts requests that were sent or that failed, and the closed
				// view accepts only closed ones.
				OpenFilter = new ItemFilter
				{
					IsClosed = false,
					RsrStates = [RsrFlowState.Sent, RsrFlowState.Failed]
				};

				ClosedFilter = new ItemFilter
				{
					IsClosed = true,
					RsrStates = [RsrFlowState.Closed]
				};
			}
		}

		private ItemFilter activeItemFilter = ItemFilter.OpenFilter;

		public UpdatesAndRequestsViewModel(IMvxNavigationService navigationService) : base(navigationService)
		{
			_navigationService = navigationService;

			// Let the RFX flow controller know about this view.
			RfxFlowManager.RfxListViewModel = this;

			// While the loading element sits first in Elements, UpdateItems ignores calls until
			// real items replace it.
			ShowLoadingElements();
			WizardStatusViewModel.ShowView = false;
			Title = CreateTitle(new StringsIds("RemoteOptimizationRFXListTitle"));
			Tracker.NavigationEvent().NavigatedTo(ViewType.UpdatesAndRequestsList);

			ShrinkDeletButtonsCommand = new MvxCommand(ShrinkDeleteButtons);
		}

		protected override void SetAutomaticTitle()
		{
			// Prevent the automatic title from being used.
		}

		/// <summary>
		/// Never returns null, because a failed fetch falls back to the no-data element.
		/// CreateItemsFailed is reset first, so a later successful load re-enables UpdateItems.
		/// </summary>
		protected override async Task<PageElementViewModel[]> CreateItems()
		{
			PageElementViewModel[] items = null;
			CreateItemsFailed = false;
			try
			{
				var cts = new CancellationTokenSource();
				// The token given to CreateItemsAsync comes from cts, which is also handed to the
				// helper together with the 30-second limit. CreateItemsAsync checks the token
				// between its cloud steps.
				items = await CancellationAndTimeoutHelper.Run(CreateItemsAsync(cts.Token), TimeSpan.FromSeconds(30.0), cts);
			}
			catch (Exception ex) when (ex is NoNetworkException or WebException or HttpRequestException)
			{
				IsDisplayingDialog = true;
				DialogViewModel.ShowDialog(new StringsIds("ROSExceptionAlertTitleNoNetwork"), new StringsIds("ROSExceptionAlertMessageNoNetwork"), float.NaN, DialogPlacement.NotSet, null, false,
					CreateDefaultDialogCompletionHandler(), uitestid: UITestIDs.DialogBoxNetworkIssue);
			}
			catch (ROSUnavailableException)
			{
				CreateItemsFailed = true;
				return RosStylingHelper.CreateCloudUnavailableElements().ToArray();
			}
			catch (Exception ex)
			{
				IsDisplayingDialog = true;
				DialogViewModel.ShowDialog(new StringsIds("CloudManagerExceptionTitleGetListItems"), new StringsIds("ROSExceptionAlertMessageRetrieveData"), float.NaN, DialogPlacement.NotSet, null, false,
					CreateDefaultDialogCompletionHandler(), uitestid: UITestIDs.DialogBoxNetworkIssue);

				(await Singleton.Get<LogManager>()).LogError(ex, MessageLevel.Error, LogSource.Ros, "Failed to get the list of RSRs from the cloud");
			}

			if (items == null)
			{
				CreateItemsFailed = true;
			}

			return items ?? GetNoDataElements();
		}

		private async Task<PageElementViewModel[]> CreateItemsAsync(CancellationToken cancelToken)
		{
			logger.Trace("CreateItemsAsync entered");
			// Only a hearing system that reports not fully connected stops the load. With no
			// current hearing system the comparison is null rather than false, so loading
			// continues.
			if ((await Singleton.Get<IHearingModel>()).CurrentHearingSystem?.HearingSystemFullyConnected() == false)
			{
				logger.Trace("CreateItemsAsync had no connected HIs");

				// Show alert	
				IsDisplayingDialog = true;
				DialogViewModel.ShowDialog(new StringsIds("ROSUpdatesAndRequestsAlertTitleNoConnectedHIs"), new StringsIds("ROSUpdatesAndRequestsAlertMessageNoConnectedHIs"), float.NaN, DialogPlacement.NotSet, null, false,
					CreateDefaultDialogCompletionHandler(), uitestid: UITestIDs.DialogBoxHiNotConnected);
				{
					// This path returns a non-null array, so CreateItems leaves CreateItemsFailed
					// false and later UpdateItems calls are not blocked by it.
					return GetNoDataElements();
				}
			}

			logger.Trace("CreateItemsAsync will get RFT and RSR data");

			// In demo mode the cloud is skipped and the list is built from the caches as they
			// stand.
			if (!IsInDemoMode)
			{
				// The finally block resets IsUsingNetwork on success, on an exception and on
				// cancellation.
				IsUsingNetwork = true;
				try
				{
					var cm = await Singleton.Get<ICloudManager>();
					if (!await cm.Register.IsRemoteOptimizationServiceAvailableAsync())
					{
						// CreateItems catches this and shows the cloud-unavailable elements.
						throw new ROSUnavailableException();
					}

					var rftData = await cm.RFT.GetRFTDataItemsAsync();
					logger.Trace("CreateItemsAsync rftData from cloud " + rftData.Count);

					cancelToken.ThrowIfCancellationRequested();

					// RFT items are removed when the cloud responds that they're gone.  However, the
					// cloud only responds with active RFTs, so deleted RFTs in the cache need to be removed manually.
					foreach (var rft in RftCache.Items.Where(x => x.RFTStatus == RFTStatus.Invalid).ToArray())
					{
						// An invalid cached RFT whose ID is absent from the cloud data is dropped.
						// ToArray on the query above allows removal while looping.
						if (!rftData.Any(x => x.RFTID == rft.RFXInfo.RFTID))
						{
							logger.Trace("Removing RFT with id {0}, it has been removed in the cloud", rft.RFXInfo.RFTID);
							RftCache.Items.Remove(rft);
						}
					}

					// The cloud items are merged into the cache and saved, so the list and badge
					// counts read the fresh state.
					RftCache.Update(rftData.Select(x => new HIUpdateItemViewModel(x)));
					RftCache.Save();

					cancelToken.ThrowIfCancellationRequested();

					// Synchronize RSR activity with cloud
					await ROSCacheHelper.SynchronizeRsrCount();
					// The list is built after the RSR sync so that it reflects the sync.
					// CountsChanged then tells listeners to re-read the badge counts.
					var result = GetSortedItems(ActiveItemFilter);
					ROSCacheHelper.UpdateNotificationsCount();
					this.CountsChanged.Raise(this);
					return result;
				}
				finally
				{
					IsUsingNetwork = false;
				}
			}

			// If we're in demo mode
			return GetSortedItems(ActiveItemFilter);
		}

		/// <summary>
		/// Used when loading fails or no hearing system is connected. The result holds a single
		/// element that matches the active filter.
		/// </summary>
		private PageElementViewModel[] GetNoDataElements()
		{
			var result = new List<PageElementViewModel>();
			AddNoDataElement(ActiveItemFilter, result);

			return result.ToArray();
		}

		/// <summary>
		/// The RFT cards come first, then the requests section. An empty result gets the no-data
		/// element. A non-empty result clears RsrFlowManager.RsrRequestFromEmptyRootViewModel.
		/// </summary>
		private PageElementViewModel[] GetSortedItems(ItemFilter filter)
		{
			var result = new List<PageElementViewModel>();

			AddRftItems(filter, result);
			
			AddRsrItems(filter, result);

			if (result.Count < 1)
			{
				AddNoDataElement(filter, result);
			}
			else
			{
				RsrFlowManager.RsrRequestFromEmptyRootViewModel = null;
			}

			return result.ToArray();
		}
		
		private void AddNoDataElement(ItemFilter filter, List<PageElementViewModel> result, bool? areHisConnected = null)
		{
			// When no value is passed, the connection state is read by blocking on the hearing
			// model task. A missing hearing system counts as not connected.
			areHisConnected ??= Singleton.Get<IHearingModel>().Result.CurrentHearingSystem?.HearingSystemFullyConnected() ?? false;

			var type = filter.IsClosed ? NoUpdatesType.Closed : NoUpdatesType.NoUpdates;
			result.Add(new NoUpdatesOrRequestsPageElementViewModel(this, _navigationService, type, areHisConnected.Value));
		}

		private void AddRftItems(ItemFilter filter, List<PageElementViewModel> result)
		{
			// Each matching RFT gets its own settings header ahead of its card.
			foreach (var update in RftCache.ActiveItems.Where(x => x.IsClosed == filter.IsClosed))
			{
				RosStylingHelper.AddHeader(result, new StringsIds("RemoteOptimizationRFXCaptionSettings"));
				result.Add(new UpdateAndRequestPageElementViewModel(update.RFXInfo, update.IsNew));
			}

			// Rollback and dispenser cards appear only in the open view.
			if (!filter.IsClosed)
			{
				if (IsInDemoMode)
				{
					// Demo mode uses the first rollback info and prefers its rollback package over
					// its dispenser package.
					var rollBackInfo = RftCache.RollbackInfos.FirstOrDefault();
					if (rollBackInfo.RollbackPackage != null)
					{
						result.Add(
							new UpdateAndRequestPageElementViewModel(rollBackInfo.RollbackPackage, rollBackInfo.RftId,
								StateDataManager, this));
					}
					else if (rollBackInfo.DispenserPackage != null)
					{
						result.Add(new UpdateAndRequestPageElementViewModel(rollBackInfo.DispenserPackage,
							rollBackInfo.RftId, StateDataManager, this));
					}
				}
				else
				{
					// Outside demo mode, the loop walks every registered hearing instrument. A
					// null registration yields none.
					foreach (var hiDetails in CloudManager.CurrentRegistrationInfo?.HearingInstrumentInfos ??
					                          Enumerable.Empty<HearingInstrumentInfo>())
					{
						var rollbackInfo = RftCache[hiDetails.HIIDAsString];
						if (rollbackInfo is { LastFittedId: not null })
						{
							// A card is offered only when the cached last-fitted ID equals the
							// instrument's and no package has been applied yet. The rollback
							// package wins over the dispenser package, and break ends the loop
							// after the first card, so at most one card is added.
							if (rollbackInfo.LastFittedId.Value == hiDetails.LastFittedId &&
							    rollbackInfo.AppliedPackage == RftRollBackAppliedPackage.None)
							{
								// don't show the card if the RFT is already applied
								if (rollbackInfo.RollbackPackage != null)
								{
									result.Add(new UpdateAndRequestPageElementViewModel(
										rollbackInfo.RollbackPackage, rollbackInfo.RftId, StateDataManager, this));
									break;
								}
								else if (rollbackInfo.DispenserPackage != null)
								{
									result.Add(new UpdateAndRequestPageElementViewModel(
										rollbackInfo.DispenserPackage, rollbackInfo.RftId, StateDataManager, this));
									break;
								}
							}
						}
					}
				}
			}
		}

		private void AddRsrItems(ItemFilter filter, List<PageElementViewModel> result)
		{
			var requestsResult = new List<PageElementViewModel>();
			// Requests are ordered with the newest received first.
			foreach (var rsrViewModel in RsrCache.ActiveItems.Where(x => x.IsClosed == filter.IsClosed)
				         .OrderByDescending(x => x.RsrData.ReceivedDate).ToList())
			{
				// Open RSRs that already have an RFT in the cache are left out. Closed RSRs always
				// reach the checks below.
				if (rsrViewModel.IsClosed || (!RftCache.HasRftForRsr(rsrViewModel)))
				{
					if (IsInDemoMode)
					{
						var resultItem = new UpdateAndRequestPageElementViewModel(rsrViewModel);
						requestsResult.Add(resultItem);
					}
					else
					{
						// Outside demo mode, an RSR is listed only if both BTAddress and HiId are
						// non-empty.
						if (!string.IsNullOrEmpty(rsrViewModel.RsrData.BTAddress) &&
						    !string.IsNullOrEmpty(rsrViewModel.RsrData.HiId))
						{
							var resultItem = new UpdateAndRequestPageElementViewModel(rsrViewModel);
							requestsResult.Add(resultItem);
						}
					}

					if (!filter.IsClosed)
					{
						logger.Trace("Added open RSR – {0}, {1}", rsrViewModel.RsrData.Id,
							rsrViewModel.RsrData.Description);
					}
				}
			}

			// Only failed RSR requests stay in the unassigned docket

			var nonFailedFlows = RsrRequestCache.Items
				.Where(x => x.FlowState != RsrFlowState.Failed).ToArray();

			// Pruning runs on every list build and every badge count. Any request no longer in the
			// Failed state is removed from RsrRequestCache and the cache is saved before the loop
			// below reads it.
			if (nonFailedFlows.Length != 0)
			{
				foreach (var rsrFlow in nonFailedFlows)
				{
					RsrRequestCache.Items.Remove(rsrFlow);
				}

				RsrRequestCache.Save();
			}

			foreach (var rsrFlow in RsrRequestCache.ActiveItems.Where(x => filter.RsrStates.Contains(x.FlowState)))
			{
				var resultItem = new UpdateAndRequestPageElementViewModel(rsrFlow);
				requestsResult.Add(resultItem);

				if (!filter.IsClosed)
				{
					logger.Trace("Added open RSR Request – {0}, {1}", rsrFlow.Id, rsrFlow.Title);
				}
			}

			// The requests header is added only when at least one request card exists.
			if (requestsResult.Count > 0)
			{
				RosStylingHelper.AddHeader(result, new StringsIds("RemoteOptimizationRFXCaptionRequests"));
				result.AddRange(requestsResult);
			}
		}

		/// <summary>
		/// The setter always rebuilds the list, even when the same filter is assigned again.
		/// </summary>
		public ItemFilter ActiveItemFilter
		{
			get => activeItemFilter;
			set
			{
				activeItemFilter = value;
				RaisePropertyChanged(nameof(ActiveItemFilter));
				OnActiveItemFilterChanged();
			}
		}

		/// <summary>
		/// Set when CreateItems fell back to the no-data or cloud-unavailable elements. It blocks
		/// UpdateItems until the next CreateItems call.
		/// </summary>
		private bool CreateItemsFailed { get; set; }

		public IMvxCommand ShrinkDeletButtonsCommand { get; set; }

		/// <summary>
		/// Rebuilds from the caches without network calls. It does nothing after a failed load,
		/// while the loading element is showing, or when the hearing system reports not fully
		/// connected.
		/// </summary>
		public void UpdateItems(bool updateCount = true)
		{
			if (CreateItemsFailed)
			{
				// If item creation failed for some reason (network issue for example), do not attempt to update the items.
				return;
			}

			if (Elements != null && Elements.FirstOrDefault() is LoadingViewModel)
			{
				// If we're in the middle of loading content, do not attempt to update the items.
				return;
			}

			if (Singleton.Get<IHearingModel>().Result.CurrentHearingSystem?.HearingSystemFullyConnected() == false)
			{
				logger.Trace("UpdateItems had no connected HIs");
				return;
			}

			// The loading placeholder is shown briefly and then replaced by Reload with the sorted
			// items.
			ShowLoadingElements();
			var items = GetSortedItems(ActiveItemFilter);
			Reload(items);

			if (updateCount)
			{
				ROSCacheHelper.UpdateNotificationsCount();
				CountsChanged.Raise(this);
			}
		}

		public override async Task LoadDataAsync()
		{
			// The isLoadingData check stops a reentrant call before it replaces the current
			// elements with the loading placeholder.
			if (this.isLoadingData)
				return;

			ShowLoadingElements();
			await base.LoadDataAsync();
		}

		/// <summary>
		/// Counts the cards showing a badge under any filter without changing the displayed list.
		/// GetSortedItems still prunes RsrRequestCache and may clear
		/// RsrRequestFromEmptyRootViewModel.
		/// </summary>
		public int GetBadgeCount(ItemFilter filter)
		{
			var items = this.GetSortedItems(filter);
			return items.Count(x => x is UpdateAndRequestPageElementViewModel model && model.ShowBadge);
		}

		/// <summary>
		/// Closes this page through the navigation service once an RFT installation completes.
		/// </summary>
		public async void HandleRftInstallationCompleted()
		{
			await NavigationService.Close(this);
		}

		/// <summary>
		/// Replaces all elements with a single loading element. UpdateItems treats a leading
		/// LoadingViewModel as a load in progress.
		/// </summary>
		private void ShowLoadingElements()
		{
			Elements.Reload(new PageElementViewModel[]
			{
				new LoadingViewModel { Message = new StringsIds("RemoteOptimizationRFXDetailsLoadingMessage") }
			});
		}

		/// <summary>
		/// Collapses every expanded delete button on the update and request cards. Other states and
		/// other element types are left as they are.
		/// </summary>
		private void ShrinkDeleteButtons()
		{
			if (PageElements == null)
				return;

			foreach (var item in PageElements.Where(x => x is UpdateAndRequestPageElementViewModel))
			{
				var pageViewModel = item as UpdateAndRequestPageElementViewModel;

				if (pageViewModel.CardDeleteState == UpdateAndRequestCardDeleteState.Expanded)
				{
					pageViewModel.CardDeleteState = UpdateAndRequestCardDeleteState.Shrinked;
				}
			}
		}
	}
}
