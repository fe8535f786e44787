/*
 * Shows the accessory settings as a list. The fragment appends a list view to the controls its
 * base creates, binds the view model's Items to it, and places it between the navigation bar and
 * the bottom of the parent. The adapter turns each item view model into a row, choosing a row
 * layout or a custom view by the item's runtime type. Bind and SetupConstraints both read
 * _listView, so CreateControls must run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Accessory.Settings.Page.ListItems;
using Gandalf.Accessory.Settings.SettingsPage;
using Gandalf.Droid.Areas.Accessory.Settings.Page.ListItems;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Extensions.Wrappers;
using Gandalf.Droid.Shared.Graphics.Drawables;
using Gandalf.ViewModels.SettingsItem;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ConstraintLayout = AndroidX.ConstraintLayout;

namespace Gandalf.Droid.Areas.Accessory.Settings.Page
{
    [MvxFragmentPresentation(typeof(AccessorySettingsRootViewModel), Resource.Id.content_frame)]
    public class AccessorySettingsFragment : BaseStandardFragment<AccessorySettingsFragment, AccessorySettingsViewModel>
    {
        #region Private members

        /// <summary>
        /// Assigned in CreateListView and null until CreateControls has run, so the binding and
        /// constraint steps below depend on it.
        /// </summary>
        private MvxListView _listView;

        #endregion

        #region Protected Methods

        protected override IEnumerable<View> CreateControls(Context context)
        {
            // CreateListView runs as soon as this method is called, because its result is an
            // argument to Append. The list view comes after all base controls in the returned
            // sequence.
            return base.CreateControls(context).Append(CreateListView(context));
        }

        #endregion

        private View CreateListView(Context context)
        {
            // The fragment's binding context goes to the adapter, which uses it when it builds and
            // binds rows.
            var adapter = new AccessorySettingsListViewAdapter(context, (IMvxAndroidBindingContext)BindingContext);
            // A 0 by 0 size leaves the real size to the constraint set, which stretches the list
            // between its four anchors in SetupListViewConstraints. Those constraints refer to the
            // generated id.
            var listView = new MvxListView(context, null, adapter)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
                Divider = new ListDividerDrawable(Context, Context.GetPxValue(10), 0, Context.GetPxValue(10), 0)
            };
            return _listView = listView;
        }

        protected override void Bind(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<AccessorySettingsFragment, AccessorySettingsViewModel> set)
        {
            base.Bind(set);
            // Items from the view model become the list's ItemsSource, so each item reaches the
            // adapter's GetBindableView as its dataContext.
            set.Bind(_listView).For(v => v.ItemsSource).To(vm => vm.Items);
        }

        #region Constraints

        protected override void SetupConstraints(AndroidX.ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            SetupListViewConstraints(constraintSet);
        }

        private void SetupListViewConstraints(AndroidX.ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // The top sits 20 units, converted through GetPxValue, below the navigation bar from
            // the base class. Left, right and bottom go to the parent, so the list fills the rest
            // of the screen.
            constraintSet.Connect(_listView.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Top, _navigationBar.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Bottom, Context.GetPxValue(20));
            constraintSet.Connect(_listView.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Left, AndroidX.ConstraintLayout.Widget.ConstraintSet.ParentId, AndroidX.ConstraintLayout.Widget.ConstraintSet.Left);
            constraintSet.Connect(_listView.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Right, AndroidX.ConstraintLayout.Widget.ConstraintSet.ParentId, AndroidX.ConstraintLayout.Widget.ConstraintSet.Right);
            constraintSet.Connect(_listView.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Bottom, AndroidX.ConstraintLayout.Widget.ConstraintSet.ParentId, AndroidX.ConstraintLayout.Widget.ConstraintSet.Bottom);
        }

        #endregion
    }

    /// <summary>
    /// Maps each settings item view model to a row view. The fragment creates it with its own
    /// binding context.
    /// </summary>
    public class AccessorySettingsListViewAdapter : BindingContextOwnerAdapter
    {
        public AccessorySettingsListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            // Cases are tested from top to bottom and the first match wins, so moving a case
            // changes which row a type gets when it matches more than one case.
            switch (dataContext)
            {
                case AuracastPasswordSettingsItemViewModel auracastPasswordSettingsItemViewModel:
                    {
                        // The password row is inflated from its own layout and its button is wired
                        // on every call. SetOnClickListener replaces any earlier listener, so a
                        // recycled row runs ChangePassword on the item it now shows.
                        var itemLayout = base.GetBindableView(convertView, dataContext, parent, Resource.Layout.row_accessory_settings_item_auracasst_password);
                        var button = itemLayout.FindViewById(Resource.Id.changeAurPasswordButton);
                        button.SetOnClickListener(new ClickActionListenerWrapper(() => auracastPasswordSettingsItemViewModel.ChangePassword.Execute()));
                        return itemLayout;
                    }
                case AccessoryFirmwareUpdateItemViewModel _:
                    {
                        // A recycled view is reused only if it is already this custom type. Any
                        // other convertView is ignored, and a new view is built before the item is
                        // bound to it.
                        AccessoryFirmwareUpdateItemDroidView itemView = convertView as AccessoryFirmwareUpdateItemDroidView ?? new AccessoryFirmwareUpdateItemDroidView(Context);
                        BindBindableView(dataContext, itemView);
                        return itemView;
                    }
                case BaseSettingsItemViewModel _:
                    {
                        var layoutId = Resource.Layout.row_accessory_settings_item_display_help;
                        return base.GetBindableView(convertView, dataContext, parent, layoutId);
                    }
                case AccessoryFirmwareVersionItemViewModel _:
                    {
                        AccessoryFirmwareVersionItemDroidView itemView = convertView as AccessoryFirmwareVersionItemDroidView ?? new AccessoryFirmwareVersionItemDroidView(Context);
                        BindBindableView(dataContext, itemView);
                        return itemView;
                    }
            }

            // Reached for any item that fits no case, including null, since a null dataContext
            // matches no type pattern.
            throw new Exception($"List item not implemented for {dataContext}");
        }
    }
}
