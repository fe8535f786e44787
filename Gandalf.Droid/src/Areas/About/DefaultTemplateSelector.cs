/*
 * Maps every list item to the cloud_settings_listitem layout under the single view type 0;
 * ItemTemplateId is not read by either method.
 */
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Gandalf.Droid.Areas.About
{
  internal class DefaultTemplateSelector : IMvxTemplateSelector
  {
    public int ItemTemplateId { get; set; }

    #region IMvxTemplateSelector implementation

    public int GetItemLayoutId(int fromViewType)
    {
      return Resource.Layout.cloud_settings_listitem;

    }

    public int GetItemViewType(object forItemObject)
    {
      return 0;
    }

    #endregion
  }
}
