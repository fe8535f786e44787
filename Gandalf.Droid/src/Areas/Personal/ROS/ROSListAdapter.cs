using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Areas.Personal.ROS
{
    /// <summary>
    /// Adapter that picks and recycles views based on the type of the ViewModel shown at each position.
    /// </summary>
    public class ROSListAdapter : MvxAdapter
    {
        /// <summary> Dictionary of ViewModel types and the view types used to display them. </summary>
        IDictionary<Type, Type> TemplateIdByType { get; set; }
        /// <summary> Overrides Android method for recycling views. </summary>
        public override int ViewTypeCount => TemplateIdByType.Count;

        ROSListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }

        /// <summary> Creates ROS Adapter. </summary>
        /// <param name="context"> Context of the view which is going to use this adapter. </param>
        /// <param name="bindingContext"> MvxAndroidBindingContext. </param>
        /// <param name="templateIdByType"> Dictionary of ViewModel types and view types added to the default dictionary. May be null. </param>
        /// <returns> an instance of ROSListAdapter. </returns>
        public static ROSListAdapter Create(Context context, IMvxAndroidBindingContext bindingContext, IDictionary<Type, Type> templateIdByType = null)
        {
            // The default map is filled first, so its entries win over any supplied pair with the
            // same ViewModel type.
            var adapter = new ROSListAdapter(context, bindingContext)
            {
                TemplateIdByType = CreateViewModelToViewDictionary()
            };

            // A null map keeps only the defaults; supplied pairs are appended after them, which
            // also moves their view type numbers after the defaults.
            if (templateIdByType != null)
            {
                // Provided templates are only added where no template exists yet.
                foreach (var item in templateIdByType)
                    if(!adapter.TemplateIdByType.ContainsKey(item.Key)) adapter.TemplateIdByType.Add(item.Key, item.Value);
            }
            return adapter;
        }

        public override int GetItemViewType(int position)
        {
            // This is where the adapter decides what's the viewType of the view at x position.
            // This is called every time a convert view is requested. I.E. your adapter shows 10 items, you scroll down very fast, there's no view recycled initially so this is called 10 times to create 10 views and then it's not called again as long as you keep scrolling down slowly. When you scroll back up, GetView(x) is called again and the adapter recycles existing views for that position you're scrolling.

            var item = GetRawItem(position);
            // The view type is the key's position in insertion order, so it lies between 0 and
            // ViewTypeCount minus one. A ViewModel whose exact type is not a key yields -1, even
            // when FindViewType would match it through its base type or an interface.
            return TemplateIdByType.Keys.ToList().IndexOf(item.GetType());

        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            // The base adapter decides between the recycled view and a new one through
            // GetBindableView.
            var view = base.GetView(position, convertView, parent);
            // A HTML message cell is given its hosting list after every bind, including when it
            // comes back recycled. A parent that is not a ListView is passed as null.
            if (view is CellViews.HtmlMessageControl htmlMessageControl)
            {
                htmlMessageControl.SetParent(parent as ListView);
            }
            return view;
        }

        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            try
            {
                // A recycled view is rebound to the new item instead of being rebuilt, which only
                // holds if the recycled view is a binding context owner.
                if(convertView != null)
                {
                    ((IMvxBindingContextOwner)convertView).BindingContext.DataContext = dataContext;
                    return convertView;
                }

                // A view type must have a public constructor that takes just a Context, because it
                // is built by reflection.
                var view = Activator.CreateInstance(FindViewType(dataContext), Context) as IMvxBindingContextOwner;
                view.BindingContext.DataContext = dataContext;
                return view as View;
            } catch (Exception ex)
            {
                // Any failure while building or binding is logged, and the row then falls through
                // to a blank placeholder view.
                Logger.Warn($"Exception thrown in {this.GetType()}.{System.Reflection.MethodBase.GetCurrentMethod().Name} for {nameof(dataContext)}: {dataContext.GetType()} & ex: {ex.Message}.");
            }

            // The placeholder keeps the list from crashing, but the row shows nothing.
            return new View(Context);
        }

        Type FindViewType(object dataContext)
        {
            for (int i = 0; i < TemplateIdByType.Keys.Count; i++)
            {
                var key = TemplateIdByType.Keys.ElementAt(i);
                if(key.IsInstanceOfType(typeof(MvxViewModel))) Logger.Warn($"key: {key} on index {i} is not a ViewModel! Maybe you have switched ViewModel & View placement in Dictionary?");
                // Matches the exact type, its direct base type or an implemented interface, so the
                // interface key for multiple choice headers covers every implementation. Keys are
                // tried in insertion order and the first match wins.
                if (key == dataContext.GetType() || key == dataContext.GetType().BaseType || dataContext.GetType().GetInterfaces().Contains(key))
                {
                    return TemplateIdByType[key];
                }
            }

            Logger.Warn($"Couldn't find matching view for {nameof(dataContext)}: {dataContext.GetType()}. Returning null!");
            // A null type makes the instance creation throw, which ends in the placeholder view
            // above.
            return null;
        }

        /// <summary> Creates a dictionary of ViewModel types and view types. </summary>
        static IDictionary<Type, Type> CreateViewModelToViewDictionary()
        {
            return new Dictionary<Type, Type>()
            {
                { typeof(MessagePageElementViewModel), typeof(CellViews.MessageControl) },
                { typeof(ContactDispenserAlertViewModel), typeof(CellViews.ContactDispenserAlertView) },
                { typeof(ChoicePageElementViewModel), typeof(CellViews.ChoiceView) },
                { typeof(DividerPageElementViewModel), typeof(CellViews.DividerView) },
                { typeof(ImagePageElementViewModel), typeof(CellViews.RosImageView) },
                { typeof(IMultipleChoiceHeaderPageElementViewModel), typeof(CellViews.MultipleHeaderChoiceView) },
                { typeof(LargeTextEntryPageElementViewModel), typeof(CellViews.LargeTextEntryView) },
                { typeof(TextEntryPageElementViewModel), typeof(CellViews.TextEntryView) },
                { typeof(YesNoPageElementViewModel), typeof(CellViews.YesNoView) },
                { typeof(ReadyCheckPageElementViewModel), typeof(RFT.CellViews.ReadyCheckView) },
                { typeof(ConnectionProgressViewModel), typeof(RFT.CellViews.RfxConnectionProgressView) },
                { typeof(Gandalf.ROS.Common.ReceivedPageElementViewModel), typeof(CellViews.ReceivedPageElementView) },
                { typeof(Gandalf.ROS.UpdatesAndRequests.UpdateAndRequestPageElementViewModel), typeof(RFT.Layouts.PackageLayout) },
                { typeof(ListItemPageElementViewModel), typeof(CellViews.ListItemPageElementView) },
                { typeof(HtmlMessagePageElementViewModel), typeof(CellViews.HtmlMessageControl) },
                { typeof(ParagraphPageElementViewModel), typeof(CellViews.ParagraphPageElementView) },
                { typeof(Gandalf.ROS.UpdatesAndRequests.NoUpdatesOrRequestsPageElementViewModel), typeof(CellViews.NoUpdatesOrRequestsPageElementView) },
                { typeof(LoadingViewModel), typeof(CellViews.LoadingView) },
                { typeof(AnimatedSpinnerPageElementViewModel), typeof(Shared.ViewControls.GNIndeterminateProgress) },
                { typeof(CardImagePageElementViewModel), typeof(RFU.CellViews.CardImagePageElementCell) },
                { typeof(RebootAnimationPageElementViewModel), typeof(RFU.CellViews.RebootAnimationPageElementCell) },
                { typeof(ExpandableInfoViewModel), typeof(RFU.CellViews.ExpandableInfoView) },
                { typeof(Gandalf.ROS.ROSDetailsExceptionViewModel), typeof(CellViews.ROSDetailsExceptionView) },
                { typeof(Gandalf.ViewModels.Common.CheckboxViewModel), typeof(Shared.ViewControls.GNCheckbox) },
            };
        }

        static readonly CyveZo.App.Common.Logging.ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<ROSListAdapter>();
    }
}
