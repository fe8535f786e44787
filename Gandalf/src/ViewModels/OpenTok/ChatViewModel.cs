/*
 * Runs the in-call text chat. Outgoing text is sent as JSON over the chat data channel, and both
 * sent and received messages are appended to one observable list. The constructor builds the
 * commands and the header, and subscribes a chat-channel receiver to the call manager's message
 * central. Prepare then seeds the list and caller name from a ChatParameter, registers this
 * instance with the shared TAStateManager and fetches the live assistance view model. Every append
 * raises ChatCollectionChanged. Closing detaches the receive handler, empties the list and clears
 * the live assistance view's chat-open flag before navigating away.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Gandalf.Classes;
using Gandalf.OpenTok.SignalProtocol;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Resources;

namespace Gandalf.ViewModels.OpenTok
{
    public class ChatViewModel : BaseViewModel<ChatParameter>
    {
        private readonly IVideoCallManager _videoCallManager;

        private IMessageReceiver _chatMessageReceiver { get; set; }
        /// <summary>
        /// Raised after each append to ChatMessages, whether the message was sent or received.
        /// </summary>
        private readonly MvxInteraction _chatCollectionChanged = new MvxInteraction();

        private ObservableCollection<ChatMessage> _chatMessages = new ObservableCollection<ChatMessage>();
        private string _callerName = "Caller Name";
        private String _chatMessage;
        private HeaderViewModel header;

        private LiveAssistanceViewModel _liveSupportViewModel;

        public IMvxCommand CloseViewCommand { get; private set; }
        public IMvxCommand SendMessageCommand { get; private set; }

        public IMvxInteraction ChatCollectionChanged => _chatCollectionChanged;

        public ObservableCollection<ChatMessage> ChatMessages
        {
            set
            {
                _chatMessages = value;
                RaisePropertyChanged(() => ChatMessages);
            }
            get => _chatMessages;
        }

        public String ChatMessage
        {
            set
            {
                SetProperty(ref _chatMessage, value);
                // Send is enabled only while this text is non-empty, so the command must re-check
                // its can-execute after every change.
                SendMessageCommand?.RaiseCanExecuteChanged();
            }
            get => _chatMessage;
        }

        public String CallerName
        {
            set
            {
                _callerName = value;
                RaisePropertyChanged(() => CallerName);
            }
            get => _callerName;
        }

        public HeaderViewModel HeaderViewModel
        {
            set => SetProperty(ref header, value);
            get => header;
        }

        public string TypeMessagePlaceHolder => Strings.LiveAssistanceMessageType;
        
        public ChatViewModel(IVideoCallManager videoCallManager, IMvxNavigationService navigationService) : base(navigationService)
        {
            CloseViewCommand = new MvxCommand(CloseViewModel);
            SendMessageCommand =  new MvxCommand(OnSendChatMessage, () => !string.IsNullOrEmpty(ChatMessage));
            _videoCallManager = videoCallManager ?? throw new ArgumentNullException(nameof(videoCallManager));

            HeaderViewModel = HeaderViewModelFactory.CreateHeader(new StringsIds(), ColorStyles.Light)
                                                    .AddBackButton(() => CloseViewCommand.Execute());

            _chatMessageReceiver = new MessageReceiver(DataChannel.ChatMessage);
            _chatMessageReceiver.OnMessageReceived += ChatMessageReceiver_MessageReceived;

            // When MessageCentral is null the receiver is left unsubscribed.
            _videoCallManager.MessageCentral?.Subscribe(_chatMessageReceiver);
        }

        public override void Prepare(ChatParameter parameter)
        {
            ChatMessages = new ObservableCollection<ChatMessage>(parameter.ChatMessages);
            CallerName = parameter.CallerName;
            
            HeaderViewModel.Title.Text = new StringsIds(UITestIDs.ChatTitle, CallerName);
            HeaderViewModel.Title.NormalColor = SharedThemeManager.LightTheme.TitleText;

            TAStateManager tAStateManager = MvvmCross.Mvx.IoCProvider.GetSingleton<TAStateManager>();
            // Registers this instance under the chat id. The as-cast on the next line yields null
            // if the live assistance entry holds a view model of another type.
            tAStateManager[parameter.ChatViewModel.Id].ViewModel = this;
            _liveSupportViewModel = tAStateManager[parameter.LiveAssistanceViewModel.Id].ViewModel as LiveAssistanceViewModel;
        }

        void OnSendChatMessage()
        {
            // Outgoing messages are tagged with sender "app", while received ones are overwritten
            // with "fsw", which distinguishes the two sides in the list.
            ChatMessage chatMessage = new ChatMessage("app", ChatMessage);
            // Clearing the text also disables SendMessageCommand through the property setter.
            ChatMessage = String.Empty;
            _chatMessageReceiver?.Send(chatMessage.ToJson());
            ChatMessages.Add(chatMessage);

            _chatCollectionChanged.Raise();
        }

        private void ChatMessageReceiver_MessageReceived(String message)
        {
            // The cast assumes the deserializer returns a ChatMessage for the chat channel.
            ChatMessage chatMessage = (ChatMessage)BaseSignalDeserializer.DeserializeSignal(DataChannel.ChatMessage, message);
            chatMessage.Sender = "fsw";

            ChatMessages.Add(chatMessage);
            _chatCollectionChanged.Raise();
        }

        async void CloseViewModel()
        {
            // Unsubscribe from the chat messagecentral
            if (_chatMessageReceiver != null)
            {
                // Detaching the handler stops incoming messages from being appended once the view
                // is closing.
                _chatMessageReceiver.OnMessageReceived -= ChatMessageReceiver_MessageReceived;
                _chatMessageReceiver = null;
            }

            // Make sure to remove all chat messages before leaving
            ChatMessages.Clear();
            
            // Marks the chat as no longer shown before awaiting the navigation close.
            _liveSupportViewModel.IsChatViewOpen = false;
            
            await NavigationService.Close(this);
        }
    }
}
