/*
 * Places an animated alert button above a label inside a custom view group. The "Visible" target
 * of the group and of both children is bound to ShowAlertView, and the label is bound to the whole
 * view model. When the layout asks for wrap-content or gives no height limit, the height falls
 * back to 120 passed through GetPxValue.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Areas.Connectivity;
using Gandalf.Droid.Shared.ViewControls.Connectivity;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.ViewControls.Connectivity;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls;

public class AlertLabelControl : ViewGroupBase<AlertLabelControl, AlertLabelViewModel>
{
    private AlertAnimButton _alertControl;
    private LabelControl _textControl;
    private int _defaultHeight;

    public AlertLabelControl(Context context) : base(context)
    {
        Initialize();
    }

    public AlertLabelControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize();
    }

    private void Initialize()
    {
        _defaultHeight = Context.GetPxValue(120);

        _alertControl = new AlertAnimButton(Context);
        AddView(_alertControl);

        _textControl = new LabelControl(Context);
        AddView(_textControl);
    }

    protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<AlertLabelControl, AlertLabelViewModel> set)
    {
        set.Bind(this).For("Visible").To(vm => vm.ShowAlertView);
        set.Bind(_alertControl).For("Visible").To(vm => vm.ShowAlertView);
        set.Bind(_textControl).For("Visible").To(vm => vm.ShowAlertView);
        set.Bind(_textControl).To(vm => vm);
    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
        // The label is placed first because the alert button is positioned relative to the label's
        // final bounds.
        _textControl.LayoutCenter(this);
        _alertControl.LayoutCenter(this, _textControl, ViewExtensions.LayoutAlignment.Above);
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        int width = MeasureSpec.GetSize(widthMeasureSpec);
        int height = MeasureSpec.GetSize(heightMeasureSpec);
        var mode = MeasureSpec.GetMode(heightMeasureSpec);
        // Wrap-content always gives the default height. A positive layout height under AtMost or
        // Exactly wins even over a smaller spec, e.g. layout 300 with AtMost 200 gives 300.
        // Unspecified otherwise gives the default, and anything else, such as match-parent under
        // Exactly, keeps the spec size.
        if (LayoutParameters.Height == ViewGroup.LayoutParams.WrapContent)
        {
            height = _defaultHeight;
        }
        else if ((mode == MeasureSpecMode.AtMost || mode == MeasureSpecMode.Exactly) && LayoutParameters.Height > 0)
        {
            height = LayoutParameters.Height;
        }
        else if (mode == MeasureSpecMode.Unspecified)
        {
            height = _defaultHeight;
        }

        // Children are capped at, not forced to, the chosen width and height, so each reports its
        // own size for OnLayout to place.
        _alertControl.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
        _textControl.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
        SetMeasuredDimension(width, height);
    }
}
