/*
 * Shows a question with tappable yes and no icons, optionally labelled, and writes the tapped
 * choice to the bound view model. Construction converts dip sizes to pixels, creates the five
 * child controls and defers binding until a data context arrives. Layout rules are set up inside
 * that deferred binding. After each layout pass, OnLayout moves the icons below their labels if
 * they overlap.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Widget;
using CyveZo.App.Common.Extensions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews;

public class YesNoView : GNRelativeLayout<YesNoPageElementViewModel>
{
    private LabelControl _questionText;
    private LabelControl _yesText;
    private LabelControl _noText;

    private ImageControl _yesIcon;
    private ImageControl _noIcon;

    /// <summary>
    /// Both sizes are stored in pixels after dip conversion in Initialize.
    /// </summary>
    private int _labelMargin;
    private int _height;

    public YesNoView(Context context) : base(context)
    {
        Initialize();
    }

    public YesNoView(Context context, IAttributeSet attrs) : base(context, attrs) 
    {
        Initialize();
    }

    public YesNoView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        Initialize();
    }

    private void Initialize()
    {
        // On a screen with density 2.0, 15 dip becomes 30 px and 65 dip becomes 130 px.
        _labelMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 15, Context.Resources.DisplayMetrics);
        _height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 65, Context.Resources.DisplayMetrics);

        SetMinimumHeight(_height);

        // Labels and icons that other layout rules refer to get ids; the question text is never
        // referenced, so it has none.
        _yesText = this.InitAndAdd<LabelControl>(Resource.Id.yes_no_text_yes);
        _noText = this.InitAndAdd<LabelControl>(Resource.Id.yes_no_text_no);
        _questionText = this.InitAndAdd<LabelControl>();

        _yesIcon = this.InitAndAdd<ImageControl>(Resource.Id.yes_no_icon_yes);
        // Both icons share one handler, which tells them apart by sender.
        _yesIcon.Click += SelectYesNo;

        _noIcon = this.InitAndAdd<ImageControl>(Resource.Id.yes_no_icon_no);
        _noIcon.Click += SelectYesNo;

        BindView();
    }

    private void BindView()
    {
        // A binding context is created by hand because this view is built in code rather than
        // inflated, and DelayBind needs one.
        BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)), null);
        // The block runs when the data context is set, so layouts are arranged only after the
        // controls are bound.
        this.DelayBind(() =>
        {
            var bindingSet = this.CreateBindingSet<YesNoView, YesNoPageElementViewModel>();
            bindingSet.Bind(_yesText).To(vm => vm.YesText);
            bindingSet.Bind(_yesText).For("GNVisible").To(vm => vm.ShowLabels);
            bindingSet.Bind(_noText).To(vm => vm.NoText);
            bindingSet.Bind(_noText).For("GNVisible").To(vm => vm.ShowLabels);
            bindingSet.Bind(_questionText).To(vm => vm.Text);
            bindingSet.Bind(_yesIcon).To(vm => vm.YesImage);
            bindingSet.Bind(_noIcon).To(vm => vm.NoImage);

            bindingSet.Apply();

            SetupLayouts();
        });
    }

    private void SetupLayouts()
    {
        // The no label sits at the end edge, the yes label sits to its left, each icon spans its
        // label's width, and the question fills the space left of the yes label.
        _noText.AddRelativeLayoutParams()
             .AppendRule(LayoutRules.AlignParentEnd)
             .AppendMargins(_labelMargin, Context.GetPxValue(4), _labelMargin, 0);

         _yesText.AddRelativeLayoutParams()
             .AppendRule(LayoutRules.LeftOf, _noText.Id)
             .AppendMargins(0, Context.GetPxValue(4), 0, 0);

         _noIcon.AddRelativeLayoutParams()
             .AppendRule(LayoutRules.CenterVertical)
             .AppendRule(LayoutRules.AlignLeft, _noText.Id)
             .AppendRule(LayoutRules.AlignRight, _noText.Id)
             .AppendMargins(0, Context.GetPxValue(4), 0, 0);

         _yesIcon.AddRelativeLayoutParams()
             .AppendRule(LayoutRules.CenterVertical)
             .AppendRule(LayoutRules.AlignLeft, _yesText.Id)
             .AppendRule(LayoutRules.AlignRight, _yesText.Id)
             .AppendMargins(0, Context.GetPxValue(4), 0, 0);

         // MatchParent width is capped by the LeftOf rule, so the question wraps instead of
         // running under the labels.
         _questionText.AddRelativeLayoutParams(RelativeLayout.LayoutParams.MatchParent)
             .AppendRule(LayoutRules.CenterVertical)
             .AppendRule(LayoutRules.LeftOf, _yesText.Id)
             .AppendMargins(_labelMargin, _labelMargin, Context.GetPxValue(4), _labelMargin);
    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
        base.OnLayout(changed, l, t, r, b);

        // Vertical centering can place an icon over its label; e.g. with a label bottom of 40 px
        // and an icon top of 20 px, the rule switches to Below.
        if (_noIcon.Top < _noText.Bottom)
        {
            var noIconParams = _noIcon.LayoutParameters as RelativeLayout.LayoutParams;
            noIconParams.RemoveRule(LayoutRules.CenterVertical);
            noIconParams.AddRule(LayoutRules.Below, _noText.Id);
            // Once Below applies, the icon top is the label bottom plus the 4 px margin, so the
            // check fails on the next pass and the rules are not swapped again.
            _noIcon.LayoutParameters = noIconParams;

            var yesIconParams = _yesIcon.LayoutParameters as RelativeLayout.LayoutParams;
            yesIconParams.RemoveRule(LayoutRules.CenterVertical);
            yesIconParams.AddRule(LayoutRules.Below, _yesText.Id);
            _yesIcon.LayoutParameters = yesIconParams;

            Invalidate();
        }
    }
    
    private void SelectYesNo(object sender, EventArgs e)
    {
        // The sender is compared by reference to find which icon was tapped; any other sender
        // leaves the answer unchanged.
        if (sender == _yesIcon)
        {
            ViewModel.SelectedAnswer = true;
        }
        else if (sender == _noIcon)
        {
            ViewModel.SelectedAnswer = false;
        }
    }
}
