/*
 * Shows a searchable list of countries and marks the selected one with a tick. The fragment binds
 * the list items, item clicks, and the search query and hint to the view model. It also pushes the
 * view model's selected country code into the custom adapter, which compares that code with each
 * row's code as the row is drawn. The search view's internal text field and icons are found by
 * their AppCompat ids and recolored black.
 */
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Gandalf.ViewModels;
using Gandalf.ViewModels.More;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.More
{
    using System;
    
    using Extensions;
    
    using Shared.Graphics.Drawables;
    
    using MvvmCross.Binding.BindingContext;
    using MvvmCross.Platforms.Android.Binding.Views;
    
    using CyveZo.App.Model.DataTypes;
    
    using Shared.Base;
    using Shared.ViewControls;

    /// <summary>
    /// Shown in MainViewModel's content_fragment container and added to the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_fragment, true)]
    [Register("gandalf.droid.areas.more.CountrySelectionFragment")]
    public class CountrySelectionFragment : BaseSlideInOutFragment<CountrySelectionViewModel>
    {
        private MvxListView _countryList;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_country_selection, null);
            view.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            var header = view.FindViewById<HeaderControl>(Resource.Id.headerTitleBar);
            _countryList = view.FindViewById<MvxListView>(Resource.Id.countriesList);
            // Replaces the default separator with ListDividerDrawable, which is given the 15 value
            // converted by GetPxValue and zeros.
            _countryList.Divider = new ListDividerDrawable(Context, Context.GetPxValue(15f), 0, Context.GetPxValue(15f), 0);

            CountryListAdapter adapter = new(Context, (IMvxAndroidBindingContext)BindingContext);
            _countryList.Adapter = adapter;

            var searchView = view.FindViewById<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.countryListSearchView);
            // Keeps the search field expanded instead of collapsed to an icon.
            searchView.SetIconifiedByDefault(false);

            // These ids belong to the SearchView's own internal layout, and they are the handles
            // used here to recolor its text, hint and icons.
            var editext = searchView.FindViewById<EditText>(_Microsoft.Android.Resource.Designer.Resource.Id.search_src_text);
            editext.SetTextColor(Android.Graphics.Color.Black);
            editext.SetHintTextColor(Android.Graphics.Color.Black);

            var searchIcon = searchView.FindViewById<ImageView>(_Microsoft.Android.Resource.Designer.Resource.Id.search_mag_icon);
            searchIcon.SetColorFilter(Android.Graphics.Color.Black);

            var crossIcon = searchView.FindViewById<ImageView>(_Microsoft.Android.Resource.Designer.Resource.Id.search_close_btn);
            crossIcon.SetColorFilter(Android.Graphics.Color.Black);

            var set = this.CreateBindingSet<CountrySelectionFragment, CountrySelectionViewModel>();

            set.Bind(header).To(vm => vm.HeaderControlViewModel);

            set.Bind(_countryList).For(v => v.ItemsSource).To(vm => vm.CountryList);
            set.Bind(_countryList).For(v => v.ItemClick).To(vm => vm.ItemClickedCommand);

            set.Bind(searchView).For(v => v.QueryHint).To(vm => vm.SearchBarPlaceholderText.Text);
            set.Bind(searchView).For(v => v.Query).To(vm => vm.SearchText);

            // Feeds the selected code into the adapter. Setting it does not redraw rows, so the
            // tick shows where rows are next bound.
            set.Bind(adapter).For(v => v.SelectedCountry).To(vm => vm.SelectedCountryCode);

            set.Apply();

            return view;
        }
    }
   
    /// <summary>
    /// Adds a trailing tick icon to the row whose country code equals SelectedCountry.
    /// </summary>
    public class CountryListAdapter : MvxAdapter
    {
        /// <summary>
        /// Compared with each row's CountryCode by string equality, so null matches no row.
        /// </summary>
        public string SelectedCountry { get; set; }
        public CountryListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The base adapter creates or recycles the row and binds it before the label is
            // adjusted.
            View view = base.GetView(position, convertView, parent);
            if (view != null && position >= 0)
            {
                TextView textView = view.FindViewById<TextView>(Resource.Id.countryLabel);
                // The position counts only the CountryInfo items in ItemsSource, and ElementAt
                // walks them from the start on each call.
                var countryCode = ItemsSource.OfType<CountryInfo>().ElementAt(position).CountryCode;
                // Icons are cleared first because a recycled row may still carry the tick from the
                // country it showed before.
                textView.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                if (countryCode.Equals(SelectedCountry))
                {
                    var drawable = Context.GetDrawable(Resource.Drawable.ic_tick_blue);
                    // The tick goes in the end slot, at its intrinsic size.
                    textView.SetCompoundDrawablesWithIntrinsicBounds(null, null, drawable, null);
                }
            }
            return view;
        }
    }
}
