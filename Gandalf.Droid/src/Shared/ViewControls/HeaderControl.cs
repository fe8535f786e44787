/*
 * Lays out a toolbar header: a single-line title centred in the bar, a demo label placed above it,
 * a row of buttons built from an observable list of toolbar button view models, and a border line
 * along the bottom. Assigning ButtonList, usually through binding, resubscribes to the collection
 * and rebuilds every ButtonControl, and each later collection change rebuilds them again.
 * OnMeasure settles the height and sizes the children. OnLayout then places the buttons by their
 * alignment and fits the title between the widest button's width on each side.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Factories;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.WeakSubscription;
using static Android.Views.View.MeasureSpec;

namespace Gandalf.Droid.Shared.ViewControls
{
    public class HeaderControl : ViewGroupBase<HeaderControl, HeaderViewModel>
    {
        protected internal LabelControl _title;
        protected internal DemoLabelView _demoLabel;
        /// <summary>
        /// Height in pixels used when the layout height is wrap-content or the measure mode is
        /// unspecified.
        /// </summary>
        private int _defaultHeight;
        /// <summary>
        /// Stroke width in pixels of the bottom border.
        /// </summary>
        private int _borderHeight;

        private ObservableCollection<ToolbarButtonViewModel> _buttonList;
        /// <summary>
        /// Weak subscription to changes in ButtonList, kept so it can be disposed when a new list
        /// is assigned.
        /// </summary>
        private MvxNotifyCollectionChangedEventSubscription _buttonListListener;

        /// <summary>
        /// Views created from ButtonList in the same index order as their view models, which
        /// LayoutButtons relies on.
        /// </summary>
        public List<ButtonControl> ButtonViews { get; private set; }

        public HeaderControl(Context context) : base(context)
        {
            Initialize();
        }

        public HeaderControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public HeaderControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            _defaultHeight = Context.GetPxValue(55);
            _borderHeight = Context.GetPxValue(1);

            _title = new LabelControl(Context);
            _title.SetIncludeFontPadding(false);
            _title.SetSingleLine(true);
            _title.Ellipsize = TextUtils.TruncateAt.End;
            this.AddView(_title);

            _demoLabel = new DemoLabelView(Context);
            this.AddView(_demoLabel);

            ButtonViews = new List<ButtonControl>();
            // ViewGroups skip OnDraw by default; this enables it so the bottom border gets drawn.
            this.SetWillNotDraw(false);
        }

        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<HeaderControl, HeaderViewModel> set)
        {
            set.Bind(this).For("BackgroundColor").To(vm => vm.FillColor);
            set.Bind(this).For(v => v.BorderColor).To(vm => vm.BorderColor);
            set.Bind(this).For(v => v.ButtonList).To(vm => vm.ButtonList);

            set.Bind(_title).To(s => s.Title);
            set.Bind(_demoLabel).To(s=>s.DemoModeViewModel);
            _demoLabel.SetTestIdentifier( UITestIDs.HeaderDemoLabel);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = GetSize(widthMeasureSpec);
            int height = GetSize(heightMeasureSpec);
            var mode = GetMode(heightMeasureSpec);

            // Wrap-content always gives the default height. Otherwise a positive fixed layout
            // height wins in Exactly or AtMost mode, and Unspecified falls back to the default.
            // Anything else, such as match-parent, keeps the spec size.
            if (LayoutParameters.Height == LayoutParams.WrapContent)
            {
                height = _defaultHeight;
            }
            else if ((mode == MeasureSpecMode.Exactly
                     || mode == MeasureSpecMode.AtMost)
                     && LayoutParameters.Height > 0)
            {
                height = LayoutParameters.Height;
            }
            else if (mode == MeasureSpecMode.Unspecified)
            {
                height = _defaultHeight;
            }

            _title.Measure(MakeMeasureSpec(width, MeasureSpecMode.AtMost),
                MakeMeasureSpec(height, MeasureSpecMode.AtMost));

            _demoLabel.Measure(MakeMeasureSpec(width, MeasureSpecMode.AtMost),
                MakeMeasureSpec(height, MeasureSpecMode.AtMost));

            // The bar grows to at least two title heights plus the demo label. Example: a 20px
            // title and a 10px demo label raise a 40px height to 50px.
            if (height < _title.MeasuredHeight * 2 + _demoLabel.MeasuredHeight)
            {
                height = _title.MeasuredHeight * 2 + _demoLabel.MeasuredHeight;
            }

            foreach (var buttonView in ButtonViews)
            {
                // Buttons are measured Exactly at the final height so they fill the bar
                // vertically.
                buttonView.Measure(MakeMeasureSpec(width, MeasureSpecMode.AtMost),
                    MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            }

            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            LayoutButtons();

            if (ButtonViews != null && ButtonViews.Count > 0)
            {
                // The widest button's width is reserved on both sides so the title stays centred.
                // Example: width 400 and a widest button of 80 give a title from 80 to 320; with
                // height 55 and a 20px title, its top is 27 - 10 = 17.
                var leftControlWidth = ButtonViews.Max(x => x.MeasuredWidth);
                int titleLeft = leftControlWidth;
                int titleRight = MeasuredWidth - leftControlWidth;
                int titleTop = MeasuredHeight / 2 - _title.MeasuredHeight / 2;
                int titleBottom = titleTop + _title.MeasuredHeight;


                // Remeasured with the narrower width so a long title is ellipsized at the end
                // instead of overlapping the buttons.
                _title.Measure(MakeMeasureSpec(titleRight - titleLeft, MeasureSpecMode.AtMost),
                    MakeMeasureSpec(_title.MeasuredHeight, MeasureSpecMode.Exactly));
                _title.Layout(titleLeft, titleTop, titleRight, titleBottom);
            }
            else
            {
                _title.LayoutCenter(this);
            }

            _demoLabel.LayoutCenter(this, _title, ViewExtensions.LayoutAlignment.Above);
        }

        private void LayoutButtons()
        {

            for (int i = 0; i < ButtonViews.Count; i++)
            {
                var buttonView = ButtonViews[i];
                // Returning ends the whole loop, so the first missing view model or null view
                // leaves every later button without a layout pass.
                if (i >= ButtonList.Count || buttonView == null)
                {
                    return;
                }
                var alignment = ButtonList[i].HorizontalAlignment;
                // Center and Default buttons each get an equal slot of the width and are centred in
                // it. With a 300px width and 3 buttons, button 1 is centred at 150.
                var linearLayoutWidth = MeasuredWidth / ViewModel.ButtonList.Count;
                var offsetOfILinearLayout = linearLayoutWidth / 2;

                // Left and Right buttons are pinned to their edge at full height; an alignment not
                // handled in these branches gets no Layout call.
                if (alignment == Alignment.Left)
                {
                    buttonView.Layout(0, 0, buttonView.MeasuredWidth, MeasuredHeight);
                }
                else if (alignment == Alignment.Right)
                {
                    buttonView.Layout(MeasuredWidth - buttonView.MeasuredWidth, 0, MeasuredWidth, MeasuredHeight);
                }
                else if (alignment == Alignment.Center || alignment == Alignment.Default)
                {
                    int offsetCentreOfBuutonables = linearLayoutWidth * i + offsetOfILinearLayout;
                    int offsetLeft = offsetCentreOfBuutonables - buttonView.MeasuredWidth / 2;
                    int offsetRight = offsetCentreOfBuutonables + buttonView.MeasuredWidth / 2;
                    buttonView.Layout(offsetLeft, 0, offsetRight, MeasuredHeight);
                }
            }
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            base.OnDraw(canvas);
            using (var paint = new Paint())
            {
                PaintFactory.SetupBorderPaint(paint, _borderHeight);
                paint.Color = BorderColor;
                // The line is drawn at y = Height along the bottom edge, and the Paint is disposed
                // after each draw.
                canvas.DrawLine(0, Height, Width, Height, paint);
            }
        }

        private void ConfigureBindingAndEvents(ObservableCollection<ToolbarButtonViewModel> buttonList)
        {
            // Disposing the old subscription first stops changes on a previously bound list from
            // rebuilding these buttons.
            if (_buttonListListener != null)
            {
                _buttonListListener.Dispose();
                _buttonListListener = null;
            }

            if (buttonList != null)
            {
                _buttonListListener = buttonList.WeakSubscribe(OnButtonsCollectionChanged);
            }

            // Runs even for a null list, so the old buttons are always removed.
            BindButtonList();
        }

        private void OnButtonsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BindButtonList();
        }

        private void BindButtonList()
        {
            // Every call rebuilds all buttons from scratch rather than applying the collection
            // change incrementally.
            RemoveButtons();

            if (ButtonList == null)
            {
                return;
            }

            for (var i = 0; i < ButtonList.Count; i++)
            {
                var button = new ButtonControl(Context);
                this.AddView(button);

                // Each button's DataContext is the view model at the same index, and its alignment
                // is copied once at creation.
                button.DataContext = ViewModel.ButtonList[i];
                button.HorizontalAlignment = ViewModel.ButtonList[i].HorizontalAlignment;
                ButtonViews.Add(button);
            }
        }

        private void RemoveButtons()
        {
            foreach (var button in ButtonViews)
            {
                RemoveView(button);
                // Removed views are disposed, so they are not reused after a rebuild.
                button.Dispose();
            }

            ButtonViews.Clear();
        }

        public bool ContainsCloseButton()
        {
            // True when any button view model has the Close type.
            return ButtonList.FirstOrDefault(x => x.ButtonType == ToolbarButtonType.Close) != null;
        }

        public ObservableCollection<ToolbarButtonViewModel> ButtonList
        {
            get => _buttonList;
            set { this.SetProperty(ref _buttonList, value, ConfigureBindingAndEvents); }
        }

        /// <summary>
        /// Set by the BorderColor binding and read in OnDraw as the colour of the bottom border.
        /// </summary>
        public Android.Graphics.Color BorderColor { get; set; }
    }
}
