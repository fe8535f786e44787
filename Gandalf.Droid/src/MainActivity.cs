/*
 * Main screen of the app: a view pager hosting four fragments whose data contexts are
 * sub-view-models of MainViewModel, and a bottom menu whose selected tab is bound to the view
 * model's SelectedIndex. _viewpagerFragments is built in OnViewModelSet, and SetupView in OnCreate
 * passes that list to the pager adapter, so it must exist by then. Demo-mode changes, resume and
 * the More screen's pairing event start or stop the location foreground service. Notification
 * intents from OnCreate and OnNewIntent are routed either to the live-support screen during a call
 * or to the notification handlers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.OS;

using Android.Runtime;
using AndroidX.Core.View;
using Gandalf.Classes;
using Gandalf.Cross.Events;
using Gandalf.Droid.Areas.Common.Dialogs;
using Gandalf.Droid.Areas.Common.Navigation;

using Gandalf.Droid.Areas.Main;
using Gandalf.Droid.Areas.Main.BottomMenu;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.General.Extensions;
using Gandalf.Droid.Platform.Location;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.Droid.Shared.Adapters;
using Gandalf.Droid.Util;
using Gandalf.Droid.Util.Helpers;
using Gandalf.Interfaces;
using Gandalf.Managers.VoipManager;
using Gandalf.Nudging;
using Gandalf.Services;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Modal.FeatureTooltip;
using H.Interfaces;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Persistence;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;

namespace Gandalf.Droid
{

    public class MainActivity : GNBaseActivity<MainViewModel>
	{
		/// <summary>
		/// Created in OnCreate before HandleNotification, which depends on it.
		/// </summary>
		DroidROSIntentNotification _remoteNotificationIntentHandler;

		public BottomMenuLayout BottomMenu { get; private set; }

        MainViewPager _viewPager;

		List<GNFragmentPagerAdapter.FragmentInfo> _viewpagerFragments;

		private IPersistenceManager _persistenceManager;
		/// <summary>
		/// Starts at 0, the page the pager shows first, so the first switch pauses page 0.
		/// </summary>
		private int _previousPage = 0;

		public int SelectedIndex
		{
			get { return BottomMenu.SelectedTabIndex; }
			// Does nothing when the tab is already selected, so re-applying the same bound value
			// does not select the tab again.
			set
			{
				if (BottomMenu.SelectedTabIndex == value) return;
				BottomMenu.SetSelectedTabIndex(value);
			}
		}

		protected override ColorStyles ColorStyle => ColorStyles.Dark;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			_remoteNotificationIntentHandler = new DroidROSIntentNotification(Mvx.IoCProvider.Resolve<IAppStateManager>());

			SetContentView(Resource.Layout.main_activity);
			SetupView();

			Mvx.IoCProvider.Resolve<IPushNotificationReceiver>().Initialize(this);

			_persistenceManager = Mvx.IoCProvider.GetSingleton<IPersistenceManager>();

			// Removing before adding keeps at most one subscription of this handler to the static
			// event; OnResume repeats this.
			DemoModeHelper.IsInDemoModeChanged -= SetupDemoModeChanged;
			DemoModeHelper.IsInDemoModeChanged += SetupDemoModeChanged;
			// Pairing a new device from the More screen stops the foreground service.
			ViewModel.More.PairNewHI += StopForegroundService;


			HandleNotification(Intent);
		}

		private void SetupDemoModeChanged(object sender, System.EventArgs e)
		{
			// Demo mode stops the service; leaving demo mode starts it only if the entry flow is
			// completed, otherwise nothing happens.
			if (DemoModeHelper.IsInDemoMode)
			{
				StopForegroundService(this, null);
			}
			else if (_persistenceManager.EntryFlowCompleted())
			{
				ToggleGnForegroundService(this);
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Forwards the results to MAUI so that its pending permission requests complete.
			Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		protected override void OnResume()
		{
			DemoModeHelper.IsInDemoModeChanged -= SetupDemoModeChanged;
			DemoModeHelper.IsInDemoModeChanged += SetupDemoModeChanged;

            if (BottomMenu != null)
			{
				BottomMenu.TabItemClickedEvent -= BottomMenuTabItemClickedEvent;
				BottomMenu.TabItemClickedEvent += BottomMenuTabItemClickedEvent;
			}

			// Same start condition as leaving demo mode: not in demo mode and entry flow
			// completed.
			if (!DemoModeHelper.IsInDemoMode && _persistenceManager.EntryFlowCompleted())
			{
				ToggleGnForegroundService(this);
			}

			this.OverridePendingTransition(Resource.Animation.transition_fragment_slide_in_from_right, Resource.Animation.transition_fragment_slide_out_to_right);

			base.OnResume();

			SetNudgeMessage();

			// Copies FavoritesAutoUpdate into the switch only when the two differ.
			if (ViewModel?.More?.AutoActivateSwitch != null)
			{
				if (ViewModel.More.FavoritesAutoUpdate != ViewModel.More.AutoActivateSwitch.SwitchViewModel.SelectedValue)
				{
					ViewModel.More.AutoActivateSwitch.SwitchViewModel.SelectedValue = ViewModel.More.FavoritesAutoUpdate;
				}
			}
		}

		protected override void OnPause()
		{
			// While paused, demo-mode changes are ignored; OnResume subscribes again and re-checks
			// the service condition.
			DemoModeHelper.IsInDemoModeChanged -= SetupDemoModeChanged;

			if (BottomMenu != null)
			{
				BottomMenu.TabItemClickedEvent -= BottomMenuTabItemClickedEvent;
			}

			base.OnPause();
		}

		protected override void OnDestroy()
		{
			DeleteCachedFragment();

			base.OnDestroy();
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(savedInstanceState);

			//remove dialogs after screen rotation
			DialogViewModel.Close();
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);

			HandleNotification(intent);
		}

		void HandleNotification(Intent intent)
		{
			// Posting to the main looper defers handling until the current lifecycle callback has
			// returned.
			new Handler(MainLooper).Post(() =>
			{
				if (!Mvx.IoCProvider.GetSingleton<IVoipManager>().IsInCall())
				{
					// The remote ROS handler gets the first try; local notifications are handled
					// only if it declines the intent.
					if (!_remoteNotificationIntentHandler.TryHandleIntent(intent, this))
					{
						PushNotificationHandler.HandleLocalNotifications(intent);
					}
				}
				else
				{
					// During a call the intent's content is not handled; the live-support screen
					// is opened with the package-prefixed active-call extra set to true.
					var activityIntent = new Intent(this, typeof(LiveSupportActivity));
					activityIntent.PutExtra(Application.Context.PackageName + ".active_la_call", true);
					StartActivity(activityIntent);
				}
			});
		}

		public override void OnBackPressed()
		{
			// base.OnBackPressed is not called, so back only hides the program overview and pops
			// the stack when it holds more than 2 entries; otherwise nothing else happens.
			if (ViewModel.Home.ProgramOverviewVisible)
			{
				ViewModel.Home.ProgramOverviewVisible = false;
			}
			if (SupportFragmentManager.BackStackEntryCount > 2)
			{
				SupportFragmentManager.PopBackStack();
			}
		}

		public override Bundle GetBundleAnimationOption(MvxViewModelRequest mvxViewModelRequest)
		{
			return ActivityOptions.MakeCustomAnimation(this, Resource.Animation.transition_fragment_slide_in_from_right, Resource.Animation.transition_fragment_slide_out_to_right).ToBundle();
		}

		private void SetupView()
		{
			_viewPager = FindViewById<MainViewPager>(Resource.Id.viewPager);
			var adapter = new GNFragmentPagerAdapter(this, SupportFragmentManager, _viewpagerFragments);
			_viewPager.Adapter = adapter;

			// On each page change the page being left is paused and the new one resumed; for a
			// switch from 0 to 2, GetItem(0).OnPause, GetItem(2).OnResume, then _previousPage
			// becomes 2.
			_viewPager.PageSelected += (sender, args) =>
			{
				if (_previousPage == args.Position)
					return;

				if (adapter != null)
				{
					// Invalidates the page we're leaving...
					var invalidatePage = adapter.GetItem(_previousPage);
					invalidatePage.OnPause();

					// and refreshes the page we're arriving
					var refreshPage = adapter.GetItem(args.Position);
					refreshPage.OnResume();
				}

				// Sets the current position of the "ViewPager" 
				// for next use
				_previousPage = args.Position;
			};

			BottomMenu = FindViewById<BottomMenuLayout>(Resource.Id.bottomMenu);
            BottomMenu.DataContext = ViewModel;
			// Tags the personal tab with the nudge item key for the assist-and-remote tab.
			BottomMenu.PersonalTab.Tag = NudgeItem.AssistAndRemoteTab.ToNudgeItemTag();

            BottomMenu.TabItemClickedEvent += BottomMenuTabItemClickedEvent;
			_viewPager.SetupTabBarListener(BottomMenu);

			var bindingSet = this.CreateBindingSet<MainActivity, MainViewModel>();
			// Binds this activity's SelectedIndex, and through it the bottom menu's tab, to the
			// view model's SelectedIndex.
			bindingSet.Bind().For(x => x.SelectedIndex).To(vm => vm.SelectedIndex);
			bindingSet.Apply();


		}

		void StopForegroundService(object sender, System.EventArgs e)
		{
			ToggleGnForegroundService(sender, true);
		}

		/// <summary>
		/// Both starting and stopping go through StartForegroundService; a stop is signalled by the
		/// RequestServiceStop action, and a message carrying the sender is published either way.
		/// </summary>
		internal static void ToggleGnForegroundService(object sender, bool stopService = false)
		{
			var intent = new Intent(Application.Context, Java.Lang.Class.FromType(typeof(DroidLocationForegroundService)));
			if (stopService)
				intent.SetAction(DroidLocationForegroundService.RequestServiceStop);

			Application.Context.StartForegroundService(intent);

			Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DroidLocationForegroundServiceMessage(sender));
        }

		private void BottomMenuTabItemClickedEvent(object sender, TabItemClicEventArgs e)
		{
            ViewModel.SelectedIndex = e.ItemIndex;

			// Returning to the first tab refreshes the nudge message.
			if (e.ItemIndex == 0)
			{
				SetNudgeMessage();
			}

			switch (e.ItemIndex)
			{
				// Tabs 0 and 1 use the dark status bar style and all others light, so tapping tab
				// 3 gives dark icons on the light style.
				case 0:
				case 1:
					UpdateUISystemColors(ColorStyles.Dark, BottomMenu);
					break;
				default:
					UpdateUISystemColors(ColorStyles.Light, BottomMenu);
					break;
			}
		}

		private void SetNudgeMessage()
		{
			var handler = new Handler(Looper.MainLooper);
			// The nudge message is set 100 ms later on the main looper rather than immediately.
			handler.PostDelayed(() =>
			{
				ViewModel.Home.SetNudgeMessage();
			}, 100);
		}

		private void BuildFragmentsList()
		{

			// List order gives the pager positions 0 to 3: home, connectivity, personal, more.
			_viewpagerFragments = new List<GNFragmentPagerAdapter.FragmentInfo>() {
				new GNFragmentPagerAdapter.FragmentInfo("Home fragment", typeof(Gandalf.Droid.Areas.Home.HomeFragment), ViewModel.Home),
				new GNFragmentPagerAdapter.FragmentInfo("Connectivity fragment", typeof(Gandalf.Droid.Areas.Connectivity.ConnectivityFragment), ViewModel.Connectivity),
				new GNFragmentPagerAdapter.FragmentInfo("Personal fragment", typeof(Gandalf.Droid.Areas.Personal.RootPersonalFragment), ViewModel.Personal),
				new GNFragmentPagerAdapter.FragmentInfo("More fragment", typeof(Gandalf.Droid.Areas.More.RootMoreFragment), ViewModel.More)
			};

		}

		public void UpdateBottomPadding(Android.Views.View view)
		{
			// Adds the menu's measured height to the current bottom padding, so each call adds it
			// again; MeasuredHeight is 0 until the menu has been measured.
			view.SetPadding(view.PaddingLeft, view.PaddingTop, view.PaddingRight, view.PaddingBottom + BottomMenu.MeasuredHeight);
		}

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			BuildFragmentsList();

			// Restored fragments get the newly created sub-view-models as data context; the
			// connectivity fragment is not updated here.
			if (ContainsCachedViewPagerFragments())
			{
				UpdateDataContextOnViewPagerFragment(typeof(Gandalf.Droid.Areas.Personal.RootPersonalFragment));
				UpdateDataContextOnViewPagerFragment(typeof(Gandalf.Droid.Areas.More.RootMoreFragment));
				UpdateDataContextOnViewPagerFragment(typeof(Gandalf.Droid.Areas.Home.HomeFragment));
			}
		}

		private void DeleteCachedFragment()
		{
			// This is needed in order to fix "Binding log: Received message for unknown recipient" when android disposes fragments.
			this.SupportFragmentManager.Fragments.FirstOrDefault(x => x != null && x.GetType() == typeof(Gandalf.Droid.Areas.Home.HomeFragment))?.View?.Dispose();
		}

		private bool ContainsCachedViewPagerFragments()
		{
			// More fragments than the 4 listed, for example 5, is taken as a sign that fragments
			// were restored from an earlier instance.
			return this.SupportFragmentManager.Fragments != null && this.SupportFragmentManager.Fragments.Count > _viewpagerFragments.Count;

		}

		private void UpdateDataContextOnViewPagerFragment(System.Type fragmentType)
		{

			// Set data context again, since props might have changed during the flow. Like a HI paired.
			var fragmentInfo = _viewpagerFragments.FirstOrDefault(x => x.FragmentType == fragmentType);
			var fragment = GetViewPagerFragment(fragmentInfo.FragmentType);
			if (fragment != null)
				fragment.DataContext = fragmentInfo.ViewModel;
		}

		private MvvmCross.Views.IMvxView GetViewPagerFragment(System.Type fragmentType)
		{

			// Returns null when no fragment of that exact type exists or it is not an MvvmCross
			// view.
			return this.SupportFragmentManager.Fragments.FirstOrDefault(x => x != null && x.GetType() == fragmentType) as MvvmCross.Views.IMvxView;
		}
	}

}
