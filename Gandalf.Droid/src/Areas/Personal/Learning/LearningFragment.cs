/*
 * Shows the learning (help) list inside the main screen's content frame and slides in and out
 * through its base fragment. It inflates the help layout with binding support, paints the
 * light-theme background, binds the header control and the list's items and item clicks to the
 * help view model, and draws each help group with the learning item layout.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Core;
using Gandalf.Droid.Areas.Personal.Learning;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.Graphics.Drawables;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Help;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.Learning
{
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.contentFrame)]
    [Register("gandalf.droid.areas.personal.learning.LearningFragment")]
    public class LearningFragment : BaseSlideInOutFragment<HelpViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            // BindingInflate gives the inflated views a binding context, and the null parent
            // leaves the view unattached so the fragment can return it.
            var view = this.BindingInflate(Resource.Layout.HelpAndAboutView, null);
            view.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            
            var headerControl = view.FindViewById<HeaderControl>(Resource.Id.header);
            var listView = view.FindViewById<MvxListView>(Resource.Id.listView1);
            // The list's default divider is replaced with a custom drawable.
            listView.Divider = new ListDividerDrawable(this.Context);

            MvxFluentBindingDescriptionSet<LearningFragment, HelpViewModel> set = this.CreateBindingSet<LearningFragment, HelpViewModel>();
            set.Bind(headerControl)
                .To(ViewModel => ViewModel.HeaderControl);
            
            set.Bind(listView)
                .For(v => v.ItemsSource)
                .To(vm => vm.HelpGroups);

            set.Bind(listView)
                .For(v => v.ItemClick)
                .To(vm => vm.ItemClickedCommand);

            set.Apply();

            // The template is set after Apply. Each row is built from LearningItemLayout when the
            // list creates its item views.
            listView.ItemTemplateId = Resource.Layout.LearningItemLayout;

            return view;
        }
    }
}
