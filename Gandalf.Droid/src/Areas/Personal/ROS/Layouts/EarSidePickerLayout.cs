/*
 * Reuses the inherited three-choice severity picker as an ear-side picker: once a data context
 * arrives, the inherited first, second and third choice views are bound to the view model's left,
 * both and right choices.
 */
using Android.Content;
using Android.Media;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Classes;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.RSR;
using Gandalf.ROS.RSR.Aid;
using Gandalf.ROS.RSR.ContralateralRouting;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using System;
using Gandalf.ROS;
using Gandalf.ViewModels.Droid;
using MvvmCross.Binding.Extensions;
using Math = System.Math;

namespace Gandalf.Droid.Areas.Personal.ROS.Layouts
{
    public class EarSidePickerLayout : SeverityPickerLayout
    {
        public EarSidePickerLayout(Context context) : base(context)
        {
        }

        protected override void BindView()
        {
            // A fresh binding context is set before DelayBind, so the binding set below has an
            // owner to attach to.
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            this.DelayBind(() =>
            {
                var binding = this.CreateBindingSet<EarSidePickerLayout, EarSidePickerViewModel>();
                // On-screen order is left, both, right: the middle view maps to BothChoice.
                binding.Bind<SelectableView>(_firstChoice).To(vm => vm.LeftChoice);
                binding.Bind<SelectableView>(_secondChoice).To(vm => vm.BothChoice);
                binding.Bind<SelectableView>(_thirdChoice).To(vm => vm.RightChoice);
                binding.Apply();
            });
        }
    }
}
