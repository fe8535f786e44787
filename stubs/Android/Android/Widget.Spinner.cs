// Stand-in for Android: the spinner (shows the adapter's view of the selected item; the drop-down list is the adapter's drop-down views).
using System;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public class Spinner : AdapterView
    {
        private ISpinnerAdapter _adapter;
        private readonly Observer _observer;

        public Spinner(Context context) : this(context, null) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { _observer = new Observer(this); }
        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new Observer(this); }

        public string Prompt { get; set; }

        public ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                ShowSelected();
            }
        }

        public Java.Lang.Object SelectedItem => _adapter != null && SelectedItemPosition >= 0 && SelectedItemPosition < _adapter.Count ? _adapter.GetItem(SelectedItemPosition) : null;

        /// <summary>Host: picks an item as the user would from the drop-down.</summary>
        public void Select(int position)
        {
            SetSelection(position);
            ShowSelected();
        }

        /// <summary>
        /// Only the selected item's view is shown, and it is rebuilt on each adapter change or
        /// selection. GetDropDownView is never called and no popup opens, whereas Android's spinner
        /// builds drop-down views for its list when touched.
        /// </summary>
        private void ShowSelected()
        {
            var current = ChildCount > 0 ? GetChildAt(0) : null;
            RemoveAllViews();
            if (_adapter == null || _adapter.Count == 0)
                return;
            var position = SelectedItemPosition >= 0 && SelectedItemPosition < _adapter.Count ? SelectedItemPosition : 0;
            var view = _adapter.GetView(position, current, this);
            if (view != null)
                AddView(view);
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly Spinner _spinner;
            public Observer(Spinner spinner) => _spinner = spinner;
            public override void OnChanged() => _spinner.ShowSelected();
        }
    }
}
