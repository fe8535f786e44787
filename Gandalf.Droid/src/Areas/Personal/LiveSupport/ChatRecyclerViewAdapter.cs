/*
 * Supplies the chat list's two message row types: the template selector maps each ChatMessage to a
 * layout resource id from its Sender, and that same id serves as the RecyclerView view type. The
 * adapter then switches on the view type to build the matching view holder. An unknown sender, an
 * item that is not a ChatMessage, or an unknown view type throws ArgumentOutOfRangeException.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Gandalf.Droid.Areas.Personal.LiveSupport.ViewHolders;
using Gandalf.OpenTok.SignalProtocol;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace Gandalf.Droid.Areas.Personal.LiveSupport
{
    public class ChatRecyclerViewAdapter : MvxRecyclerAdapter
    {
        public ChatRecyclerViewAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public ChatRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context, created from the parent's Context and
            // sharing the adapter's layout inflater holder, so each row binds to its own item.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            var itemView = InflateViewForHolder(parent, viewType, bindingContext);

            // The view type is itself a layout id, so these cases must list the same layouts the
            // selector below returns.
            switch (viewType)
            {
                case Resource.Layout.item_chatview_chatmessage_hcp:
                    return new FromHcpMessageViewHolder(itemView, bindingContext);

                case Resource.Layout.item_chatview_chatmessage_me:
                    return new FromMeMessageViewHolder(itemView, bindingContext);

                default:
                    throw new ArgumentOutOfRangeException("viewType", "Undefined view type!");
            }
        }
    }

    public class ChatRecyclerViewTemplateSelector : MvvmCross.DroidX.RecyclerView.ItemTemplates.IMvxTemplateSelector
    {
        public int ItemTemplateId { get; set; }

        /// <summary>
        /// For example, Sender "fsw" gives the hcp layout and "app" gives the "me" layout; any
        /// other sender throws, because the sender match is case-sensitive.
        /// </summary>
        public int GetItemViewType(object forItemObject)
        {
            if (forItemObject is ChatMessage message)
            {
                switch (message.Sender)
                {
                    case "fsw":
                        return Resource.Layout.item_chatview_chatmessage_hcp;
                    case "app":
                        return Resource.Layout.item_chatview_chatmessage_me;
                    default:
                        throw new ArgumentOutOfRangeException("forItemObject", "Undefined model type!");
                }
            }

            throw new ArgumentOutOfRangeException("forItemObject", "Undefined model type!");
        }

        /// <summary>
        /// The view type already is the layout id, so it is passed back unchanged.
        /// </summary>
        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }
    }
}
