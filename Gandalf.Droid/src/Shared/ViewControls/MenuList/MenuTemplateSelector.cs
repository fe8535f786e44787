/*
 * Maps each item view model to a layout resource id that also serves as its view type, and tells
 * the section adapter which view type is a header. GetItemViewType returns the layout for the
 * first registered type that the item is an instance of, or 0 when none matches. GetItemLayoutId
 * hands that same id straight back for inflation.
 */
using System;
using System.Collections.Generic;
using Gandalf.Droid.Shared.Adapters.SectionList;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Gandalf.Droid.Shared.ViewControls.MenuList
{
    public class MenuTemplateSelector : ISectionTemplateSelector, IMvxTemplateSelector
    {
        readonly Dictionary<Type, int> TemplateMapper;

        int _headerEnumType;

        public MenuTemplateSelector(Dictionary<Type, int> templateMapperList, int headerEnumType)
        {
            TemplateMapper = templateMapperList;
            _headerEnumType = headerEnumType;
        }

        public bool IsHeader(int fromViewType)
        {
            return fromViewType == _headerEnumType;
        }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int ItemTemplateId { get; set; }

        public int GetItemViewType(object forItemObject)
        {
            // IsInstanceOfType also matches derived view models against a base-type key, and the
            // loop stops at the first hit.
            foreach (var key in TemplateMapper.Keys)
            {
                if (key.IsInstanceOfType(forItemObject))
                {
                    return TemplateMapper[key];
                }
            }
            return 0;
        }
    }
}
