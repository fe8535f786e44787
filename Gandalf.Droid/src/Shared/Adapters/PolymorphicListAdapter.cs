/*
 * List adapter for collections of mixed item types, where each exact item type maps to its own
 * layout template. It can only be built through Create, which rejects a null or empty map.
 * ViewTypeCount and the template lookups can therefore rely on the map having at least one entry.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.Droid.Shared.Adapters
{
    public class PolymorphicListAdapter : MvxAdapter
    {
        #region Constructor

        /// <summary>
        /// Private so that every instance receives its map through Create and its checks.
        /// </summary>
        private PolymorphicListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        /// <summary>
        /// Create a new instance of <see cref="PolymorphicListAdapter" />
        /// </summary>
        /// <param name="context">Android view context</param>
        /// <param name="bindingContext">MvvmCross binding context</param>
        /// <param name="templateIdByType">A collection describing the different types of objects contained in the collection, mapped to their corresponding templateIDs</param>
        public static PolymorphicListAdapter Create(
            Context context,
            IMvxAndroidBindingContext bindingContext,
            IDictionary<Type, int> templateIdByType)
        {
            if (templateIdByType == null)
                throw new ArgumentNullException("templateIdByType");
            // An empty map is refused because ViewTypeCount would then be zero, and Android list
            // views need at least one view type.
            if (!templateIdByType.Any())
                throw new ArgumentException("Need at least one templateID and type");

            var newList = new PolymorphicListAdapter(context, bindingContext)
            {
                TemplateIdByType = templateIdByType
            };
            return newList;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Holds the caller's dictionary itself, so later changes the caller makes to it also
        /// affect this adapter.
        /// </summary>
        private IDictionary<Type, int> TemplateIdByType { get; set; }
        public override int ViewTypeCount => TemplateIdByType.Count;

        #endregion Properties

        #region Methods

        public override int GetItemViewType(int position)
        {
            var item = GetRawItem(position);
            // For example, with the map {Header→h, Row→r}, a Header item gives 0 and a Row item
            // gives 1, and an unmapped type gives -1. The order follows the dictionary's key
            // enumeration.
            return TemplateIdByType.Keys.ToList().IndexOf(item.GetType());
        }

        protected override View GetBindableView(
            View convertView,
            object dataContext,
            ViewGroup parent,
            int templateId)
        {

            // The template id passed in is ignored in favour of the one mapped to the item's exact
            // type. An unmapped type fails the lookup.
            templateId = TemplateIdByType[dataContext.GetType()];
            return base.GetBindableView(convertView, dataContext, parent, templateId);
        }

        #endregion Methods
    }
}
