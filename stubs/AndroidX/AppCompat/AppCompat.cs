// Stand-in for AndroidX: androidx.appcompat (AppCompatActivity, SearchView).
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    [Register("androidx/appcompat/app/AppCompatActivity")]
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        public AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>A search field: a text box between a search icon and a clear button, found under their library ids.</summary>
    [Register("androidx/appcompat/widget/SearchView")]
    public class SearchView : LinearLayoutCompat
    {
        readonly EditText searchText;
        readonly ImageView searchIcon;
        readonly ImageView closeButton;
        bool iconifiedByDefault = true;

        public SearchView(Context context) : this(context, null) { }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            searchIcon = new ImageView(context) { Id = global::AndroidX.LibraryIds.Find("search_mag_icon") };
            searchText = new EditText(context) { Id = global::AndroidX.LibraryIds.Find("search_src_text") };
            closeButton = new ImageView(context) { Id = global::AndroidX.LibraryIds.Find("search_close_btn") };
            AddView(searchIcon);
            AddView(searchText, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f)); // the field takes the width between the icons
            AddView(closeButton);
            searchText.TextChanged += (s, e) =>
            {
                var text = searchText.Text ?? "";
                QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, text));
            };
            // The button only clears the text here, while AppCompat's close button on an empty
            // field that is iconified by default also collapses it to its icon.
            closeButton.Click += (s, e) => SetQuery("", false);
        }

        public SearchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string QueryHint
        {
            get => searchText?.Hint;
            set { if (searchText != null) searchText.Hint = value; }
        }

        public string Query
        {
            get => searchText?.Text ?? "";
            set => SetQuery(value, false);
        }

        /// <summary>
        /// The flag is only recorded and shows or hides no view here, unlike AppCompat, where
        /// iconifying hides the text field.
        /// </summary>
        public bool Iconified { get; set; } = true;

        public void SetIconifiedByDefault(bool iconified)
        {
            iconifiedByDefault = iconified;
            Iconified = iconified;
        }

        public void SetQuery(string query, bool submit)
        {
            if (searchText != null && searchText.Text != query)
            {
                searchText.Text = query;
            }
            // An empty query is submitted too here, while AppCompat submits only a non-empty one.
            if (submit)
            {
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, query));
            }
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
            public bool Handled { get; set; }
            public string Query { get; }
        }
    }

    [Register("androidx/appcompat/widget/LinearLayoutCompat")]
    public class LinearLayoutCompat : LinearLayout
    {
        public LinearLayoutCompat(Context context) : base(context) { }
        public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayoutCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
