/*
 * Chat screen for live support that shows ChatViewModel messages in a RecyclerView and sends typed
 * text. OnCreate first looks up the views and wires the adapter, template selector and event
 * handlers, then binds the header, message list and input field, which needs those fields to be
 * set. The list scrolls to the newest message when its layout changes or when the view model
 * raises ChatCollectionChanged. Dispose detaches every handler once, including the one on the view
 * model.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.OpenTok;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Views;
using System;
using Gandalf.Droid.Shared.Base;

namespace Gandalf.Droid.Areas.Personal.LiveSupport
{
    [Activity(Label = "LiveSupportChatActivity", Theme = "@style/LightTheme.LiveSupport")]
    public class LiveSupportChatActivity : GNBaseActivity<ChatViewModel>
    {
        private HeaderControl _chatViewHeader;
        private MvxRecyclerView _chatViewRecyclerView;
        private ChatRecyclerViewAdapter _chatRecyclerViewAdapter;

        private CardView _chatViewMessageInputContainer;
        private EditText _messageInput;
        private CardView _chatViewSendMessageButton;

        /// <summary>
        /// Guards Dispose so the handlers are detached only once.
        /// </summary>
        private bool _isDisposed;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.fragment_livesupportchatmessages);

            InitializeUi();
            InitializeBindings();
        }

        private void InitializeBindings()
        {
            var set = this.CreateBindingSet<LiveSupportChatActivity, ChatViewModel>();

            set.Bind(_chatViewHeader).For(v => v.DataContext).To(vm => vm.HeaderViewModel);

            set.Bind(_chatRecyclerViewAdapter).For(v => v.ItemsSource).To(vm => vm.ChatMessages);

            set.Bind(_messageInput).To(vm => vm.ChatMessage);
            set.Bind(_messageInput).For(v => v.Hint).To(vm => vm.TypeMessagePlaceHolder);

            set.Apply();
        }

        private void InitializeUi()
        {
            _chatViewHeader = FindViewById<HeaderControl>(Resource.Id.chatHeader);
            _chatViewRecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.chatMessagesRecyclerView);
            _chatViewMessageInputContainer = FindViewById<CardView>(Resource.Id.cardView_chatInput);
            _messageInput = FindViewById<EditText>(Resource.Id.et_messageInput);
            _chatViewSendMessageButton = FindViewById<CardView>(Resource.Id.btn_sendMessage);

            // The adapter takes the activity's binding context, cast to its Android form, as the
            // parent binding context for its rows.
            _chatRecyclerViewAdapter = new ChatRecyclerViewAdapter((MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext)BindingContext);
            _chatViewRecyclerView.Adapter = _chatRecyclerViewAdapter;
            // The selector chooses each row's layout from the message sender, which the adapter
            // then turns into a view holder.
            _chatViewRecyclerView.ItemTemplateSelector = new ChatRecyclerViewTemplateSelector();

            _chatViewRecyclerView.NestedScrollingEnabled = false;

            // Setup message input
            _messageInput.SetScroller(new Scroller(this));
            // Together with the scroller and movement method, this lets long multi-line input
            // scroll inside the field.
            _messageInput.VerticalScrollBarEnabled = true;
            _messageInput.MovementMethod = new ScrollingMovementMethod();
            _messageInput.SetTextColor(Color.Black);
            _chatViewMessageInputContainer.SetBackgroundColor(Color.White);
            _chatViewSendMessageButton.SetCardBackgroundColor((int)SharedThemeManager.Theme.Brand.ToAndroidColor());

            // Setup event handlers
            _messageInput.KeyPress += MessageInput_KeyPress;
            _chatViewSendMessageButton.Click += ChatViewSendMessageButton_Click;
            _chatViewRecyclerView.LayoutChange += ChatViewRecyclerView_LayoutChange;

            // Subscribing to the view model's interaction ties this handler to the view model
            // until Dispose removes it.
            ViewModel.ChatCollectionChanged.Requested += ChatCollectionChanged_Requested;
            
            //Sets the status bar icons to be black
            //for a light colored status bar
            this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
        }

        /// <summary>
        /// Fires when the list is resized, for example when the keyboard opens, and keeps the last
        /// message in view; with 5 messages it scrolls to position 4, and a null or empty list is
        /// skipped.
        /// </summary>
        private void ChatViewRecyclerView_LayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            if (ViewModel?.ChatMessages?.Count > 0)
            {
                _chatViewRecyclerView.SmoothScrollToPosition(ViewModel.ChatMessages.Count - 1);
            }
        }

        private void MessageInput_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Enter sends the message and Back closes the chat; any other key is marked unhandled
            // so it reaches the text field.
            if (e.KeyCode == Keycode.Enter)
            {
                TriggerSendMessageCommand();
            }
            else if (e.KeyCode == Keycode.Back)
            {
                ViewModel.CloseViewCommand.Execute();
            }
            else
            {
                e.Handled = false;
            }
        }

        private void ChatCollectionChanged_Requested(object sender, EventArgs e)
        {
            _chatViewRecyclerView.SmoothScrollToPosition(ViewModel.ChatMessages.Count - 1);
        }

        private void ChatViewSendMessageButton_Click(object sender, EventArgs e)
        {
            TriggerSendMessageCommand();
        }

        private void TriggerSendMessageCommand()
        {
            // Empty or whitespace-only text such as "   " is not sent.
            if (!string.IsNullOrWhiteSpace(ViewModel.ChatMessage))
            {
                ViewModel.SendMessageCommand.Execute();
            }
        }

        public override void OnBackPressed()
        {
            // The close command runs before the base handling finishes the activity.
            ViewModel.CloseViewCommand.Execute();
            base.OnBackPressed();
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // Null checks cover a Dispose that runs before InitializeUi has assigned these fields.
            if (_messageInput != null) _messageInput.KeyPress -= MessageInput_KeyPress;
            if (_chatViewSendMessageButton != null) _chatViewSendMessageButton.Click -= ChatViewSendMessageButton_Click;
            if (_chatViewRecyclerView != null) _chatViewRecyclerView.LayoutChange -= ChatViewRecyclerView_LayoutChange;

            if (ViewModel?.ChatCollectionChanged != null) ViewModel.ChatCollectionChanged.Requested -= ChatCollectionChanged_Requested;

            _isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
