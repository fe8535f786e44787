// Stand-in for MvvmCross: the bindable spinner.
using System;
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using MvvmCross.Binding.Attributes;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>A spinner over an MvxAdapter; SelectedItem follows the selection and HandleItemSelected runs a command.</summary>
    public class MvxSpinner : Spinner
    {
        private object _selectedItem;

        public MvxSpinner(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context))
        {
        }

        public MvxSpinner(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
        {
            if (adapter != null)
            {
                var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
                var dropDownTemplateId = MvxAttributeHelpers.ReadDropDownListItemTemplateId(context, attrs);
                if (itemTemplateId != 0)
                    adapter.ItemTemplateId = itemTemplateId;
                if (dropDownTemplateId != 0)
                    adapter.DropDownItemTemplateId = dropDownTemplateId;
                Adapter = adapter;
            }
            base.ItemSelected += OnItemSelected;
        }

        protected MvxSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set => base.Adapter = value as ISpinnerAdapter;
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateId ?? 0;
            set => Adapter.ItemTemplateId = value;
        }

        public int DropDownItemTemplateId
        {
            get => Adapter?.DropDownItemTemplateId ?? 0;
            set => Adapter.DropDownItemTemplateId = value;
        }

        public ICommand HandleItemSelected { get; set; }

        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                var position = Adapter?.GetPosition(value) ?? -1;
                if (position >= 0 && position != SelectedItemPosition)
                    SetSelection(position);
            }
        }

        public event EventHandler SelectedItemChanged;

        private void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (Adapter == null || e.Position < 0 || e.Position >= Adapter.Count)
                return;
            var item = Adapter.GetRawItem(e.Position);
            if (Equals(item, _selectedItem))
                return;
            _selectedItem = item;
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            if (HandleItemSelected != null && HandleItemSelected.CanExecute(item))
                HandleItemSelected.Execute(item);
        }
    }
}
