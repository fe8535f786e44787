/*
 * A Switch that joins MvvmCross binding. Its Enabled state follows the view model one way, and its
 * Checked state is bound two way to SelectedValue, so user toggles flow back to the view model.
 * DataContext is not stored here; it reads and writes through BindingContext.
 */
using Android.Content;
using Android.Widget;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using System.Runtime.CompilerServices;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls.SwitchControl
{
	public class SwitchControl : Switch, IMvxBindingContextOwner, ICustomDroidView<SwitchControl, SwitchViewModel>
	{
		public void Initialize()
		{
		}

		public void SetupBindings(MvxFluentBindingDescriptionSet<SwitchControl, SwitchViewModel> set)
		{
			set.Bind().For(v => v.Enabled).To(vm => vm.Enabled);
			// TwoWay sends changes made by the user back to SelectedValue, as well as showing
			// changes made by the view model.
			set.Bind().For(v => v.Checked).To(vm => vm.SelectedValue).TwoWay();
		}

		public SwitchControl(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
			this.InitializeCustomView();
		}

		public IMvxBindingContext BindingContext { get; set; }
		/// <summary>
		/// Both accessors cast BindingContext to IMvxDataConsumer, so BindingContext must be
		/// assigned before DataContext is used.
		/// </summary>
		public object DataContext { get => ((IMvxDataConsumer) BindingContext).DataContext;
			set => ((IMvxDataConsumer) BindingContext).DataContext = value; }
	}
}
