/*
 * Shows an indeterminate progress spinner with a text label under it. CreateControls creates both
 * child views lazily and stores them in fields as the sequence is enumerated. SetupBindings and
 * SetupConstraints both use those fields, so they work only after enumeration. The spinner's tint
 * follows a colour from the view model through a converter, and the label shows the view model's
 * text.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;


namespace Gandalf.Droid.Shared.ViewControls
{
    public class SpinnerControl : ConstraintLayout, ICustomConstraintLayout<SpinnerControl, SpinnerViewModel>
    {
        private ProgressBar _spinner;
        private LabelControl _label;

        public SpinnerControl(Context context) : base(context)
        {
            this.InitializeCustomView();
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => this.BindingContext.DataContext;
            set => this.BindingContext.DataContext = value;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// The fields are assigned only as each item is yielded, so _spinner and _label stay null
        /// until a caller enumerates this sequence.
        /// </summary>
        public IEnumerable<View> CreateControls(Context context)
        {
            yield return _spinner = new ProgressBar(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
                Indeterminate = true,
            };
            yield return _label = LabelControl.CreateDefault(context);
        }

        public void SetupBindings(MvxFluentBindingDescriptionSet<SpinnerControl, SpinnerViewModel> set)
        {
            set.Bind(_spinner).For(v => v.BindIndeterminateTint()).To(vm => vm.SpinnerColor).WithConversion<DroidColorFromColorValueConverter>();
            set.Bind(_label).To(vm => vm.Label);
        }

       public void SetupConstraints(ConstraintSet set)
        {
            // In ConstraintSet, 3, 4, 6 and 7 are top, bottom, start and end, and 0 is the parent.
            // The spinner therefore fills the space between the parent's top and the label's top.
            set.Connect(_spinner.Id, 3, 0, 3);
            set.Connect(_spinner.Id, 4, _label.Id, 3);
            set.Connect(_spinner.Id, 6, 0, 6);
            set.Connect(_spinner.Id, 7, 0, 7);
            set.Connect(_label.Id, 4, 0, 4);
            set.Connect(_label.Id, 6, 0, 6);
            set.Connect(_label.Id, 7, 0, 7);
            // Only the label gets a fixed height; the spinner's 0×0 layout parameters let its size
            // come entirely from these constraints.
            set.ConstrainHeight(_label.Id, Context.GetPxValue(20));
        }

        public static SpinnerControl CreateDefault(Context context)
        {
            return new SpinnerControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(
                    0,
                    0
                )
            };
        }
    }
}
