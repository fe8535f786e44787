/*
 * Displays one message sent from this side of the chat in a recycler list, laid out like the
 * incoming holder but with different colors. The bubble and tail take the theme's Brand color, and
 * the text is white. Views are found and colored once in the constructor, and binding the text to
 * ChatMessage.Message waits until the holder has a data context.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using RS.Xamarin.Framework.Bindings;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.OpenTok.SignalProtocol;
using System;

namespace Gandalf.Droid.Areas.Personal.LiveSupport.ViewHolders
{
    public class FromMeMessageViewHolder : MvxRecyclerViewHolder
    {
        private CardView _fromMeMessageContainer;
        private CardView _fromMeMessageTail;
        private TextView _chatViewHolderFromMeMessageTextView;

        /// <summary>
        /// Runtime-created peers come through here without InitializeUi or InitializeBindings,
        /// leaving the view fields and the text binding unset.
        /// </summary>
        protected FromMeMessageViewHolder(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public FromMeMessageViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            InitializeUi(itemView);
            InitializeBindings();
        }

        private void InitializeBindings()
        {
            // Runs once the holder has a DataContext. ChatMessage is the item type this binding
            // set expects.
            this.DelayBind(() => {
                var set = this.CreateBindingSet<FromMeMessageViewHolder, ChatMessage>();
                set.Bind(_chatViewHolderFromMeMessageTextView).To(vm => vm.Message);
                set.Apply();
            });
        }

        private void InitializeUi(View itemView)
        {
            _chatViewHolderFromMeMessageTextView = itemView.FindViewById<TextView>(Resource.Id.chatViewHolderFromMeMessageTextView);
            _fromMeMessageContainer = itemView.FindViewById<CardView>(Resource.Id.fromMeMessageContainer);
            _fromMeMessageTail = itemView.FindViewById<CardView>(Resource.Id.fromMeMessageTail);

            // The Brand color is read from SharedThemeManager.Theme when the holder is built, so a
            // later theme change does not repaint existing holders.
            _fromMeMessageContainer.SetCardBackgroundColor(SharedThemeManager.Theme.Brand.ToAndroidColor());
            _fromMeMessageTail.SetCardBackgroundColor(SharedThemeManager.Theme.Brand.ToAndroidColor());
            _chatViewHolderFromMeMessageTextView.SetTextColor(new Color(255, 255, 255, 255));
        }
    }
}
