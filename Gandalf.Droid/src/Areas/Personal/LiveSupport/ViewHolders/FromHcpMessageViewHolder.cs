/*
 * Displays one incoming chat message, on the FromHcp side, in a recycler list. The constructor
 * finds the bubble card, its tail card and the text view, and paints them with white cards and
 * black text. Binding the text to ChatMessage.Message is deferred until the holder receives its
 * data context.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using RS.Xamarin.Framework.Bindings;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.OpenTok.SignalProtocol;
using System;
using Android.Graphics;
using AndroidX.CardView.Widget;
using Gandalf.Droid.Shared.Extensions;

namespace Gandalf.Droid.Areas.Personal.LiveSupport.ViewHolders
{
    public class FromHcpMessageViewHolder : MvxRecyclerViewHolder
    {
        private CardView _fromHcpMessageContainer;
        private CardView _fromHcpMessageTail;
        private TextView _chatViewHolderFromHcpMessageTextView;

        /// <summary>
        /// Used by the Xamarin runtime when wrapping an existing Java object. It skips InitializeUi
        /// and InitializeBindings, so the fields stay null on this path.
        /// </summary>
        protected FromHcpMessageViewHolder(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public FromHcpMessageViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            InitializeUi(itemView);
            InitializeBindings();
        }

        private void InitializeBindings()
        {
            // DelayBind defers the binding set until a DataContext is assigned, since a holder
            // gets its ChatMessage only when the adapter binds an item to it.
            this.DelayBind(() => {
                var set = this.CreateBindingSet<FromHcpMessageViewHolder, ChatMessage>();
                set.Bind(_chatViewHolderFromHcpMessageTextView).To(vm => vm.Message);
                set.Apply();
            });
        }

        private void InitializeUi(View itemView)
        {
            _chatViewHolderFromHcpMessageTextView = itemView.FindViewById<TextView>(Resource.Id.chatViewHolderFromHcpMessageTextView);
            _fromHcpMessageContainer = itemView.FindViewById<CardView>(Resource.Id.fromHcpMessageContainer);
            _fromHcpMessageTail = itemView.FindViewById<CardView>(Resource.Id.fromHcpMessageTail);

            // Colors are set once per holder, not per message, so every reuse of a recycled holder
            // keeps the same opaque white bubble and tail with black text.
            _fromHcpMessageContainer.SetCardBackgroundColor(new Color(255, 255, 255, 255));
            _fromHcpMessageTail.SetCardBackgroundColor(new Color(255, 255, 255, 255));
            _chatViewHolderFromHcpMessageTextView.SetTextColor(new Color(0, 0, 0, 255));
        }
    }
}
