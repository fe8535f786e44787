/*
 * Draws a five-step vertical flow diagram: three circular step icons with text labels zig-zag
 * between the left and right edges, and two plain image icons sit between them, with dashed lines
 * painted directly on the group's canvas to link them. All child views are created and added once
 * in Initialize. Their content, the background and the line colour come from a
 * FlowDescriptionViewModel through an MvvmCross binding set applied once a data context arrives.
 * OnMeasure sums the row heights and fixed dp gaps, OnLayout stacks the rows top to bottom using
 * the same gaps, and OnDraw then reads the laid-out child bounds to route each connecting line.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Gandalf.Common.Model.Common.Structs;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.RSR;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    /// <summary>
    /// Implements IMvxBindingContextOwner itself and holds its own binding context, because it
    /// derives from a plain ViewGroup rather than an MvvmCross view.
    /// </summary>
    public class RSRFlowDescription : ViewGroup, IMvxBindingContextOwner
    {
        #region Private Members
        private CircleIcon DefineIcon;
        private LabelControl DefineText;
        private ImageControl SendIcon;
        private CircleIcon HearingCareIcon;
        private LabelControl HearingCareText;
        private ImageControl ReceiveIcon;
        private CircleIcon InstallIcon;
        private LabelControl InstallText;

        /// <summary>
        /// Pixel sizes converted from dp once in Initialize; the left/right margin also serves as
        /// the top and bottom margin of the whole diagram.
        /// </summary>
        private int _leftRightMargin;
        private int _labelMargin;
        private int _leftVerticalSpace;
        private int _rightVerticalSpace;

        /// <summary>
        /// Reused on every draw; its colour is overwritten from LineColor at the start of each
        /// DrawFlowLines call.
        /// </summary>
        private readonly Paint LinePaint = new Paint();
        private readonly Path LinePath = new Path();
        #endregion

        #region Construction
        public RSRFlowDescription(Context context)
            : base(context)
        {
            Initialize();
        }

        public RSRFlowDescription(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Initialize();
        }

        public RSRFlowDescription(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// At a display density of 3 the four sizes become 60, 36, 105 and 45 px.
        /// </summary>
        private void Initialize()
        {
            _leftRightMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, Context.Resources.DisplayMetrics);
            _leftVerticalSpace = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 12, Context.Resources.DisplayMetrics);
            _rightVerticalSpace = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 35, Context.Resources.DisplayMetrics);
            _labelMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 15, Context.Resources.DisplayMetrics);


            //////////////////// Define Icon and Text ////////////////////
            DefineIcon = new CircleIcon(Context);
            AddView(DefineIcon);
            DefineText = new LabelControl(Context);
            // Padding on the side facing the icon keeps the text off it, since this label sits to
            // the right of a left-hand icon.
            DefineText.SetPadding(_labelMargin, 0, 0, 0);
            AddView(DefineText);

            //////////////////// Send Icon ////////////////////
            SendIcon = new ImageControl(Context);
            AddView(SendIcon);

            //////////////////// HearingCare Icon and Text ////////////////////
            HearingCareIcon = new CircleIcon(Context);
            AddView(HearingCareIcon);
            HearingCareText = new LabelControl(Context);
            // Right padding here, because this label sits to the left of a right-aligned icon.
            HearingCareText.SetPadding(0, 0, _labelMargin, 0);
            AddView(HearingCareText);

            //////////////////// Receive Icon ////////////////////
            ReceiveIcon = new ImageControl(Context);
            AddView(ReceiveIcon);

            //////////////////// Install Icon and Text ////////////////////
            InstallIcon = new CircleIcon(Context);
            AddView(InstallIcon);
            InstallText = new LabelControl(Context);
            InstallText.SetPadding(_labelMargin, 0, 0, 0);
            AddView(InstallText);

            ////////////////// Lines ////////////////////
            LinePaint.Color = Color.Red;
            LinePaint.SetStyle(Paint.Style.Stroke);
            LinePaint.StrokeWidth = 6f;
            // Dash intervals are 3 px on and 10 px off; with the 6 px stroke and round caps each
            // dash is drawn as a short rounded segment.
            LinePaint.SetPathEffect(new DashPathEffect(new[] { 3f, 10 }, 0));
            LinePaint.AntiAlias = true;
            LinePaint.StrokeJoin = Paint.Join.Round;
            LinePaint.StrokeCap = Paint.Cap.Round;

            // Init the binding context and layout
            BindView();
            // ViewGroup skips OnDraw by default; without this the connecting lines would never be
            // painted.
            this.SetWillNotDraw(false);
        }

        private void BindView()
        {
            this.BindingContext = new MvxAndroidBindingContext(this.Context, new MvxSimpleLayoutInflaterHolder(new MvvmCross.Platforms.Android.Binding.Views.MvxLayoutInflater(Context)));
            // DelayBind defers the binding set until a DataContext is assigned, and the set is
            // typed on FlowDescriptionViewModel.
            this.DelayBind(() =>
            {
                var bindingSet = this.CreateBindingSet<RSRFlowDescription, FlowDescriptionViewModel>();

                bindingSet.Bind(this).For("BackgroundColor").To(vm => vm.BackgroundColor);
                // LineColor is bound on the group and on each circle icon, so the lines and
                // circles share GraphicsTintColor.
                bindingSet.Bind(this).For(v => v.LineColor).To(vm => vm.GraphicsTintColor);

                bindingSet.Bind(DefineIcon).To(vm => vm.Step1Icon);
                bindingSet.Bind(DefineIcon).For(v => v.LineColor).To(vm => vm.GraphicsTintColor);

                bindingSet.Bind(DefineText).To(vm => vm.HelpText1);
                bindingSet.Bind(SendIcon).To(vm => vm.Step2Icon);
                bindingSet.Bind(HearingCareText).To(vm => vm.HelpText2);

                bindingSet.Bind(HearingCareIcon).To(vm => vm.Step3Icon);
                bindingSet.Bind(HearingCareIcon).For(v => v.LineColor).To(vm => vm.GraphicsTintColor);

                bindingSet.Bind(ReceiveIcon).To(vm => vm.Step4Icon);

                bindingSet.Bind(InstallIcon).To(vm => vm.Step5Icon);
                bindingSet.Bind(InstallIcon).For(v => v.LineColor).To(vm => vm.GraphicsTintColor);

                bindingSet.Bind(InstallText).To(vm => vm.HelpText3);

                bindingSet.Apply();
            });
        }
        #endregion

        #region Layout and Measure
        /// <summary>
        /// Every child is measured first with an AtMost width and unbounded height so the icon
        /// sizes are known. Each label is then re-measured at an exact width that leaves a margin
        /// on both sides of its icon. For example, a width of 1080 with a 90 px icon and 60 px
        /// margins gives the label 1080 − (60 + 90 + 60) = 870 px.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var heightSize = MeasureSpec.GetSize(heightMeasureSpec);
            var widthSize = MeasureSpec.GetSize(widthMeasureSpec);

            for (int i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Measure(MeasureSpec.MakeMeasureSpec(widthSize, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(heightSize, MeasureSpecMode.Unspecified));
            }

            DefineText.Measure(MeasureSpec.MakeMeasureSpec(widthSize - (_leftRightMargin + DefineIcon.MeasuredWidth + _leftRightMargin), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            HearingCareText.Measure(MeasureSpec.MakeMeasureSpec(widthSize - (_leftRightMargin + HearingCareIcon.MeasuredWidth + _leftRightMargin), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            InstallText.Measure(MeasureSpec.MakeMeasureSpec(widthSize - (_leftRightMargin + InstallIcon.MeasuredWidth + _leftRightMargin), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

            // Each icon/label row contributes the taller of the two; the two connector icons add
            // their own heights below.
            var height = Math.Max(DefineIcon.MeasuredHeight, DefineText.MeasuredHeight);
            height += Math.Max(HearingCareIcon.MeasuredHeight, HearingCareText.MeasuredHeight);
            height += Math.Max(InstallIcon.MeasuredHeight, InstallText.MeasuredHeight);
            height += SendIcon.MeasuredHeight + ReceiveIcon.MeasuredHeight;
            // Top margin, the four gaps between the five rows in the order OnLayout uses them, and
            // the bottom margin; at density 3 this is 60 + 36 + 105 + 105 + 36 + 60 = 402 px.
            height += _leftRightMargin + _leftVerticalSpace + _rightVerticalSpace + _rightVerticalSpace + _leftVerticalSpace + _leftRightMargin;

            SetMeasuredDimension(widthSize, height);

        }

        /// <summary>
        /// Rows are placed strictly in sequence because each top is computed from the previous
        /// view's Bottom. Left-side rows start at the left margin while the HearingCare row is
        /// right-aligned, which produces the zig-zag that ConnectViewsWithLine relies on. Positions
        /// are relative to this group, so the l and t arguments are not needed.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            LayoutIconLabel(DefineIcon, DefineText, _leftRightMargin);
            SendIcon.Layout(_leftRightMargin, (_leftVerticalSpace + DefineIcon.Bottom), _leftRightMargin + SendIcon.MeasuredWidth, _leftVerticalSpace + DefineIcon.Bottom + SendIcon.MeasuredHeight);

            LayoutLabelIcon(HearingCareText, HearingCareIcon, _rightVerticalSpace + SendIcon.Bottom);

            ReceiveIcon.Layout(_leftRightMargin, _rightVerticalSpace + HearingCareIcon.Bottom, _leftRightMargin + ReceiveIcon.MeasuredWidth, _rightVerticalSpace + HearingCareIcon.Bottom + ReceiveIcon.MeasuredHeight);

            LayoutIconLabel(InstallIcon, InstallText, _leftVerticalSpace + ReceiveIcon.Bottom);
        }

        /// <summary>
        /// Puts the icon at the left margin and the label to its right up to the right margin,
        /// re-measuring the label at that final width and centring it vertically on the icon. For
        /// example, an icon 90 px high and a label 40 px high give a label top of top + 45 − 20 =
        /// top + 25 and a bottom of top + 65. A label taller than the icon gets a negative offset
        /// and extends above top.
        /// </summary>
        private void LayoutIconLabel(View icon, View label, int top)
        {
            icon.Layout(_leftRightMargin, top, _leftRightMargin + icon.MeasuredWidth, top + icon.MeasuredHeight);
            var labelWidth = MeasuredWidth - (_leftRightMargin + icon.MeasuredWidth + _leftRightMargin);
            label.Measure(MeasureSpec.MakeMeasureSpec(labelWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            var labelCenterDelta = (icon.MeasuredHeight / 2) - (label.MeasuredHeight / 2);
            var iconCenterDelta = (icon.MeasuredHeight / 2) + (label.MeasuredHeight / 2);
            label.Layout(_leftRightMargin + icon.MeasuredWidth, top + labelCenterDelta, MeasuredWidth - _leftRightMargin, top + iconCenterDelta);
        }

        /// <summary>
        /// Mirror image of LayoutIconLabel: the icon goes against the right margin and the label
        /// runs from the left margin to the icon's left edge, with width icon.Left − margin,
        /// centred the same way. icon.Layout must run first because the label width depends on
        /// icon.Left.
        /// </summary>
        private void LayoutLabelIcon(View label, View icon, int top)
        {
            icon.Layout(MeasuredWidth - (_leftRightMargin + icon.MeasuredWidth), top, MeasuredWidth - _leftRightMargin, top + icon.MeasuredHeight);
            label.Measure(MeasureSpec.MakeMeasureSpec(icon.Left - _leftRightMargin, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            var labelCenterDelta = (icon.MeasuredHeight / 2) - (label.MeasuredHeight / 2);
            var iconCenterDelta = (icon.MeasuredHeight / 2) + (label.MeasuredHeight / 2);

            label.Layout(_leftRightMargin, top + labelCenterDelta, icon.Left, top + iconCenterDelta);
        }


        #endregion

        #region Rendering
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            DrawFlowLines(canvas);
        }

        /// <summary>
        /// All four connectors are appended to one path that is rewound only here, so each DrawPath
        /// strokes every segment added so far and the earlier segments are painted again.
        /// </summary>
        private void DrawFlowLines(Canvas canvas)
        {
            LinePaint.Color = LineColor.ToDroidColor();
            LinePath.Rewind();

            ConnectViewsWithLine(DefineIcon, SendIcon);
            canvas.DrawPath(LinePath, LinePaint);

            ConnectViewsWithLine(SendIcon, HearingCareIcon);
            canvas.DrawPath(LinePath, LinePaint);

            ConnectViewsWithLine(HearingCareIcon, ReceiveIcon);
            canvas.DrawPath(LinePath, LinePaint);

            ConnectViewsWithLine(ReceiveIcon, InstallIcon);
            canvas.DrawPath(LinePath, LinePaint);
        }

        /// <summary>
        /// Picks a route from the relative positions of the two laid-out views. If both share a
        /// left edge and the start is above the end, it draws a vertical line down from the start's
        /// bottom centre. If the end lies further right, it draws an elbow from the start's right
        /// edge at mid-height across to the end's horizontal centre, then down to its top. If the
        /// end lies further left, it goes down from the start's bottom centre to the end's
        /// mid-height, then left to its right edge. With OnLayout's positions, Define→Send and
        /// Receive→Install take the first route, Send→HearingCare the second and
        /// HearingCare→Receive the third. Any other arrangement adds nothing.
        /// </summary>
        private void ConnectViewsWithLine(View startView, View endView)
        {
            if (startView.Left == endView.Left && startView.Top < endView.Top)
            {
                var startLeft = startView.Left + (startView.MeasuredWidth / 2);
                var startBottom = startView.Bottom;
                var endTop = endView.Top;

                LinePath.MoveTo(startLeft, startBottom);
                LinePath.LineTo(startLeft, endTop);
            }
            else if (startView.Left < endView.Left && startView.Top < endView.Top)
            {
                var startRight = startView.Right;
                var startHeight = startView.Top + (startView.MeasuredHeight / 2);

                var endLeft = endView.Left + (endView.MeasuredWidth / 2);
                var endHeight = endView.Top;

                LinePath.MoveTo(startRight, startHeight);
                LinePath.LineTo(endLeft, startHeight);
                LinePath.LineTo(endLeft, endHeight);
            }
            else if (startView.Left > endView.Left && startView.Top < endView.Top)
            {
                var startLeft = startView.Left + (startView.MeasuredWidth / 2);
                var startBottom = startView.Bottom;

                var endRight = endView.Right;
                var endHeight = endView.Top + (endView.MeasuredHeight / 2);

                LinePath.MoveTo(startLeft, startBottom);
                LinePath.LineTo(startLeft, endHeight);
                LinePath.LineTo(endRight, endHeight);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Set through the binding to GraphicsTintColor and read only in DrawFlowLines, where
        /// ToDroidColor converts it.
        /// </summary>
        public PelnoDor LineColor { get; set; }
        #endregion

        #region IMvxBindingContextOwner Members
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Bindings are cleared only on an explicit dispose, before the base class releases the
        /// view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            // Forwards to the binding context, so assigning DataContext is what lets the DelayBind
            // action in BindView run.
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        /// <summary>
        /// A direct cast: a null data context stays null, while a data context of any other type
        /// throws InvalidCastException on access.
        /// </summary>
        protected FlowDescriptionViewModel ViewModel => (FlowDescriptionViewModel)DataContext;
        #endregion
    }
}
