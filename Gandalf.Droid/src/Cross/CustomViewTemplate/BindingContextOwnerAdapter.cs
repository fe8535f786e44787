/*
 * Extends the list adapter so that binding a row also passes the item to the view inside the row,
 * not only to the row wrapper. The inner view gets the item through whichever binding interface it
 * implements.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Gandalf.Droid.Cross.CustomViewTemplate
{
   public class BindingContextOwnerAdapter : MvxAdapter
   {
      protected override void BindBindableView(object source, IMvxListItemView viewToUse)
      {
         base.BindBindableView(source, viewToUse);
            
         // Bind real view contents
         BindBindableView(source, viewToUse.Content);
      }
    
      protected void BindBindableView(object source, View viewToUse)
      {
         // A view that is a data consumer takes the item directly, and the owner branch is
         // skipped. A view implementing neither interface gets nothing.
         if (viewToUse is IMvxDataConsumer view)
         {
            view.DataContext = source;
            return;
         }

         if (viewToUse is IMvxBindingContextOwner owner)
         {
            owner.BindingContext.DataContext = source;
         }
      }

      public BindingContextOwnerAdapter(Context context) : base(context)
      {
      }

      public BindingContextOwnerAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
      {
      }

      protected BindingContextOwnerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
      {
      }
   }
}
